/*
 * Displays one special attack in the armory list. SetHammer binds the attack's name and portrait
 * and wires the use and buy/upgrade buttons. SetStats runs from the tab's refresh and draws the
 * energy bar, level pips, price label, selection highlight and description. Both buttons update
 * ArmoryPrefs and then call the refresh callback so the whole list is redrawn.
 */
using System;
using UnityEngine;

public class UISpecialAttack : MonoBehaviour
{
    public UISprite portrait;    
    public UISprite bg;
    public UILabel infoText;
    public UILabel title;
    public UISprite energyBar;
    public BoxCollider buttonCollider;

    public UILabel upgradeButtonLabel;
    private int price;
    public System.Collections.Generic.List<UISprite> levels;

    public ArmoryDbSpecialAttack attack;
    private int level;
    private ArmoryDbWeapon.ArmoryWeaponType type;

    public UnityEngine.Collider use;
    public UnityEngine.Collider upgrade;

    public void SetHammer(ArmoryDbSpecialAttack attack, bool selected, UIAtlas atlas, System.Action refresh)
    {
        this.attack = attack;
        bg.gameObject.SetActive(selected);
        title.text = attack.name;
        portrait.atlas = atlas;
        portrait.spriteName = attack.spriteName;        
        SetupButtons(refresh);
    }

    public void SetStats(int energy, int level, int price, bool selected, string description)
    {
        this.level = level;
        this.price = price;
        if (level > 4)
        {
            upgrade.gameObject.SetActive(false);
        }

        // buttonCollider accepts input only when the level is at least 1.
        buttonCollider.enabled = level > 0;

        // Each level cuts the cost by 10%. For example, cost 50 at level 2 gives 50 × 0.81 = 40.5,
        // which is a fill of 0.405.
        float e = (float)(energy * Mathf.Pow((float)0.9, (float)level));

        energyBar.fillAmount = e * 0.01f;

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

        // At level 0 the label reads Buy instead of Upgrade, though the same upgrade handler runs.
        if (level < 1)
        {
            upgradeButtonLabel.text = "Buy for " + price + " *";
        }
        else
        {
            upgradeButtonLabel.text = "Upgrade for " + price  + " *";
        }

        bg.gameObject.SetActive(selected);

        infoText.text = description;
    }

    private void SetupButtons(System.Action refresh)
    {
        UIEventListener.Get(use.gameObject).onClick = delegate
        {
            Singleton<ArmoryPrefs>.Instance.SetCurrentAttack(attack.Id);
            refresh();
        };

        UIEventListener.Get(upgrade.gameObject).onClick = delegate
        {
            // The guards match the other entries: coins must cover the stored price and the level
            // must not be past 4. At level 0 this path raises the attack to its first level.
            if (StorePrefs.GetCoins() < price)
                return;

            if (level > 4)
                return;

            Singleton<ArmoryPrefs>.Instance.UpgradeAttack(attack);
            StorePrefs.RemoveCoins(price);
            Singleton<SoundManager>.Instance.PlayBuySound();
            refresh();
        };
    }
}
