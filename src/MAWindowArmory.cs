/*
 * Builds the armory window's four tabs (hammers, armors, special attacks and chests) in Awake.
 * Each tab's scroll list is given its layout, and the tab is assigned two delegates. Load clears
 * the list and creates one entry per item from ArmoryPrefs. Refresh updates the chest-count badge
 * and coin label and re-applies stats to the entries already present. Each entry gets its tab's
 * Refresh as its button callback, so an equip or upgrade redraws every entry in place without
 * rebuilding. Chest entries open through ChestUnlocker and are removed here, followed by a delayed
 * Refresh.
 */
using System;
using System.Collections;
using Dallevex.NGUIExtensions;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MAWindowArmory : UIWindow
{
    public UILabel coinLabel;
    public UIWeapon weaponPrefab;
    public UIArmor armorPrefab;
    public UISpecialAttack attackPrefab;
    public UIChest chestPrefab;
    public ChestUnlocker chestUnlocker;

    public UITabArmory hammerTab;
    public UITabArmory armorTab;
    public UITabArmory attackTab;
    public UITabArmory chestTab;
    public GameObject hammerHeader;
    public GameObject armorHeader;
    public GameObject attackHeader;
    public Notification notification;

    private void Awake()
    {
        // The atlas is fetched once and captured by every delegate below.
        UIAtlas atlas = Singleton<ArmoryPrefs>.Instance.GetAtlas();
        
        hammerTab.scrollList.Initiate(210f, false, 200f, hammerHeader);
        ArmoryDbArmor a = Singleton<ArmoryPrefs>.Instance.GetCurrentArmor();
        armorTab.SetPortrait(atlas, a.spriteName);
        attackTab.SetPortrait(atlas, Singleton<ArmoryPrefs>.Instance.GetCurrentAttack().spriteName);
        // The badge and coins are set once here because the Refresh delegates are assigned only
        // further down.
        notification.setValue(ArmoryPrefs.GetChests().Count);
        refreshCoins();

        hammerTab.Refresh = () =>
        {
            notification.setValue(ArmoryPrefs.GetChests().Count);
            refreshCoins();

            ArmoryDbWeapon hammer = Singleton<ArmoryPrefs>.Instance.GetCurrentHammer();
            List<ArmoryDbWeapon> weapons = Singleton<ArmoryPrefs>.Instance.GetMyWeapons().OrderByDescending(w => w.luck + w.range + (w.level * 10)).ToList();
            hammerTab.SetPortrait(atlas, hammer.spriteName);

            hammerTab.scrollList.items.ForEach(h =>
            {
                UIWeapon c = h.GetComponent<UIWeapon>();                
                // Each entry's stats come from its own weapon, with the price asked of
                // ArmoryPrefs. The highlight goes to the entry whose weapon equals the current
                // hammer.
                c.SetStats(c.hammer.range, c.hammer.luck, c.hammer.level, Singleton<ArmoryPrefs>.Instance.GetUpgradePrice(c.hammer), c.hammer == hammer);
            });
        };

        hammerTab.Load = () =>
        {            
            ArmoryDbWeapon hammer = Singleton<ArmoryPrefs>.Instance.GetCurrentHammer();
            // Entries are ranked by luck + range + level × 10, highest first. For example, luck
            // 20, range 30 and level 2 rank as 70 and come before an item ranked 60.
            List<ArmoryDbWeapon> weapons = Singleton<ArmoryPrefs>.Instance.GetMyWeapons().OrderByDescending(w => w.luck + w.range + (w.level * 10)).ToList();
            hammerTab.SetPortrait(atlas, hammer.spriteName);
            hammerTab.scrollList.ClearItems();
            weapons.ForEach(h =>
            {
                GameObject g = hammerTab.scrollList.AddItem(weaponPrefab.gameObject);
                UIWeapon c = g.GetComponent<UIWeapon>();
                // Load binds only identity and buttons. The bars, pips and prices appear once
                // Refresh runs over the entries.
                c.SetHammer(h, h == hammer, atlas, hammerTab.Refresh);
            });
            hammerTab.scrollList.ResetPosition();
        };
        
             armorTab.scrollList.Initiate(210f, false, 200f, armorHeader);
        armorTab.Refresh = () =>
        {
            notification.setValue(ArmoryPrefs.GetChests().Count);
            refreshCoins();

            ArmoryDbArmor armor = Singleton<ArmoryPrefs>.Instance.GetCurrentArmor();
            List<ArmoryDbArmor> armors = Singleton<ArmoryPrefs>.Instance.GetMyArmors().OrderByDescending(w => w.health + w.jump + (w.level * 10)).ToList();
            armorTab.SetPortrait(atlas, armor.spriteName);

            armorTab.scrollList.items.ForEach(h =>
            {
                UIArmor c = h.GetComponent<UIArmor>();                
                c.SetStats(c.armor.health, c.armor.jump, c.armor.level, Singleton<ArmoryPrefs>.Instance.GetUpgradePrice(c.armor), c.armor == armor);
            });
        };

        armorTab.Load = () =>
        {
            ArmoryDbArmor armor = Singleton<ArmoryPrefs>.Instance.GetCurrentArmor();
            // Armors are ranked the same way, using health + jump + level × 10.
            List<ArmoryDbArmor> armors = Singleton<ArmoryPrefs>.Instance.GetMyArmors().OrderByDescending(w => w.health + w.jump + (w.level * 10)).ToList();
            armorTab.scrollList.ClearItems();
            armors.ForEach(h =>
            {
                GameObject g = armorTab.scrollList.AddItem(armorPrefab.gameObject);
                UIArmor c = g.GetComponent<UIArmor>();
                c.SetArmor(h, h == armor, atlas, armorTab.Refresh);
            });
            armorTab.scrollList.ResetPosition();
        };
        
             attackTab.scrollList.Initiate(250f, false, 200f, attackHeader);
        attackTab.Refresh = () =>
        {
            notification.setValue(ArmoryPrefs.GetChests().Count);
            refreshCoins();

            ArmoryDbSpecialAttack attack = Singleton<ArmoryPrefs>.Instance.GetCurrentAttack();
            List<ArmoryDbSpecialAttack> attacks = Singleton<ArmoryPrefs>.Instance.GetAllSpecialAttacks();
            attackTab.SetPortrait(atlas, attack.spriteName);

            attackTab.scrollList.items.ForEach(h =>
            {
                UISpecialAttack c = h.GetComponent<UISpecialAttack>();                
                c.SetStats(c.attack.energyCost, c.attack.level, Singleton<ArmoryPrefs>.Instance.GetUpgradePrice(c.attack), c.attack == attack, c.attack.description);
            });
        };

        attackTab.Load = () =>
        {
            ArmoryDbSpecialAttack attack = Singleton<ArmoryPrefs>.Instance.GetCurrentAttack();
            // Unlike the other tabs, this list comes from GetAllSpecialAttacks and keeps that
            // order, with no sorting.
            List<ArmoryDbSpecialAttack> attacks = Singleton<ArmoryPrefs>.Instance.GetAllSpecialAttacks();
            attackTab.SetPortrait(atlas, attack.spriteName);
            attackTab.scrollList.ClearItems();
            attacks.ForEach(h =>
            {
                GameObject g = attackTab.scrollList.AddItem(attackPrefab.gameObject);
                UISpecialAttack c = g.GetComponent<UISpecialAttack>();
                c.SetHammer(h, h == attack, atlas, attackTab.Refresh);
            });
            attackTab.scrollList.ResetPosition();
        };

        
             chestTab.scrollList.Initiate(130f, false, 0f, null);

        // Chest entries have no stats, so this Refresh updates only the badge and coins.
        chestTab.Refresh = () =>
        {
            notification.setValue(ArmoryPrefs.GetChests().Count);
            refreshCoins();
        };

        chestTab.Load = () =>
        {
            List<ChestType> chests = ArmoryPrefs.GetChests();
            chestTab.scrollList.ClearItems();
            // At most the first 50 stored chests get entries. Each is opened by
            // ChestUnlocker.OpenChest and then dropped by removeChest.
            chests.Take(50).ToList().ForEach(c =>
            {
                GameObject g = chestTab.scrollList.AddItem(chestPrefab.gameObject);
                UIChest chest = g.GetComponent<UIChest>();
                chest.SetChest(c, atlas, chestUnlocker.OpenChest, removeChest);
            });
            chestTab.scrollList.ResetPosition();
        };
    }

    public void removeChest(UIChest chest)
    {
        // Only the list entry is removed immediately; the badge and coin label are updated one
        // second later through the coroutine.
        chestTab.scrollList.RemoveItem(chest.gameObject);
        StartCoroutine(coinFromChest(1f));
    }

    IEnumerator coinFromChest(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // After the wait, Refresh re-reads the chest count and the coin balance.
        chestTab.Refresh();
    }

    public void refreshCoins()
    {
        // Groups thousands and appends *; for example, 12345 becomes 12,345* under an English
        // culture.
        coinLabel.text = StorePrefs.GetCoins().ToString("#,##0") + "*";
    }
}
