/*
 * Shows a random gameplay tip on this object's UILabel, prefixed with "Tip: ".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tip : MonoBehaviour {
	public List<string> tipList;
	/// <summary>
	/// Builds the fixed tip list; newTip draws from whatever tipList holds when it runs.
	/// </summary>
	public Tip()
	{
		var tips = new List<string>();
		tips.Add("You can interrupt a jump by sliding!");
		tips.Add("You can interrupt a slide by jumping or attacking!");
		tips.Add("New special attacks are bought in the armory!");
        tips.Add("You can attack while jumping!");
        tips.Add("There might be chests in the armory that you forgot to open.");
        tips.Add("You can enable the tutorial in the options menu.");
        tips.Add("You can change the graphics level in the options menu.");
        tips.Add("You can disable the sounds in the options menu.");
        tips.Add("Don't forget to upgrade your gear in the armory!");
		tips.Add("Interesting stats can be found in the highscore menu.");
		tips.Add("Unlock the chests you pick up to loot gold, armor and hammers!");
		tips.Add("There are 4 kinds of chests.");
		tips.Add("You can activate your special attack while sliding or in mid air!");
		tips.Add("Some obstacles can be avoided in more than one way!");
		tips.Add("Don't forget to upgrade your hammers, armors and special attacks!");
        tips.Add("Don't forget to like Hammer Quest on Facebook!");		
		tips.Add("The chance of getting rare chests increases the farther you get!");		
		tips.Add("If you get an item you already own, it is converted to gold!");		
		tipList = tips;
	}
	
	public void newTip()
	{
		var index = 1;
		// Integer Range excludes Count, so any index from 0 to Count − 1 can come up. The initial
		// 1 is always replaced. With an empty list, index 0 is out of range and the indexer
		// throws.
		index = UnityEngine.Random.Range(0,tipList.Count);
		gameObject.GetComponent<UILabel>().text = "Tip: "+tipList[index];
	}
}
