/*
 * Lights the tab highlight on enable, runs Load and then Refresh, and turns the highlight off on
 * disable.
 */
using UnityEngine;
using System;

public class UITabArmory : UITab
{
	public GameObject tabButtonHighlight;

	public UISprite portrait;

	public UIScrollList scrollList;

	public Action Load;
	public Action Refresh;

	/// <summary>
	/// Each null check returns early, so nothing runs without a highlight, and Refresh runs only
	/// when Load is set.
	/// </summary>
	private void OnEnable()
	{
		if(tabButtonHighlight == null)
		{
			return;
		}

		tabButtonHighlight.SetActive(true);

		if(Load == null)
		{
			return;
		}

		Load();

        if (Refresh == null)
        {
            return;
        }

        Refresh();
	}

	public override void OnDisable()
	{
		if(tabButtonHighlight == null)
		{
			return;
		}

		tabButtonHighlight.SetActive(false);
	}

	public void SetPortrait(UIAtlas atlas, string spriteName)
	{
		portrait.atlas = atlas;
		portrait.spriteName = spriteName;
	}
}
