/*
 * Reacts when the mosquito enters this human's trigger. It picks an ear from nearby colliders,
 * plays a head-shake animation, raises nervousness by 25 and awards 25 score. When nervousness
 * reaches maxNervousness the human counts as angered. That awards 600 score, shows a popup,
 * updates and reports the angry total, and resets nervousness to zero.
 */
using UnityEngine;

public class Human : MonoBehaviour {
	
	public int maxNervousness = 25;
	public MeshRenderer body;
	private Animator mainAnimator;
	public bool Zombie;
	public int nervousness;
	private nervBarController nervIndicator;
	private bool followStarted;
	Game game;
	void Awake()
	{
		game = GameObject.FindGameObjectWithTag ("Game").GetComponent<Game> ();
		mainAnimator = GetComponentInChildren<Animator> ();
		nervIndicator = GetComponentInChildren<nervBarController> ();

		if (Zombie)
			MakeZombie ();
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "mosquito")
		{
			// Defaults to the right ear, and only the first collider found within one unit
			// decides; a collider named ear1 means left.
			int ear = 1;
			Collider[] ears = Physics.OverlapSphere(other.transform.position, 1f);
			if(ears.Length > 0)
			{
				ear = ears[0].transform.name.Equals("ear1") ? 0 : 1;
			}
			
			EarInteraction(ear);
			AddNervousnessByEar();
		}
	}
	
	void EarInteraction(int ear)
	{
		/*
		 * 0 - left
		 * 1 - right
		 */
		if (nervousness >= maxNervousness / 2)
			mainAnimator.SetTrigger ("hessBoth");
		else
			mainAnimator.SetTrigger (ear == 0 ? "hessLeft" : "hessRight");
	}
	
	public void MakeZombie()
	{
		Zombie = true;
		body.material.color = Color.green;
	}
	void AddNervousnessByEar()
	{
		nervousness += 25;
		game.AddXP (25);
		// With the default maximum of 25, a single contact fills the bar: 0 plus 25 equals 25,
		// which angers the human.
		if (nervousness > maxNervousness)
			nervousness = maxNervousness;
		nervIndicator.SetValue ((float)nervousness/maxNervousness);
		if (nervousness == maxNervousness && !followStarted)
			StartFollowPlayer ();
	}
	void StartFollowPlayer()
	{
		game.AddXP (600);
		game.ShowPopupAnim ();
		// Resetting to zero lets the same human be angered again by further contacts.
		nervousness = 0;
		nervIndicator.SetValue ((float)nervousness/maxNervousness);

		DataManager.gameData.totalAngry ++;
		if (Social.localUser.authenticated) {
			Social.ReportScore (DataManager.gameData.totalAngry, "LEADERBOARD_ANGRY_ID", delegate(bool success) {
				Debug.Log(success ? "Reported score successfully" : "Failed to report score");
			});
		}
		DataManager.Save ();

		GameObject.FindGameObjectWithTag ("Game").GetComponent<Game> ().currentAngry++;
		GetComponent<AudioSource> ().Play ();
	}
}
