/*
 * Displays one armor entry in the armory list. SetArmor binds the armor's name, rarity colour,
 * rarity marks and portrait, and wires the use and upgrade buttons. SetStats is called afterwards
 * from the owning tab's refresh and draws the health and jump bars, the five level pips and the
 * upgrade price. Both button handlers act through the ArmoryPrefs, Player, StorePrefs and
 * SoundManager singletons and then run the refresh callback given to SetArmor. The price and level
 * stored by SetStats are the values the upgrade handler checks at click time.
 */
using UnityEngine;

public class UIArmor : MonoBehaviour
{
    public UISprite portrait;
    public UISprite portraitBorder;
    public UISprite bg;
    public UILabel title;
    public UILabel stars;
    public Color commonColor = new Color(1, 1, 1);
    public Color rareColor = new Color(.2f, .8f, .04f);
    public Color epicColor = new Color(.5f, .2f, 1);
    /// <summary>
    /// Pairs the sprite filled to the current stat with a second sprite filled to the stat after
    /// one more upgrade.
    /// </summary>
    [System.Serializable]
    public class ValueBar
    {
        [SerializeField]
        public UISprite currentValue;

        [SerializeField]
        public UISprite upgradeValue;
    }

    [SerializeField]
    public ValueBar healthBar;

    [SerializeField]
    public ValueBar jumpBar;

    public UILabel upgradeButtonLabel;
    /// <summary>
    /// Holds the cost last passed to SetStats; the upgrade handler compares the coin balance
    /// against it when clicked.
    /// </summary>
    private int price;
    public System.Collections.Generic.List<UISprite> levels;
    private int level;
    private ArmoryDbArmor.ArmoryArmorType type;

    public UnityEngine.Collider use;
    public UnityEngine.Collider upgrade;

    public ArmoryDbArmor armor { get; private set; }

    public void SetArmor(ArmoryDbArmor armor, bool selected, UIAtlas atlas, System.Action refresh)
    {
        this.armor = armor;
        bg.gameObject.SetActive(selected);
        title.text = armor.name;

        // Rarity is matched on the enum's name, so any type other than Common or Rare takes the
        // last branch and gets the epic colour and three marks.
        if (armor.type.ToString() == "Common")
        {
            title.color = commonColor;
            stars.text = "~";
        }
        else if (armor.type.ToString() == "Rare")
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
        portrait.spriteName = armor.spriteName;
        portrait.MakePixelPerfect();

        // Assigning onClick with = replaces any earlier handler, so calling SetArmor again on the
        // same entry does not stack clicks.
        SetupButtons(refresh);

        type = armor.type;
    }

    public void SetStats(int health, int jump, int level, int price, bool selected)
    {
        bg.gameObject.SetActive(selected);
              
        this.level = level;
        this.price = price;

        // Levels above 4 count as maxed: the upgrade button and both preview bars are hidden and
        // the frame turns gold.
        if (level > 4)
        {
            upgrade.gameObject.SetActive(false);
            jumpBar.upgradeValue.gameObject.SetActive(false);
            healthBar.upgradeValue.gameObject.SetActive(false);
            portraitBorder.spriteName = "Armory-ItemFrameGold";
        }

        // Each level adds 5 points, and fill is points divided by 100. For example, health 40 at
        // level 2 gives 50, a current fill of 0.5 and an upgrade preview of 0.55.
        int h = health + (level * 5);

        healthBar.currentValue.fillAmount = h * 0.01f;
        healthBar.upgradeValue.fillAmount = (h + 5) * 0.01f;

        int j = jump + (level * 5);

        jumpBar.currentValue.fillAmount = j * 0.01f;
        jumpBar.upgradeValue.fillAmount = (j + 5) * 0.01f;

        // Level 3 marks pips 0 to 2 full and pips 3 and 4 empty; levels must hold at least five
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
    }

    private void SetupButtons(System.Action refresh)
    {
        UIEventListener.Get(use.gameObject).onClick = delegate
        {
            Singleton<ArmoryPrefs>.Instance.SetCurrentArmor(armor.Id);
            Singleton<Player>.Instance.SetArmor(Singleton<ArmoryPrefs>.Instance.GetCurrentArmor());
            Singleton<SoundManager>.Instance.PlayEquipSound();
            refresh();
        };

        UIEventListener.Get(upgrade.gameObject).onClick = delegate
        {            
            // The purchase goes ahead only if the balance covers the stored price and the level is
            // not past 4. The upgrade is recorded before the coins are taken, and refresh then
            // redraws every entry.
            if (StorePrefs.GetCoins() < price)
                return;

            if (level > 4)
                return;
                        
            Singleton<ArmoryPrefs>.Instance.UpgradeArmor(armor);            
            StorePrefs.RemoveCoins(price);
            Singleton<SoundManager>.Instance.PlayBuySound();
            refresh();            
        };
    }
}
