/*
 * Resolves opening a chest into one reward and shows it in a shared result panel. OpenChest first
 * rolls item versus gold from the chest type, then rolls a rarity, then armor versus weapon, and
 * picks a random entry of that rarity from ArmoryPrefs. A new item is stored and shown through
 * UnlockChest. An owned one becomes gold through ItemAlreadyKnown, or for a Rare chest triggers a
 * fresh roll while unowned items pass EpicRareArmor/EpicRareWeapon. Each finished path removes one
 * chest, adds coins or the item, plays sounds, and then starts a panel animation. boughtFromStore
 * reuses the same panel for store purchases.
 */
using System;
using Dallevex.Generic;
using Dallevex.NGUIExtensions;
using System.Linq;
using UnityEngine;

public class ChestUnlocker : UIWindow {
	
	/// <summary>
	/// Assigned to the portrait only on item paths; the gold and store paths change the sprite name
	/// alone.
	/// </summary>
	public UIAtlas atlas;

	public UILabel chestType;
	public UILabel unlockInfo;
	
	public UIPanel chestUnlocked;
	
	public UILabel itemNameLabel;
	public UILabel itemRarityLabel;
	public UISprite itemPortrait;

	public UILabel goldAmountLabel;

	/// <summary>
	/// Name-label tints by rarity; gold and store results use CoinColor instead.
	/// </summary>
	public UnityEngine.Color commonColor = new UnityEngine.Color(1, 1, 1);
	public UnityEngine.Color rareColor = new UnityEngine.Color(0.2f, 0.8f, 0.04f);
	public UnityEngine.Color epicColor = new UnityEngine.Color(0.5f, 0.2f, 1f);

	public UnityEngine.Color CoinColor = new UnityEngine.Color(0.9f, 0.58f, 0);

	/// <summary>
	/// Every path that ends here removes exactly one chest. The reroll paths return without
	/// removing, because the nested call removes it.
	/// </summary>
	public  void OpenChest(UIChest chest)
	{
		unlockInfo.text = "unlocked";
		unlockInfo.alpha = 1;
		// Extra item odds added to the base one-in-ten roll below; it stays 0 for unlisted chest
		// types.
		float chance = 0;
		
		switch (chest.type)
		{
			case ChestType.Rusty:
			chance = 0;
			chestType.text = "Rusty Chest";
			break;
			
			case ChestType.Iron:
			chance = 2;
			chestType.text = "Iron Chest";
			break;

			case ChestType.Normal:
			chance = 4f;
			chestType.text = "Magic Chest";
			break;
			
			case ChestType.Rare:
			chance = 9f;
			chestType.text = "Treasure Chest";
			break;
		}
		
		// Integer Range excludes the top value, so the roll is 0 to 9 and an item drops when it is
		// below 1 + chance. Rusty gives 1 in 10, Iron 3 in 10, Normal 5 in 10, and Rare always
		// drops an item.
		var randomIndex = UnityEngine.Random.Range(0,10);
		if (randomIndex < 1 + chance)
		{
			// Stays Common if the chest type matches no case below.
			ArmoryDbWeapon.ArmoryWeaponType hammerType = ArmoryDbWeapon.ArmoryWeaponType.Common;
			switch (chest.type)
			{
				case ChestType.Rusty:
				hammerType = DecideTypeOfHammer(0, 4);
				break;
				
				case ChestType.Iron:
				hammerType = DecideTypeOfHammer(1, 6);
				break;
				
				case ChestType.Normal:
				hammerType = DecideTypeOfHammer(6, 15);
				break;
				
				case ChestType.Rare:
				hammerType = DecideTypeOfHammer(25, 100);
				break;
			}

			var weapons = Singleton<ArmoryPrefs>.Instance.GetAllHammers();
			var armors = Singleton<ArmoryPrefs>.Instance.GetAllArmors();
			
			// Roll 0 to 99, and above 60 means 61 to 99, so 39 in 100 rolls give armor and 61 give
			// a weapon.
			var weaponOrArmor = UnityEngine.Random.Range(0,100);
			if (weaponOrArmor > 60)
			{
				// Armor types form a separate enum, so rarity is matched by enum name before a
				// random armor of that rarity is picked.
				var armor = armors.Where(h=> h.type.ToString() == hammerType.ToString()).ToList().GetRandom();
				// For a Rare chest, an owned pick rolls the whole chest again while any unowned
				// item passes EpicRareArmor or EpicRareWeapon. Other chest types go straight to
				// the gold conversion below.
				if (Singleton<ArmoryPrefs>.Instance.HasArmor(armor) && chest.type == ChestType.Rare)
				{
					var epicArmors = armors.Where(h=> Singleton<ArmoryPrefs>.Instance.HasArmor(h) == false && Singleton<ArmoryPrefs>.Instance.EpicRareArmor(h) == true);
					var epicWeapons = weapons.Where(h=> Singleton<ArmoryPrefs>.Instance.HasHammer(h) == false && Singleton<ArmoryPrefs>.Instance.EpicRareWeapon(h) == true);
					
					if (epicArmors.Count() + epicWeapons.Count() > 0)
					{
						OpenChest(chest);
						return;
					}
				}
		
				// Duplicate: it is converted to gold and shown with the owned animation, and the
				// chest is consumed without adding the item.
				if (Singleton<ArmoryPrefs>.Instance.HasArmor(armor))
				{
					ItemAlreadyKnown(armor, chest.type);
					
					Singleton<SoundManager>.Instance.openChest();
					Singleton<SoundManager>.Instance.coinFromChestSound(false);
					ArmoryPrefs.RemoveChest(chest.type, 1);
					return;
				}
				Singleton<ArmoryPrefs>.Instance.AddArmor(armor);
				
				Singleton<SoundManager>.Instance.NewItemSound();
				ArmoryPrefs.RemoveChest(chest.type, 1);
				Singleton<SoundManager>.Instance.openChest();
				UnlockChest(armor);
			}
			else
			{
				// Weapons share the rolled enum, so they are compared directly.
				var weapon = weapons.Where(h=> h.type == hammerType).ToList().GetRandom();
				
				if (Singleton<ArmoryPrefs>.Instance.HasHammer(weapon) && chest.type == ChestType.Rare)
				{
					var epicArmors = armors.Where(h=> Singleton<ArmoryPrefs>.Instance.HasArmor(h) == false && Singleton<ArmoryPrefs>.Instance.EpicRareArmor(h) == true);
					var epicWeapons = weapons.Where(h=> Singleton<ArmoryPrefs>.Instance.HasHammer(h) == false && Singleton<ArmoryPrefs>.Instance.EpicRareWeapon(h) == true);
				
					if (epicArmors.Count() + epicWeapons.Count() > 0)
					{
						OpenChest(chest);
						return;
					}
				}
		
				if (Singleton<ArmoryPrefs>.Instance.HasHammer(weapon))
				{
					ItemAlreadyKnown(weapon, chest.type);
					
					Singleton<SoundManager>.Instance.openChest();
					Singleton<SoundManager>.Instance.coinFromChestSound(false);
					ArmoryPrefs.RemoveChest(chest.type, 1);
					return;
				}
				Singleton<ArmoryPrefs>.Instance.AddWeapon(weapon);
				
				ArmoryPrefs.RemoveChest(chest.type, 1);
				Singleton<SoundManager>.Instance.NewItemSound();
				Singleton<SoundManager>.Instance.openChest();
				UnlockChest(weapon);
			}
		}
		else {
			// Gold-only result, with no bonus added.
			AddCoins(chest.type, 0);
			ArmoryPrefs.RemoveChest(chest.type, 1);
			Singleton<SoundManager>.Instance.openChest();
			Singleton<SoundManager>.Instance.coinFromChestSound(true);
		}
	}
	
	/// <summary>
	/// Gold ranges exclude the top value: Rusty 50–129, Iron 160–249, Normal 600–999, Rare
	/// 2000–2599. bonusGold is added on top. Unlisted types give just the bonus. The panel shows
	/// the amount with the gold portrait and an empty rarity line.
	/// </summary>
	void AddCoins(ChestType type, int bonusGold){
		
		var gold = 0;
		switch (type) {
		case ChestType.Rusty:
			gold = UnityEngine.Random.Range(50,130);
			break;
			
		case ChestType.Iron:
			gold = UnityEngine.Random.Range(160,250);
			break;
			
		case ChestType.Normal:
			gold = UnityEngine.Random.Range(600,1000);
			break;
			
		case ChestType.Rare:
			gold = UnityEngine.Random.Range(2000,2600);
			break;
		}
		gold=gold+bonusGold;
		StorePrefs.AddCoins (gold);
		
		itemNameLabel.color = CoinColor;
		itemRarityLabel.text = string.Empty;
		itemNameLabel.text = gold+" gold";
		itemPortrait.spriteName = "ItemPortrait_Gold1";

		
		ActiveAnimation.Play(chestUnlocked.animation,"ChestUnlock", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
	}
	
	/// <summary>
	/// Rolls 0 to 99: below epic gives Epic, below rare gives Rare, and anything else gives Common.
	/// So (0, 4) gives 4% Rare and never Epic, and (6, 15) gives 6% Epic and 9% Rare. (25, 100)
	/// gives 25% Epic, 75% Rare and never Common.
	/// </summary>
	ArmoryDbWeapon.ArmoryWeaponType DecideTypeOfHammer(int epic, int rare)
	{
		var getHammer =	UnityEngine.Random.Range(0,100);
		
		ArmoryDbWeapon.ArmoryWeaponType hammerType;
		if (getHammer < epic)
		{
			hammerType = ArmoryDbWeapon.ArmoryWeaponType.Epic;
		}
		else if (getHammer < rare)
		{
			hammerType = ArmoryDbWeapon.ArmoryWeaponType.Rare;
		}
		else
		{
			hammerType = ArmoryDbWeapon.ArmoryWeaponType.Common;
		}
		return hammerType;
	}
	
	/// <summary>
	/// Rarity shows as one, two or three tildes. Any type other than Common or Rare is drawn as
	/// epic.
	/// </summary>
	public void UnlockChest(ArmoryDbWeapon item)
	{

		itemNameLabel.text = item.name;
		if (item.type == ArmoryDbWeapon.ArmoryWeaponType.Common)
		{
			itemNameLabel.color = commonColor;
			itemRarityLabel.text = "~";
		}
		else if (item.type == ArmoryDbWeapon.ArmoryWeaponType.Rare)
		{
			itemNameLabel.color = rareColor;
			itemRarityLabel.text = "~~";
		}
		else
		{
			itemNameLabel.color = epicColor;
			itemRarityLabel.text = "~~~";
		}
		itemPortrait.atlas = atlas;
		itemPortrait.spriteName = item.spriteName;
		
		ActiveAnimation.Play(chestUnlocked.animation,"ChestUnlock", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
	}
	
	/// <summary>
	/// Same display as the weapon overload, keyed on the armor enum.
	/// </summary>
	public void UnlockChest(ArmoryDbArmor item)
	{

		itemNameLabel.text = item.name;
		if (item.type == ArmoryDbArmor.ArmoryArmorType.Common)
		{
			itemNameLabel.color = commonColor;
			itemRarityLabel.text = "~";
		}
		else if (item.type == ArmoryDbArmor.ArmoryArmorType.Rare)
		{
			itemNameLabel.color = rareColor;
			itemRarityLabel.text = "~~";
		}
		else
		{
			itemNameLabel.color = epicColor;
			itemRarityLabel.text = "~~~";
		}
		itemPortrait.atlas = atlas;
		itemPortrait.spriteName = item.spriteName;
		
		ActiveAnimation.Play(chestUnlocked.animation, "ChestUnlock", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
	}
	
	/// <summary>
	/// Gold is a chest bonus plus a rarity amount. Normal adds 100–229 and Rare adds 3000–3599,
	/// while Rusty and Iron add 0. A Rare-chest Epic duplicate therefore pays 5400 to 7198. The sum
	/// goes to goldAmountLabel and plays ChestUnlockOwned rather than ChestUnlock.
	/// </summary>
	void ItemAlreadyKnown(ArmoryDbWeapon item, ChestType type)
	{
		//get more gold for it etc.
		var gold = 0;

		switch (type)
		{						
			case ChestType.Normal:
			gold = UnityEngine.Random.Range(100,230);
			break;
			
			case ChestType.Rare:
			gold = UnityEngine.Random.Range(3000,3600);
			break;
		}
		
		itemNameLabel.text = item.name;
		if (item.type == ArmoryDbWeapon.ArmoryWeaponType.Common)
		{
			itemNameLabel.color = commonColor;
			itemRarityLabel.text = "~";
		}
		else if (item.type == ArmoryDbWeapon.ArmoryWeaponType.Rare)
		{
			itemNameLabel.color = rareColor;
			itemRarityLabel.text = "~~";
		}
		else
		{
			itemNameLabel.color = epicColor;
			itemRarityLabel.text = "~~~";
		}
		itemPortrait.atlas = atlas;
		itemPortrait.spriteName = item.spriteName;
		switch (item.type)
		{					
			case ArmoryDbWeapon.ArmoryWeaponType.Common:
			gold = UnityEngine.Random.Range(450,550)+gold;
			break;
			
			case ArmoryDbWeapon.ArmoryWeaponType.Rare:
			gold = UnityEngine.Random.Range(1050, 1560)+gold;
			break;
			
			case ArmoryDbWeapon.ArmoryWeaponType.Epic:
			gold = UnityEngine.Random.Range(2400, 3600)+gold;
			break;
		}
		
		StorePrefs.AddCoins(gold);
		goldAmountLabel.text = gold+" gold";
		
		ActiveAnimation.Play(chestUnlocked.animation, "ChestUnlockOwned", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
	}
	/// <summary>
	/// Matches the weapon version except that a Normal chest adds 1500–2299 instead of 100–229.
	/// </summary>
	void ItemAlreadyKnown(ArmoryDbArmor item, ChestType type)
	{
		//get more gold for it etc.
		var gold = 0;

		switch (type)
		{						
			case ChestType.Normal:
			gold = UnityEngine.Random.Range(1500,2300);
			break;
			
			case ChestType.Rare:
			gold = UnityEngine.Random.Range(3000,3600);
			break;
		}
		
		itemNameLabel.text = item.name;
		if (item.type == ArmoryDbArmor.ArmoryArmorType.Common)
		{
			itemNameLabel.color = commonColor;
			itemRarityLabel.text = "~";
		}
		else if (item.type == ArmoryDbArmor.ArmoryArmorType.Rare)
		{
			itemNameLabel.color = rareColor;
			itemRarityLabel.text = "~~";
		}
		else
		{
			itemNameLabel.color = epicColor;
			itemRarityLabel.text = "~~~";
		}
		itemPortrait.atlas = atlas;
		itemPortrait.spriteName = item.spriteName;
		switch (item.type)
		{					
			case ArmoryDbArmor.ArmoryArmorType.Common:
			gold = UnityEngine.Random.Range(450,550)+gold;
			break;
			
			case ArmoryDbArmor.ArmoryArmorType.Rare:
			gold = UnityEngine.Random.Range(1050, 1560)+gold;
			break;
			
			case ArmoryDbArmor.ArmoryArmorType.Epic:
			gold = UnityEngine.Random.Range(2400, 3600)+gold;
			break;
		}
		
		StorePrefs.AddCoins(gold);
		goldAmountLabel.text = gold+" gold";

		ActiveAnimation.Play(chestUnlocked.animation, "ChestUnlockOwned", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
	}
	
	
	/// <summary>
	/// Overwrites unlockInfo and chestType, which is why OpenChest sets both again on every call.
	/// </summary>
	public void boughtFromStore(string name, string spriteName)
    {
		itemNameLabel.color = CoinColor;
		unlockInfo.alpha = 1;
		itemRarityLabel.text = string.Empty;
		itemNameLabel.text = name;
		itemPortrait.spriteName = spriteName;
		unlockInfo.text = "Item bought";
		chestType.text = "Store";
		
		ActiveAnimation.Play(chestUnlocked.animation,"ChestUnlock", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
    }
}
