/*
 * Persists the player's armory in PlayerPrefs: per-item levels keyed by item name, the selected
 * hammer, armor and attack as Guid strings, chest counts per ChestType, and flags that mark hammer
 * or armor changes for upload. Item definitions come from armoryDb. The list getters drop entries
 * that lack a prefab or material and stamp each entry's level from storage, so level checks such
 * as HasHammer only reflect storage after one of these getters has run. Level 0 means not owned, 1
 * means owned, and upgrades stop at 5. Prices double per level and per rarity step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text;

public class ArmoryPrefs : Singleton<ArmoryPrefs>
{
    private const string armoryPrefix = "HammerQuest-Armory-";
    private const string currentHammerIdKey = "CurrentHammer";
    private const string currentArmorIdKey = "CurrentArmor";
    private const string currentAttackIdKey = "CurrentAttack";
    private const string chestPrefix = "Chest-";

    /// <summary>
    /// Pending-upload flags are stored as 1 or 0 through PlayerPrefsWithChecksum; hammer and armor
    /// changes set them, and attack changes never do.
    /// </summary>
    private static string hasPendingArmorUpload = "HasPendingArmorUpload";
    private static string hasPendingHammerUpload = "HasPendingHammerUpload";

    public static bool HasPendingArmorUpload
    {
        get { return PlayerPrefsWithChecksum.GetInt(armoryPrefix + hasPendingArmorUpload, 0) == 1; }
        set { PlayerPrefsWithChecksum.SetInt(armoryPrefix + hasPendingArmorUpload, (value) ? 1 : 0); }
    }

    public static bool HasPendingHammerUpload
    {
        get { return PlayerPrefsWithChecksum.GetInt(armoryPrefix + hasPendingHammerUpload, 0) == 1; }
        set { PlayerPrefsWithChecksum.SetInt(armoryPrefix + hasPendingHammerUpload, (value) ? 1 : 0); }
    }

    public ArmoryDb armoryDb;

    /// <summary>
    /// The stored string must parse as a Guid, or the constructor throws; setting the id also
    /// raises the hammer upload flag.
    /// </summary>
    private Guid CurrentHammerId
    {
        get
        {
            string guidString = PlayerPrefs.GetString(armoryPrefix + currentHammerIdKey);
            return new Guid(guidString);
        }
        set
        {
            ArmoryPrefs.HasPendingHammerUpload = true;
            PlayerPrefs.SetString(armoryPrefix + currentHammerIdKey, value.ToString());
        }
    }

    private Guid CurrentArmorId
    {
        get
        {
            string guidString = PlayerPrefs.GetString(armoryPrefix + currentArmorIdKey);
            return new Guid(guidString);
        }
        set
        {

            ArmoryPrefs.HasPendingArmorUpload = true;
            PlayerPrefs.SetString(armoryPrefix + currentArmorIdKey, value.ToString());
        }
    }

    /// <summary>
    /// Unlike hammer and armor, changing the attack raises no upload flag.
    /// </summary>
    private Guid CurrentAttackId
    {
        get
        {
            string guidString = PlayerPrefs.GetString(armoryPrefix + currentAttackIdKey);
            return new Guid(guidString);
        }
        set
        {
            PlayerPrefs.SetString(armoryPrefix + currentAttackIdKey, value.ToString());
        }
    }

    /// <summary>
    /// Levels go through PlayerPrefsWithChecksum and read as 0 when absent, which means the item is
    /// not owned.
    /// </summary>
    private void SetLevel(string key, int level)
    {
        PlayerPrefsWithChecksum.SetInt(key, level);
    }

    private int GetLevel(string key)
    {
        return PlayerPrefsWithChecksum.GetInt(key, 0);
    }

    /// <summary>
    /// Requires the weapon to be owned (level 1 or more) and below 5, then raises it by one and
    /// flags the hammer upload; level 2 becomes 3.
    /// </summary>
    public void UpgradeWeapon(ArmoryDbWeapon weapon)
    {
        int level = GetWeaponLevel(weapon);

        if (level < 1)
            throw new UnityException("YOU DONT HAVE THIS WEAPON YET");

        if (level >= 5)
            throw new UnityException("THIS WEAPON IS ALREADY FULLY UPGRADED");

        ArmoryPrefs.HasPendingHammerUpload = true;

        SetLevel(armoryPrefix + weapon.name, (level + 1));
    }

    /// <summary>
    /// Follows the same rules as UpgradeWeapon for armor, but flags the armor upload instead.
    /// </summary>
    public void UpgradeArmor(ArmoryDbArmor armor)
    {
        int level = GetArmorLevel(armor);

        if (level < 1)
            throw new UnityException("YOU DONT HAVE THIS WEAPON YET");

        if (level >= 5)
            throw new UnityException("THIS ARMOR IS ALREADY FULLY UPGRADED");

        ArmoryPrefs.HasPendingArmorUpload = true;

        SetLevel(armoryPrefix + armor.name, (level + 1));
    }

    /// <summary>
    /// Caps attacks at 5 like other items, but level 0 is accepted and goes to 1, so this also
    /// unlocks an attack.
    /// </summary>
    public void UpgradeAttack(ArmoryDbSpecialAttack attack)
    {
        int level = GetAttackLevel(attack);

        if (level < 0)
            throw new UnityException("YOU DONT HAVE THIS WEAPON YET");

        if (level >= 5)
            throw new UnityException("THIS ATTACK IS ALREADY FULLY UPGRADED");

        SetLevel(armoryPrefix + attack.name, (level + 1));
    }

    /// <summary>
    /// Resetting to 0 marks the item as not owned again.
    /// </summary>
    public void ResetHammerLevel(ArmoryDbWeapon weapon)
    {
        ArmoryPrefs.HasPendingHammerUpload = true;
        SetLevel(armoryPrefix + weapon.name, 0);
    }

    public void ResetArmorLevel(ArmoryDbArmor armor)
    {
        ArmoryPrefs.HasPendingArmorUpload = true;
        SetLevel(armoryPrefix + armor.name, 0);
    }

    public void ResetAttackLevel(ArmoryDbSpecialAttack attack)
    {
        SetLevel(armoryPrefix + attack.name, 0);
    }

    /// <summary>
    /// Only an unowned weapon (level 0) can be added, and it starts at level 1.
    /// </summary>
    public void AddWeapon(ArmoryDbWeapon weapon)
    {
        int level = GetWeaponLevel(weapon);
        
        if (level > 0)
            throw new UnityException("YOU ALREADY HAVE THIS WEAPON");
        
        ArmoryPrefs.HasPendingHammerUpload = true;

        SetLevel(armoryPrefix + weapon.name, 1);
    }

    public void AddArmor(ArmoryDbArmor armor)
    {
        int level = GetArmorLevel(armor);

        if (level > 0)
            throw new UnityException("YOU ALREADY HAVE THIS WEAPON");

        ArmoryPrefs.HasPendingArmorUpload = true;

        SetLevel(armoryPrefix + armor.name, 1);
    }

    /// <summary>
    /// Looks up the armor by Id among armors that have a material; Single throws when no entry
    /// matches or when more than one does.
    /// </summary>
    public int GetArmorLevel(Guid id)
    {
        return GetArmorLevel(GetAllArmors().Single(w => w.Id == id));
    }

    public int GetArmorLevel(ArmoryDbArmor armor)
    {
        return GetLevel(armoryPrefix + armor.name);
    }

    /// <summary>
    /// Guid lookups search only hammers that have a prefab, and they throw unless exactly one
    /// hammer matches.
    /// </summary>
    public int GetWeaponLevel(Guid id)
    {
        return GetWeaponLevel(GetAllHammers().Single(w => w.Id == id));
    }

    public int GetWeaponLevel(ArmoryDbWeapon weapon)
    {
        return GetLevel(armoryPrefix + weapon.name);
    }

    public int GetAttackLevel(Guid id)
    {
        return GetAttackLevel(GetAllSpecialAttacks().Single(a => a.Id == id));
    }

    public int GetAttackLevel(ArmoryDbSpecialAttack attack)
    {
        return GetLevel(armoryPrefix + attack.name);
    }

    /// <summary>
    /// Defaults come from the ids selected in the database, not from stored preferences.
    /// </summary>
    public Guid GetDefaultAttackId()
    {
        return armoryDb.SelectedAttackId;
    }

    public Guid GetDefaultHammerId()
    {
        return armoryDb.SelectedWeaponId;
    }

    public Guid GetDefaultArmorId()
    {
        return armoryDb.SelectedArmorId;
    }

    /// <summary>
    /// An item counts as owned when its freshly stamped level is above 0.
    /// </summary>
    public List<ArmoryDbWeapon> GetMyWeapons()
    {
        List<ArmoryDbWeapon> hammers = GetValidatedWeapons().Where(w => w.level > 0).ToList();
        return hammers;
    }

    public List<ArmoryDbArmor> GetMyArmors()
    {
        List<ArmoryDbArmor> armors = GetValidatedArmors().Where(w => w.level > 0).ToList();
        return armors;
    }
    public List<ArmoryDbSpecialAttack> GetMyAttacks()
    {
        List<ArmoryDbSpecialAttack> attacks = GetValidatedAttacks().Where(w => w.level > 0).ToList();
        return attacks;
    }

    public List<ArmoryDbWeapon> GetAllHammers()
    {
        List<ArmoryDbWeapon> hammers = GetValidatedWeapons();
        return hammers;
    }

    public List<ArmoryDbArmor> GetAllArmors()
    {
        List<ArmoryDbArmor> armors = GetValidatedArmors();
        return armors;
    }

    public List<ArmoryDbSpecialAttack> GetAllSpecialAttacks()
    {
        List<ArmoryDbSpecialAttack> attacks = GetValidatedAttacks();
        return attacks;
    }

    /// <summary>
    /// Keeps only weapons that have a prefab, then writes each weapon's stored level onto the
    /// database entry itself, so later reads of level see that value.
    /// </summary>
    private List<ArmoryDbWeapon> GetValidatedWeapons()
    {
        List<ArmoryDbWeapon> hammers = armoryDb.weapons;
        hammers = hammers.Where(w => w.prefab != null).ToList();
        hammers.ForEach(w => { w.level = GetWeaponLevel(w); });
        return hammers;
    }

    private List<ArmoryDbArmor> GetValidatedArmors()
    {
        List<ArmoryDbArmor> armors = armoryDb.armors;
        armors = armors.Where(w => w.material != null).ToList();
        armors.ForEach(w => { w.level = GetArmorLevel(w); });
        return armors;
    }

    /// <summary>
    /// Attacks are not filtered; each attack gets its stored level written onto the database entry.
    /// </summary>
    private List<ArmoryDbSpecialAttack> GetValidatedAttacks()
    {
        List<ArmoryDbSpecialAttack> attacks = armoryDb.specialAttacks;
        attacks.ForEach(a => { a.level = GetAttackLevel(a); });
        return attacks;
    }

    /// <summary>
    /// Name lookups throw unless exactly one entry with that name exists.
    /// </summary>
    public ArmoryDbWeapon GetHammer(string name)
    {
        return GetAllHammers().Single(h => h.name == name);
    }

    public ArmoryDbArmor GetArmor(string name)
    {
        return GetAllArmors().Single(h => h.name == name);
    }

    /// <summary>
    /// Returns true for Rare or Epic armor and false for every other type.
    /// </summary>
    public bool EpicRareArmor(ArmoryDbArmor armor)
    {
        if(armor.type == ArmoryDbArmor.ArmoryArmorType.Rare || armor.type == ArmoryDbArmor.ArmoryArmorType.Epic)
        {
            return true;
        }
        return false;
    }

    public bool EpicRareWeapon(ArmoryDbWeapon weapon)
    {
        if (weapon.type == ArmoryDbWeapon.ArmoryWeaponType.Rare || weapon.type == ArmoryDbWeapon.ArmoryWeaponType.Epic)
        {
            return true;
        }
        return false;
    }

    public ArmoryDbSpecialAttack GetAttack(string name)
    {
        return GetAllSpecialAttacks().Single(h => h.name == name);
    }

    public UIAtlas GetAtlas()
    {
        return armoryDb.atlas;
    }

    /// <summary>
    /// Reads the stored current id on every call, so each comparison parses the preference again.
    /// </summary>
    public bool IsCurrentHammer(ArmoryDbWeapon hammer)
    {
        return hammer.Id == CurrentHammerId;
    }

    /// <summary>
    /// Throws when no hammer matches the stored id; SingleOrDefault also throws when several
    /// hammers match.
    /// </summary>
    public ArmoryDbWeapon GetCurrentHammer()
    {
        List<ArmoryDbWeapon> hammers = GetAllHammers();

        ArmoryDbWeapon currentWeapon = hammers.SingleOrDefault(h => IsCurrentHammer(h));

        if (currentWeapon == null)
            throw new UnityException("No hammer found with the id " + CurrentHammerId);

        return currentWeapon;
    }

    /// <summary>
    /// Stores the id without checking that a hammer with that id exists.
    /// </summary>
    public void SetCurrentHammer(Guid id)
    {
        CurrentHammerId = id;
    }

    public bool IsCurrentArmor(ArmoryDbArmor armor)
    {
        return armor.Id == CurrentArmorId;
    }

    /// <summary>
    /// Throws when no armor matches the stored id, and re-reads the armor's level from storage
    /// before returning it.
    /// </summary>
    public ArmoryDbArmor GetCurrentArmor()
    {
        List<ArmoryDbArmor> armors = GetAllArmors();

        ArmoryDbArmor currentArmor = armors.SingleOrDefault(h => IsCurrentArmor(h));

        if (currentArmor == null)
            throw new UnityException("No armor found with the id " + CurrentArmorId);

        currentArmor.level = GetArmorLevel(currentArmor);

        return currentArmor;
    }

    public void SetCurrentArmor(Guid id)
    {
        CurrentArmorId = id;
    }
    
    public bool IsCurrentAttack(ArmoryDbSpecialAttack attack)
    {
        return attack.Id == CurrentAttackId;
    }

    /// <summary>
    /// Unlike hammer and armor, this returns null when no attack matches the stored id.
    /// </summary>
    public ArmoryDbSpecialAttack GetCurrentAttack()
    {
        List<ArmoryDbSpecialAttack> attacks = GetAllSpecialAttacks();
        
        ArmoryDbSpecialAttack currentAttack = attacks.SingleOrDefault(a => a.Id == CurrentAttackId);

        return currentAttack;
    }

    public void SetCurrentAttack(Guid id)
    {
        CurrentAttackId = id;
    }

    /// <summary>
    /// Reads the cached level field, which is only current after a validated list getter has
    /// stamped it.
    /// </summary>
    public bool HasHammer(ArmoryDbWeapon hammer)
    {
        return hammer.level > 0;
    }

    public bool HasArmor(ArmoryDbArmor armor)
    {
        return armor.level > 0;
    }


    public bool HasArmor(ArmoryDbSpecialAttack attack)
    {
        return attack.level > 0;
    }

    /// <summary>
    /// Starts at 500, then doubles once for each level above 1 and once for each rarity step given
    /// by the type's integer value. For example, level 3 with type value 1 doubles twice for level
    /// and once for rarity, giving 4000.
    /// </summary>
    public int GetUpgradePrice(ArmoryDbWeapon hammer)
    {
        int price = 500;

        //  Calculate levle price
        for (int i = 1; i < hammer.level; i++)
        {
            price *= 2;
        }

        //  Add rarity price
        for (int i = 0; i < (int)hammer.type; i++)
        {
            price *= 2;
        }

        return price;
    }

    /// <summary>
    /// Uses the same formula as the weapon price, applied to the armor's level and type.
    /// </summary>
    public int GetUpgradePrice(ArmoryDbArmor hammer)
    {
        int price = 500;

        //  Calculate levle price
        for (int i = 1; i < hammer.level; i++)
        {
            price *= 2;
        }

        //  Add rarity price
        for (int i = 0; i < (int)hammer.type; i++)
        {
            price *= 2;
        }

        return price;
    }

    /// <summary>
    /// Uses basePrice, or 500 when basePrice is 0. An unowned attack (level 0) costs six times that
    /// base; otherwise the base doubles once per level. For example, a base of 500 gives 2000 at
    /// level 2 and 3000 at level 0.
    /// </summary>
    public int GetUpgradePrice(ArmoryDbSpecialAttack attack)
    {
        int price = attack.basePrice;

        if (price == 0)
            price = 500;

        //  Calculate levle price
        if (attack.level == 0)
        {
            price *= 6;
        }

        for (int i = 1; i < attack.level + 1; i++)
        {
            price *= 2;
        }

        return price;
    }

    /// <summary>
    /// Chest counts are kept in plain PlayerPrefs under the prefix, "Chest-" and the enum name;
    /// each add must be at least one.
    /// </summary>
    public static void AddChest(ChestType type, int amountToAdd = 1)
    {
        if (amountToAdd < 1)
            throw new UnityException("You cannot add a negative, or zero, amount");

        int currentChests = PlayerPrefs.GetInt(armoryPrefix + chestPrefix + type.ToString(), 0);

        PlayerPrefs.SetInt(armoryPrefix + chestPrefix + type.ToString(), currentChests + amountToAdd);
    }

    /// <summary>
    /// Rejects amounts below 1 and any removal larger than the stored count, so a count never drops
    /// below 0 here.
    /// </summary>
    public static void RemoveChest(ChestType type, int amountToRemove = 1)
    {
        if (amountToRemove < 1)
            throw new UnityException("You cannot remove a negative, or zero, amount");

        int currentChests = PlayerPrefs.GetInt(armoryPrefix + chestPrefix + type.ToString(), 0);

        if (currentChests < amountToRemove)
            throw new UnityException("You cannot remove more than you have");

        PlayerPrefs.SetInt(armoryPrefix + chestPrefix + type.ToString(), currentChests - amountToRemove);
    }

    /// <summary>
    /// Empties the four listed types; each count is checked first because RemoveChest throws on an
    /// amount of 0.
    /// </summary>
    public static void RemoveAllChests()
    {
        if (GetNumberOfChestsOfType(ChestType.Rusty) > 0)
            RemoveChest(ChestType.Rusty, GetNumberOfChestsOfType(ChestType.Rusty));
        if (GetNumberOfChestsOfType(ChestType.Iron) > 0)
            RemoveChest(ChestType.Iron, GetNumberOfChestsOfType(ChestType.Iron));
        if (GetNumberOfChestsOfType(ChestType.Normal) > 0)
            RemoveChest(ChestType.Normal, GetNumberOfChestsOfType(ChestType.Normal));
        if (GetNumberOfChestsOfType(ChestType.Rare) > 0)
            RemoveChest(ChestType.Rare, GetNumberOfChestsOfType(ChestType.Rare));
    }

    public static int GetNumberOfChestsOfType(ChestType type)
    {
        return PlayerPrefs.GetInt(armoryPrefix + chestPrefix + type.ToString(), 0);
    }

    /// <summary>
    /// Expands the counts into one entry per chest, grouped by type in the order Enum.GetValues
    /// returns; two Rusty and one Rare give three entries.
    /// </summary>
    public static List<ChestType> GetChests()
    {
        List<ChestType> chests = new List<ChestType>();

        foreach (ChestType type in Enum.GetValues(typeof(ChestType)))
        {
            int count = PlayerPrefs.GetInt(armoryPrefix + chestPrefix + type.ToString(), 0);

            for (int i = 0; i < count; i++)
                chests.Add(type);
        }

        return chests;
    }
}
