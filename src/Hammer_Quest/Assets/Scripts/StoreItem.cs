/*
 * Forwards purchases of this row's product id to StoreManager.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour {

	public UILabel price;
	public string id;
	public string action;
	
	public void Buy() {
		Singleton<StoreManager>.Instance.Buy (id);
	}
}
