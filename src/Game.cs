/*
 * Runs the play session: energy, score counters, pause and buy panels, sound, the tutorial and the
 * jetpack purchase. Awake loads shared settings through DataManager, subscribes to purchase
 * completion and sets up the jet and the volume. It then loads energy and XP from a gamestate
 * file, refreshes the HUD and opens the tutorial on the first run. Score gains go through AddXP,
 * which updates the saved and session totals, saves both stores and reports to the leaderboard
 * when the user is signed in. Pause, ExitGame and losing focus each write the energy and XP file.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
public partial class Game: MonoBehaviour {
	
	public GameObject gOverPanel;
	public Button pauseButton;
	public Text statScreen1total, statScreen2total, statScreen1curr, statScreen2curr;
	public GameObject tutorialPanel;
	string savePath;

	public Animator scoreAnimator;

	public int maxEnergy = 500;
	public float Energy = 500;
	public Human currentHuman;
	public int XP = 0;
	public GameObject controlsObject;
	public GameObject minigameObject;
	public Camera mainCam;
	public GameObject pausePanel;
	public Text xpDisplay;
	public Text eDisplay;
	public Material skyBox;
	public GameObject buyPanel;
	public GameObject inGameJet, inGameBuyPlace, boostButton;
	public AudioSource mosquitoZumm;
	public GameObject popupAnim;

	public void ShowPopupAnim()
	{
		popupAnim.SetActive (true);
	}
	/// <summary>
	/// Writes a file from the current field values when none exists. It then reads energy first and
	/// XP second, rounding XP back to an int.
	/// </summary>
	void LoadGame()
	{
		if(!File.Exists(savePath))
			SaveGame();
		byte[] data = File.ReadAllBytes (savePath);
		float[] stats = new float[data.Length / 4];
		System.Buffer.BlockCopy (data, 0, stats, 0, data.Length);
		Energy = stats [0];
		XP = Mathf.RoundToInt (stats [1]);
	}
	void SaveGame()
	{
		// Energy and XP as two 4-byte floats, the layout LoadGame reads.
		byte[] data = new byte[8];
		System.Buffer.BlockCopy (new float[] {Energy, XP}, 0, data, 0, data.Length);
		File.WriteAllBytes (savePath, data);
	}
	
	public int currentAnimal = 0, currentAngry = 0, currentScore=0;
	/// <summary>
	/// The persistent total is the value displayed and reported; currentScore counts only this
	/// session.
	/// </summary>
	public void AddXP(int amount)
	{
		DataManager.gameData.totalScore += amount;
		currentScore += amount;
		DataManager.Save ();
		SaveGame();
		if (Social.localUser.authenticated) {
			Social.ReportScore (DataManager.gameData.totalScore, "LEADERBOARD_SCORE_ID", delegate(bool success) {
				Debug.Log(success ? "Reported score successfully" : "Failed to report score");
			});
		}
		RefreshXPHUD();
	}
	private void RefreshXPHUD()
	{
		// The score animation fires only while the animator's object is active, but the text is
		// updated either way.
		if (scoreAnimator.gameObject.activeSelf) {
			scoreAnimator.SetTrigger ("addScore");
		}
		Debug.Log ("trigger_set");
		xpDisplay.text = "Score: " + DataManager.gameData.totalScore;
	}
	
	public void AddE(float amount)
	{
		Energy += amount;
		// Clamped at maxEnergy; for example, 480 plus 50 becomes 500.
		if (Energy >= maxEnergy)
			Energy = maxEnergy;
		RefreshEHUD();
	}
	public void RemE(float amount)
	{
		Energy -= amount;
		// Clamped at zero, so the displayed percentage never goes negative.
		if (Energy <= 0f)
			Energy = 0f;
		RefreshEHUD ();
	}
	private void RefreshEHUD()
	{
		// Shown as a rounded percentage, so 250 of 500 displays 50.
		eDisplay.text = Mathf.Round (Energy / maxEnergy * 100f).ToString ();
	}
	
	private void RefreshStats()
	{
		statScreen1curr.text = "SCORE: " + currentScore + "\n ANIMALS: " + currentAnimal+"\n ANGRY HUMAN: "+currentAngry;
		statScreen2curr.text = statScreen1curr.text;
		statScreen1total.text = "SCORE: " + DataManager.gameData.totalScore + "\n ANIMALS: " + DataManager.gameData.totalAnimals+"\n ANGRY HUMAN: "+DataManager.gameData.totalAngry;
		statScreen2total.text = statScreen1total.text;
		Debug.Log("SET: "+DataManager.gameData.totalScore);
	}
	
	public bool GamePaused=false;
	public Text btntxt1,btntxt2;
	/// <summary>
	/// Acts as a toggle: the panel's new active state sets GamePaused, the buzzing sound, and
	/// whether the mosquito's sphere collider can trigger contacts.
	/// </summary>
	public void Pause()
	{
		SaveGame();
		RefreshStats ();
		btntxt2.text = btntxt1.text = DataManager.gameData.sound?"SOUND ON":"SOUND OFF";
		pausePanel.SetActive(!pausePanel.activeSelf);
		GamePaused = pausePanel.activeSelf;
		if (!GamePaused)
			mosquitoZumm.Play();
		else
			mosquitoZumm.Pause();
		Debug.Log(GamePaused);
		GameObject.FindGameObjectWithTag ("mosquito").GetComponent<SphereCollider> ().enabled = !GamePaused;
	}
	public void ExitGame()
	{
		SaveGame();
		Application.LoadLevel("menu");
	}
	
	/// <summary>
	/// Pauses only through the flag and the sound; the pause panel and the mosquito collider are
	/// left as they are.
	/// </summary>
	public void ShowBuyPanel()
	{
		buyPanel.SetActive (true);
		GamePaused = true;
		mosquitoZumm.Pause ();
	}
	public void CloseBuyPanel()
	{
		buyPanel.SetActive (false);
		GamePaused = false;
		mosquitoZumm.Play ();
	}
	void Update()
	{

	}
	
	private float daylightTimer;
	private Color origambient;
	void Awake()
	{
		// DataManager must load before jetBought, sound and tutorialShown are read, and savePath
		// must be set before LoadGame runs.
		DataManager.Load ();
		Unibiller.onPurchaseComplete += OnPurchaseComplete;
		SetUpJet (DataManager.gameData.jetBought);
		AudioListener.volume = DataManager.gameData.sound?1f:0f;
		daylightTimer = Time.realtimeSinceStartup;
		// The starting ambient colour is kept so that SetDaylight can scale from black up to it.
		origambient = RenderSettings.ambientLight;
		savePath = Path.Combine (Application.persistentDataPath, "gamestate");
		LoadGame ();
		this.RefreshEHUD ();
		this.RefreshXPHUD ();
		if (!DataManager.gameData.tutorialShown)
			OpenTutorial ();
	}

	void OnApplicationFocus(bool focus)
	{
		if (!focus)
			SaveGame ();
	}
	/// <summary>
	/// Owning the jet shows the jet and the boost button and hides the buy spot; not owning it does
	/// the reverse.
	/// </summary>
	public void SetUpJet(bool val)
	{
		inGameJet.SetActive (val);
		inGameBuyPlace.SetActive (!val);
		boostButton.SetActive (val);
	}
	public void BuyItem()
	{
		Unibiller.initiatePurchase ("com.quarora.mosquitosimulator.jetpack", string.Empty);
	}
	/// <summary>
	/// Records the purchase persistently and then shows the jet at once.
	/// </summary>
	void OnPurchaseComplete(string productId)
	{
		DataManager.gameData.jetBought = true;
		DataManager.Save ();
		SetUpJet (true);
	}
	void SetDaylight(float daylight)
	{
		// daylight 0 gives black ambient light and zero exposure; 1 restores the starting ambient
		// colour.
		RenderSettings.ambientLight = Color.Lerp (Color.black, origambient, daylight);
		skyBox.SetFloat ("_Exposure", daylight);
	}

	public void RestartGame()
	{
		Application.LoadLevel (Application.loadedLevel);
	}
	/// <summary>
	/// The pause panel is left open, so play stays paused until Pause toggles it off; tutorialShown
	/// is saved on the first close.
	/// </summary>
	public void CloseTutorial()
	{
		pauseButton.interactable = true;
		tutorialPanel.SetActive (false);
		pausePanel.SetActive (true);
		if(!DataManager.gameData.tutorialShown)
		{
			DataManager.gameData.tutorialShown = true;
			DataManager.Save();
		}
	}
	public void ToggleSound()
	{
		DataManager.gameData.sound = !DataManager.gameData.sound;
		DataManager.Save ();
		AudioListener.volume = DataManager.gameData.sound?1f:0f;
		btntxt2.text = btntxt1.text = DataManager.gameData.sound?"SOUND ON":"SOUND OFF";
	}
	/// <summary>
	/// Disables the boost and pause buttons so that play cannot resume behind the game-over panel.
	/// </summary>
	public void OpenGameOver()
	{
		RefreshStats ();
		boostButton.GetComponent<Button> ().interactable = false;
		pauseButton.interactable = false;
		gOverPanel.SetActive (true);
	}
	/// <summary>
	/// Reuses Pause to stop the sound and the collider, then swaps the pause panel for the tutorial
	/// panel.
	/// </summary>
	public void OpenTutorial()
	{
		if (!GamePaused)
			Pause ();
		tutorialPanel.SetActive (true);
		pausePanel.SetActive (false);
		pauseButton.interactable = false;
	}
}
