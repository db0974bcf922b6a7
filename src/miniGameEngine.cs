/*
 * Removes a bar by destroying the GameObject that holds it.
 */
using UnityEngine;

public class miniGameEngine : MonoBehaviour {

	public void Remove(RectTransform bar)
	{
		Destroy (bar.gameObject);
	}
}
