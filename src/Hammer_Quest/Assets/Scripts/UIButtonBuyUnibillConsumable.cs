/*
 * On click, starts a Unibill purchase for the configured product id.
 */
using UnityEngine;

public class UIButtonBuyUnibillConsumable : MonoBehaviour {

	public string unibillId;

	private void OnClick() {
		Unibiller.initiatePurchase(unibillId);
    }
}
