/*
 * Starts a timer when StartDestroy is called and, once it reaches destroyTime, asks the searcher's
 * miniGameEngine to remove this bar's RectTransform.
 */
using UnityEngine;

public class BarAutoDestroy : MonoBehaviour {

	public RectTransform searcher;
	public float destroyTime;
	private bool startDestroy;
	private float timer;

	public void StartDestroy()
	{
		timer = 0f;
		startDestroy = true;
	}

	void Update()
	{
		if (startDestroy) {
			timer +=Time.deltaTime;
			if(timer >=destroyTime)
				searcher.GetComponent<miniGameEngine>().Remove(GetComponent<RectTransform>());
		}
	}
}
