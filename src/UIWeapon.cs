/*
 * Displays one hammer entry in the armory list. SetHammer binds the weapon's name, rarity colour,
 * rarity marks and portrait, and wires the use and upgrade buttons. SetStats is called later from
 * the tab's refresh and draws the range and luck bars, the five level pips, the price and the
 * selection highlight. Both handlers work through the ArmoryPrefs, Player, StorePrefs and
 * SoundManager singletons and end by running the refresh callback. The handlers read the price and
 * level that SetStats stored.
 */
using System;
using Dallevex.NGUIExtensions;
using UnityEngine;

public class UIWeapon : MonoBehaviour
{
    public UISprite portrait;
    public UISprite portraitBorder;
    public UISprite bg;
    public UILabel title;
    public UILabel stars;
    public Color commonColor = new Color(1, 1, 1);
    public Color rareColor = new Color(.2f, .8f, .04f);
    public Color epicColor = new Color(.5f, .2f, 1);

    [Serializable]
    public class ValueBar
    {
        [SerializeField]
        public UISprite currentValue;

        [SerializeField]
        public UISprite upgradeValue;
    }

    [SerializeField]
    public ValueBar rangeBar;

    [SerializeField]
    public ValueBar luckBar;

    public UILabel upgradeButtonLabel;
    private int price;
    public System.Collections.Generic.List<UISprite> levels;
    private int level;
    private ArmoryDbWeapon.ArmoryWeaponType type;

    public UnityEngine.Collider use;
    public UnityEngine.Collider upgrade;

    /// <summary>
    /// The armory refresh reads this to get the entry's stats and to decide which entry is
    /// highlighted.
    /// </summary>
    public ArmoryDbWeapon hammer { get; private set; }

    public void SetHammer(ArmoryDbWeapon weapon, bool selected, UIAtlas atlas, System.Action refresh)
    {
        hammer = weapon;
        bg.gameObject.SetActive(selected);
        title.text = weapon.name;

        // Rarity is matched on the enum's name, so any type other than Common or Rare takes the
        // epic colour and three marks.
        if (weapon.type.ToString() == "Common")
        {
            title.color = commonColor;
            stars.text = "~";
        }
        else if (weapon.type.ToString() == "Rare")
        {
            title.color = rareColor;
            stars.text = "~~";
        }
        else
        {
            title.color = epicColor;
            stars.text = "~~~";
        }

        portrait.atlas = atlas;
        portrait.spriteName = weapon.spriteName;
        portrait.MakePixelPerfect();

        SetupButtons(refresh);

        type = weapon.type;
    }

    public void SetStats(int range, int luck, int level, int price, bool selected)
    {
        this.level = level;
        this.price = price;
        // Levels above 4 count as maxed: the upgrade button and both preview bars are hidden and
        // the frame turns gold.
        if (level > 4)
        {
            upgrade.gameObject.SetActive(false);
            luckBar.upgradeValue.gameObject.SetActive(false);
            rangeBar.upgradeValue.gameObject.SetActive(false);
            portraitBorder.spriteName = "Armory-ItemFrameGold";
        }

        // Each level adds 5 points, and fill is points divided by 100. For example, range 30 at
        // level 4 gives 50, a fill of 0.5 and an upgrade preview of 0.55.
        int r = range + (level * 5);

        rangeBar.currentValue.fillAmount = r * 0.01f;
        rangeBar.upgradeValue.fillAmount = (r + 5) * 0.01f;

        int l = luck + (level * 5);

        luckBar.currentValue.fillAmount = l * 0.01f;
        luckBar.upgradeValue.fillAmount = (l+5)*0.01f;

        // Level 2 marks pips 0 and 1 full and pips 2 to 4 empty; levels must hold at least five
        // sprites.
        for (int i = 0; i < 5; i++)
        {
            if (i <= level - 1)
            {
                levels[i].spriteName = "Armory-UpgradeBarFull";
            }
            else
            {
                levels[i].spriteName = "Armory-UpgradeBarEmpty";
            }
        }

        upgradeButtonLabel.text = "Upgrade for " + price  + " *";

        bg.gameObject.SetActive(selected);
    }

    private void SetupButtons(System.Action refresh)
    {
        UIEventListener.Get(use.gameObject).onClick = delegate
        {
            // The choice is stored by Id, then the player is equipped with the hammer read back
            // from ArmoryPrefs.
            Singleton<ArmoryPrefs>.Instance.SetCurrentHammer(hammer.Id);
            Singleton<Player>.Instance.SetWeapon(Singleton<ArmoryPrefs>.Instance.GetCurrentHammer());
            Singleton<SoundManager>.Instance.PlayEquipSound();
            refresh();              
        };

        UIEventListener.Get(upgrade.gameObject).onClick = delegate
        {            
            // The upgrade needs a balance of at least the stored price and a level no higher than
            // 4. The upgrade is recorded before the coins are removed.
            if (StorePrefs.GetCoins() < price)
                return;

            if (level > 4)
                return;

            Singleton<ArmoryPrefs>.Instance.UpgradeWeapon(hammer);
            StorePrefs.RemoveCoins(price);
            Singleton<SoundManager>.Instance.PlayBuySound();
            refresh();
        };
    }
}
