/*
 * On click, asks the tab manager to show this tab, but only when both references are set.
 */
using UnityEngine;

public class UITabButton : MonoBehaviour 
{
	public UITabManager tabManager;

	public UITab tab;

	private void OnClick()
	{
		if(tabManager == null || tab == null)
		{
			return;
		}

		tabManager.ShowTab(tab);
	}
}
