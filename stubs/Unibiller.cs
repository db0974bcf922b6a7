// Stand-in for the Unibill billing plug-in: there is no store here. A purchase is refused and
// completes nothing, unless a test's own call has set the stand-in paid.
using System;
using UnityEngine;

public static class Unibiller {
	public static bool paid;
	public static event Action<string> onPurchaseComplete;

	public static void initiatePurchase (string productId, string developerPayload)
	{
		if (!paid) {
			Debug.Log ("Purchase of " + productId + " refused: there is no store here");
			return;
		}
		onPurchaseComplete?.Invoke (productId);
	}
}
