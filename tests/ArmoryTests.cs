/*
 * Drives the armory window through a TestGame that registers a player and grants coins and chests,
 * then taps, drags and waits by scripted commands. The tests check the prefs store, the coin label
 * and the list rows against each other. ArmoryPrefs is read through its singleton and the open
 * window through a fresh scene search, so both reflect whatever the last Run left. The price
 * theory checks the store's pricing alone, without opening a window.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ArmoryTests {
	static ArmoryPrefs Prefs { get { return Singleton<ArmoryPrefs>.Instance; } }
	/// <summary>
	/// Looked up anew on each use, after the window has been opened by "tap StartMenu/Armory".
	/// </summary>
	static MAWindowArmory Armory { get { return Object.FindObjectOfType<MAWindowArmory>(); } }

	// a registered player with these coins and chests opens the armory from the start menu
	static TestGame Open(int coins, int chests = 0) {
		var game = new TestGame();
		game.Register("Smith");
		StorePrefs.AddCoins(coins);
		// Chests are added only when asked for, all as Rusty ones; the game is returned
		// undisposed, and each test wraps it in using.
		if (chests > 0) ArmoryPrefs.AddChest(ChestType.Rusty, chests);
		return game;
	}

	[Fact]
	public void HammerTab_ListsBestFirst_UseEquips_UpgradeCostsCoins() {
		using (var game = Open(1500)) {
			// Wooden Mallet is owned from the start, so it ends the list without being added.
			Prefs.AddWeapon(Prefs.GetHammer("Iron Hammer"));
			Prefs.AddWeapon(Prefs.GetHammer("Stone Crusher"));
			game.Run("tap StartMenu/Armory", "wait 0.5");
			var items = Armory.hammerTab.scrollList.items.Select(i => i.GetComponent<UIWeapon>()).ToList();
			Assert.Equal(new[] { "Stone Crusher", "Iron Hammer", "Wooden Mallet" }, items.Select(i => i.title.text));
			Assert.False(Armory.notification.gameObject.activeSelf);

			// Row 0 is Stone Crusher, so Use equips it, puts one clone of it in the player's hand,
			// plays the item sound and highlights only that row.
			game.Run("tap HammerTab/0-ListItem/Use");
			Assert.Equal("Stone Crusher", Prefs.GetCurrentHammer().name);
			Assert.Equal(new[] { "Stone Crusher(Clone)" }, Player.Instance.playerHand.Cast<Transform>().Select(c => c.name));
			Assert.True(SoundManager.Instance.itemSource.isPlaying);
			Assert.True(items[0].bg.gameObject.activeSelf);
			Assert.False(items[2].bg.gameObject.activeSelf);

			// Stone Crusher costs 1000 at level 1 (500 doubled for one rarity step), so 1500 coins
			// drop to 500, and level 2 then costs 2000.
			game.Run("tap HammerTab/0-ListItem/Upgrade");
			Assert.Equal(2, Prefs.GetWeaponLevel(Prefs.GetHammer("Stone Crusher")));
			Assert.Equal("500*", Armory.coinLabel.text);
			Assert.Equal("Upgrade for 2000 *", items[0].upgradeButtonLabel.text);

			game.Run("tap HammerTab/0-ListItem/Upgrade"); // 500 < 2000: nothing happens
			Assert.Equal(2, Prefs.GetWeaponLevel(Prefs.GetHammer("Stone Crusher")));
			Assert.Equal(500, StorePrefs.GetCoins());
		}
	}

	[Fact]
	public void ArmourTab_UseSetsSkin_UpgradeRaisesBars() {
		using (var game = Open(2000)) {
			Prefs.AddArmor(Prefs.GetArmor("Dragon Scale"));
			game.Run("tap StartMenu/Armory", "wait 0.5", "tap Armours", "wait 0.2");
			var item = Armory.armorTab.scrollList.items[0].GetComponent<UIArmor>();
			Assert.Equal("Dragon Scale", item.title.text);
			Assert.Equal("Upgrade for 2000 *", item.upgradeButtonLabel.text);

			// Dragon Scale costs 2000 at level 1, exactly the coins granted, so the upgrade leaves
			// 0; Use hands the player's skin the armor's very material, which Assert.Same checks
			// by reference.
			game.Run("tap ArmorTab/0-ListItem/Use", "tap ArmorTab/0-ListItem/Upgrade");
			Assert.Same(Prefs.GetArmor("Dragon Scale").material, Player.Instance.skin.material);
			Assert.True(item.bg.gameObject.activeSelf);
			Assert.Equal(2, Prefs.GetArmorLevel(Prefs.GetArmor("Dragon Scale")));
			Assert.Equal(0, StorePrefs.GetCoins());
			Assert.Equal(0.45f, item.healthBar.currentValue.fillAmount, 3);
			Assert.Equal(0.40f, item.jumpBar.upgradeValue.fillAmount, 3);
		}
	}

	[Fact]
	public void SpecialTab_BuyAtSixTimes_ThenUpgradeAndUse() {
		// 12000 coins cover buying Healing Potion (9000, six times its base 1500) and one upgrade
		// (1500 doubled at level 1, 3000), ending at 0.
		using (var game = Open(9000 + 3000)) {
			game.Run("tap StartMenu/Armory", "wait 0.5", "tap Specials", "wait 0.2");
			var items = Armory.attackTab.scrollList.items.Select(i => i.GetComponent<UISpecialAttack>()).ToList();
			Assert.Equal(new[] { "Shield Wall", "Healing Potion", "Focus" }, items.Select(i => i.title.text));
			var potion = items[1];
			Assert.Equal("Buy for 9000 *", potion.upgradeButtonLabel.text);
			Assert.False(potion.buttonCollider.enabled);
			Assert.Equal(0.25f, potion.energyBar.fillAmount, 3);

			// Buying is the Upgrade button at level 0: it sets the level to 1, after which the
			// label switches from Buy to Upgrade.
			game.Run("tap SpecialTab/1-ListItem/Upgrade");
			Assert.Equal(1, Prefs.GetAttackLevel(Prefs.GetAttack("Healing Potion")));
			Assert.Equal("Upgrade for 3000 *", potion.upgradeButtonLabel.text);
			Assert.Equal(0.225f, potion.energyBar.fillAmount, 3);

			// Use selects the potion and clears the highlight on Shield Wall's row.
			game.Run("tap SpecialTab/1-ListItem/Use", "tap SpecialTab/1-ListItem/Upgrade");
			Assert.Equal("Healing Potion", Prefs.GetCurrentAttack().name);
			Assert.True(potion.bg.gameObject.activeSelf);
			Assert.False(items[0].bg.gameObject.activeSelf);
			Assert.Equal(2, Prefs.GetAttackLevel(Prefs.GetAttack("Healing Potion")));
			Assert.Equal("0*", Armory.coinLabel.text);
		}
	}

	[Fact]
	public void TabsSwitchOneAtATime_CoinsAndChestBadgeFollow() {
		// 99 Rusty chests give the badge text 99+; unlocking one by a drag drops it to 98.
		using (var game = Open(100, 99)) {
			// a tab asked for before the tab manager's Start ran (no current tab yet) is shown
			var armory = WindowManager.Instance.transform.parent.GetComponentsInChildren<MAWindowArmory>(true).First();
			armory.armorTab.transform.parent.GetComponent<UITabManager>().ShowTab(armory.armorTab);
			Assert.True(armory.armorTab.gameObject.activeSelf);

			game.Run("tap StartMenu/Armory", "wait 0.5");
			var a = Armory;
			Assert.Equal("99+", a.notification.value.text);
			Assert.Equal("100*", a.coinLabel.text);

			game.Run("tap Armours");
			var tabs = new[] { a.hammerTab, a.armorTab, a.attackTab, a.chestTab };
			Assert.Equal(new[] { false, true, false, false }, tabs.Select(t => t.gameObject.activeSelf));
			Assert.Equal(new[] { false, true, false, false }, tabs.Select(t => t.tabButtonHighlight.activeSelf));

			game.Run("tap Chests", "wait 0.2", "drag ChestTab/0-ListItem/Unlock", "wait 1.5");
			Assert.Equal(new[] { false, false, false, true }, tabs.Select(t => t.gameObject.activeSelf));
			Assert.Equal("98", a.notification.value.text);
			// Compared to the stored coins with thousands separators rather than to a fixed sum.
			Assert.Equal(StorePrefs.GetCoins().ToString("#,##0") + "*", a.coinLabel.text);
		}
	}

	// price: 500, doubled per level above 1 and per rarity step; an attack from its base price (500 when none), x6 to buy, doubled per level
	[Theory]
	[InlineData("hammer", "Wooden Mallet", 1, 500)]
	[InlineData("hammer", "Wooden Mallet", 3, 2000)]
	[InlineData("hammer", "Stone Crusher", 1, 1000)]
	[InlineData("hammer", "Thunder Maul", 4, 16000)]
	[InlineData("armor", "Chainmail", 2, 1000)]
	[InlineData("armor", "Dragon Scale", 1, 2000)]
	[InlineData("attack", "Focus", 0, 12000)]
	[InlineData("attack", "Focus", 1, 4000)]
	[InlineData("attack", "Shield Wall", 4, 16000)]
	[InlineData("attack", "", 0, 3000)]
	public void UpgradePrice_ByLevelAndRarity(string kind, string name, int level, int price) {
		using (new TestGame(server: false)) {
			if (kind == "hammer") {
				var h = Prefs.GetHammer(name);
				// Wooden Mallet is owned at level 1 already, so the add is skipped for it; other
				// hammers are added at level 1 and then upgraded to the level wanted.
				if (level > 0 && Prefs.GetWeaponLevel(h) == 0) Prefs.AddWeapon(h);
				while (Prefs.GetWeaponLevel(h) < level) Prefs.UpgradeWeapon(h);
				// Worked: Thunder Maul at level 4 is 500 x 2^3 for the levels x 4 for two rarity
				// steps = 16000.
				Assert.Equal(price, Prefs.GetUpgradePrice(Prefs.GetHammer(name)));
			} else if (kind == "armor") {
				var r = Prefs.GetArmor(name);
				if (Prefs.GetArmorLevel(r) == 0) Prefs.AddArmor(r);
				while (Prefs.GetArmorLevel(r) < level) Prefs.UpgradeArmor(r);
				Assert.Equal(price, Prefs.GetUpgradePrice(Prefs.GetArmor(name)));
			} else {
				// An empty name reuses Focus with its base price set to 0, to check the 500
				// fallback: 500 x 6 = 3000 to buy.
				var s = name == "" ? Prefs.GetAttack("Focus") : Prefs.GetAttack(name);
				if (name == "") s.basePrice = 0;
				// Attack levels start from 0 here, whatever earlier play left.
				Prefs.ResetAttackLevel(s);
				while (Prefs.GetAttackLevel(s) < level) Prefs.UpgradeAttack(s);
				Assert.Equal(price, Prefs.GetUpgradePrice(Prefs.GetAttack(s.name)));
			}
		}
	}

	[Fact]
	public void Upgrade_StopsAtLevelFive_OnlyOwnedItems_AttacksFromZero() {
		using (var game = Open(4000)) {
			var mallet = Prefs.GetHammer("Wooden Mallet");
			// Three upgrades take the owned mallet from 1 to 4 without spending coins; the tapped
			// one costs 500 x 2^3 = 4000, all the coins granted.
			for (int i = 1; i < 4; i++) Prefs.UpgradeWeapon(mallet);
			game.Run("tap StartMenu/Armory", "wait 0.5", "tap HammerTab/0-ListItem/Upgrade");
			var item = Armory.hammerTab.scrollList.items[0].GetComponent<UIWeapon>();
			Assert.Equal(5, Prefs.GetWeaponLevel(mallet));
			Assert.Equal(0, StorePrefs.GetCoins());
			Assert.False(item.upgrade.gameObject.activeSelf);
			Assert.False(item.rangeBar.upgradeValue.gameObject.activeSelf);
			Assert.False(item.luckBar.upgradeValue.gameObject.activeSelf);
			Assert.Equal("Armory-ItemFrameGold", item.portraitBorder.spriteName);
			Assert.True(item.levels.All(l => l.spriteName == "Armory-UpgradeBarFull"));

			// Past level 5, on an unowned hammer or armor, and when adding Leather Tunic, the
			// prefs throw UnityException.
			Assert.Throws<UnityException>(() => Prefs.UpgradeWeapon(mallet));
			Assert.Throws<UnityException>(() => Prefs.UpgradeWeapon(Prefs.GetHammer("Iron Hammer")));
			Assert.Throws<UnityException>(() => Prefs.UpgradeArmor(Prefs.GetArmor("Chainmail")));
			Assert.Throws<UnityException>(() => Prefs.AddArmor(Prefs.GetArmor("Leather Tunic")));

			var focus = Prefs.GetAttack("Focus");
			// An attack upgrades from level 0 without being added first, unlike a hammer or armor;
			// five upgrades reach 5 and a sixth throws.
			Prefs.UpgradeAttack(focus);
			Assert.Equal(1, Prefs.GetAttackLevel(focus));
			for (int i = 1; i < 5; i++) Prefs.UpgradeAttack(focus);
			Assert.Throws<UnityException>(() => Prefs.UpgradeAttack(focus));
		}
	}
}
