/*
 * Fills the game-over window with the run's score, distance, coins and chapter, and shows a new
 * tip. It also lists any chests earned; each is opened through ChestUnlocker and removed from the
 * list once opened.
 */
using Dallevex.NGUIExtensions;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MAWindowGameOver : UIWindow
{
    public UILabel scoreLabel;
    public UILabel coinLabel;
    public UILabel chapterLabel;
    public UIChest chestPrefab;
    public UILabel distanceLabel;
    public UIAtlas atlas;
    public UILabel youGotAChestLabel;
    public UISprite chestScrollBorder;
    public UISprite scrollBG;

    public Tip tipLabel;

    public UIScrollList scrollList;
    public ChestUnlocker chestUnlocker;

    public void SetGameInfo(int score, int coins, int chapter, int distance)
    {
        scoreLabel.text = score.ToString("#,##0");
        distanceLabel.text = distance.ToString("#,##0");
        coinLabel.text = coins + "*";
        // The chapter is displayed one higher than passed, so 0 shows as 1.
        chapterLabel.text = (chapter + 1).ToString();
        tipLabel.newTip();
    }

    private void Awake()
    {
        scrollList.Initiate(130f, true, 0f, null);
    }

    public void SetChests(List<ChestType> chests)
    {
        // set timescale to 1 so time is going again when it is a chest.
        Singleton<MainManager>.Instance.SetTimeScale(1f);

        scrollList.ClearItems();
        // With no chests, the label is emptied and the border and background are faded to alpha 0
        // before returning. A non-empty call restores alpha 1 and 0.6.
        if (chests.Count == 0)
        {
            youGotAChestLabel.text = string.Empty;
            chestScrollBorder.alpha = 0; scrollBG.alpha = 0;
            return;
        }

        chestScrollBorder.alpha = 1;
        scrollBG.alpha = .6f;

        youGotAChestLabel.text = "You got locked chests!";

        scrollList.ClearItems();
        chests.ToList().ForEach(c =>
        {
            GameObject g = scrollList.AddItem(chestPrefab.gameObject);
            UIChest chest = g.GetComponent<UIChest>();
            // Each chest gets this window's removeChest, which drops only the entry and does not
            // refresh any counts.
            chest.SetChest(c, atlas, chestUnlocker.OpenChest, removeChest);
        });
        scrollList.ResetPosition();
    }

    public void removeChest(UIChest chest)
    {
        scrollList.RemoveItem(chest.gameObject);
    }
}
