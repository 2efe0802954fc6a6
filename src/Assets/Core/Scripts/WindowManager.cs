/*
 * Keeps one visible UIWindow. Initiate hides every child window, inactive ones included, and shows
 * the first. Show swaps windows with the popup blocker active until the change ends.
 */
using System;
using Dallevex.NGUIExtensions;
using UnityEngine;
using System.Linq;

public class WindowManager : Singleton<WindowManager>
{
	private UIWindow currentWindow;
		
    public void Show(UIWindow newWindow, Action runAfterHide = null)
    {
        if (newWindow == null)
        {
            return;
        }
        
        if (newWindow == currentWindow)
        {
            return;
        }

        Singleton<PopupManager>.Instance.blocker.SetActive(true);

        // The new window shows only after the old one finishes hiding, and runAfterHide runs only
        // on this path. currentWindow is updated at once, so a repeat Show of the same window
        // during the hide returns early.
        if (currentWindow != null)
        {
            currentWindow.Hide(() =>
            {
                newWindow.Show();

                if (runAfterHide != null)
                {
                    runAfterHide();
                }
                
                Singleton<PopupManager>.Instance.blocker.SetActive(false);
            });
        }
        else
        {

            newWindow.Show();
            Singleton<PopupManager>.Instance.blocker.SetActive(false);
        }
		currentWindow = newWindow;
	}
	
	public void Initiate(UIWindow initialWindow)
	{
		var allWindows = gameObject.GetComponentsInChildren(typeof(UIWindow), true).ToList();
		allWindows.ForEach(w => w.gameObject.SetActive(false));

		currentWindow = initialWindow;
		currentWindow.Show();
	}

}
