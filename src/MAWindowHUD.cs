/*
 * Updates the in-run HUD. The score and coin labels have backgrounds that shift by digit count.
 * The window also shows quest text and progress, and plays one-shot chapter and chest-pickup
 * pop-ups. It drives the special attack meter and highlight, the blood overlay alpha and the
 * current action name. The setters share no state and can be called in any order.
 */
using Dallevex.NGUIExtensions;
using UnityEngine;

public class MAWindowHUD : UIWindow
{
    public UILabel scoreLabel;
    public UILabel coinsLabel;
    public Transform scoreBG;
    public Transform coinsBG;

    public UILabel questLabel;
    public UILabel progressLabel;

    public GameObject chapterBox;
    public UILabel chapterLabel;
    public UILabel chapterNumberLabel;

    public UIPanel bloodOverlay;

    public UIPanel chestPickupBox;
    public UILabel chestPickupName;
    public UILabel chestPickupRarity;
    public UISprite chestPickupPortrait;
    public UISprite specialPortrait;
    public UISprite meter;
    public UISprite specialHighlight;
    public UIAnchor specialAttackAnchor;
    public UILabel actionLabel;

    public void SetScore(int score)
    {
        // The background moves 20 units left per character of the plain number. For example, 1234
        // has four characters, placing it at x = 200; grouping separators are not counted.
        scoreBG.localPosition = new Vector3(280 - (score.ToString().Length * 20), scoreBG.localPosition.y, 0);
        scoreLabel.text = score.ToString("#,##0");
    }

    public void SetCoins(int coins)
    {
        // The coin background moves 15 units left per character, so 75 coins places it at 220 − 30
        // = 190.
        coinsBG.localPosition = new Vector3(220 - (coins.ToString().Length * 15), coinsBG.localPosition.y, 0);
        coinsLabel.text = coins.ToString();
    }

    public void SetQuest(string quest)
    {
        string q = quest;
        questLabel.text = q;
    }
    
    public void SetQuestProgress(int progress, int total)
    {
        string p = progress + "/" + total;
        progressLabel.text = p;
    }

    public void ShowChapter(string chapter, int chapterNumber)
    {
        string c = chapter;
        chapterLabel.text = c;
        chapterNumberLabel.text = "Chapter " + chapterNumber;
        // The box is enabled, the clip plays forward, and the box is disabled again when the clip
        // ends.
        ActiveAnimation.Play(chapterBox.animation, "New Chapter", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
    }

    public void ShowChestPickup(string chestName, string chestRarity, ChestType type)
    {
        chestPickupName.text = chestName;
        chestPickupRarity.text = chestRarity;
        // The sprite name is the prefix plus the enum name, the same scheme the chest list uses.
        chestPickupPortrait.spriteName = "ItemPortrait-Chest" + type.ToString();
        ActiveAnimation.Play(chestPickupBox.animation, "NewItem", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
    }

    public void HideAnnotations()
    {
        chestPickupBox.gameObject.SetActive(false);
        chapterBox.gameObject.SetActive(false);
    }

    public void SetMeterValue(float value)
    {
        meter.fillAmount = value;

        // Only values strictly above 1 count as full, so exactly 1 leaves the highlight off. Each
        // call above 1 plays the animation again.
        if (value > 1)
        {
            specialHighlight.gameObject.SetActive(true);
            ActiveAnimation.Play(specialAttackAnchor.animation, "SpecialAttackFull", AnimationOrTween.Direction.Forward);
        }
        else
        {
            specialHighlight.gameObject.SetActive(false);
        }
    }

    public void SetBloodOverlay(float visibility)
    {
        bloodOverlay.alpha = visibility;
    }

    public void SetAction(InputAction a)
    {
        actionLabel.text = a.ToString();
    }

    public void SetSpecialPortrait()
    {
        // The sprite is read from the player's current special attack, so call this after that
        // attack is set.
        specialPortrait.spriteName = Singleton<Player>.Instance.specialAttack.spriteName;
    }
}
