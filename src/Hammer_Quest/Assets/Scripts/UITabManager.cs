/*
 * Shows one tab at a time among the UITab children.
 */
using UnityEngine;
using System.Linq;

public class UITabManager : MonoBehaviour {

	public UITab defaultTab;

	private UITab currentTab;

	/// <summary>
	/// Includes inactive tabs, calling OnDisable and hiding each one before activating the default,
	/// if set.
	/// </summary>
	private void Start () {
		var tabs = gameObject.GetComponentsInChildren (typeof(UITab), true).ToList ();

		tabs.ForEach (t => {
			var tab = (UITab)t;

			tab.OnDisable();
			tab.gameObject.SetActive(false);
		});

		if(defaultTab == null)  return;
		defaultTab.gameObject.SetActive (true);
		currentTab = defaultTab;
	}

	public void ShowTab (UITab tab) {
		// Null or the current tab is ignored; otherwise the previous tab hides first.
		if (currentTab == tab || tab == null)  return;
		if (currentTab != null)  currentTab.gameObject.SetActive (false);
		tab.gameObject.SetActive (true);
		currentTab = tab;
	}
}
