using UnityEngine;
using UnityEngine.UI;

public class nervBarController : MonoBehaviour {
	public Image bar;

	public void SetValue(float val)
	{
		// The nervousness fraction, 0 to 1, fills the bar.
		bar.fillAmount = val;
	}
}
