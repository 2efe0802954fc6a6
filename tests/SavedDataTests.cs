/*
 * Checks that saved player data (coins, stats, weapon level, player guid) reads back only while
 * its stored checksum matches, and falls back to defaults otherwise. It also checks that the
 * wallet takes only positive amounts. Each test works on the prefs of a TestGame, which is
 * disposed when the test ends.
 */
using System;
using UnityEngine;
using Xunit;

public class SavedDataTests {
	/// <summary>
	/// Stats is the prefix for stat keys, and each stat keeps its checksum under the same key with
	/// "-Checksum" appended. GuidKey is the raw key that holds the player guid.
	/// </summary>
	const string Stats = "HammerQuest-Stats-", GuidKey = "HammerQuest-Game-PlayerGuid";

	[Fact]
	public void ValuesKeptWithChecksum_TamperedReadsDefault() {
		using (var game = new TestGame()) {
			game.Register("Keeper");
			Assert.True(GamePrefs.HasPlayer);
			Assert.Equal("Keeper", GamePrefs.PlayerName);
			Assert.NotEqual(Guid.Empty, GamePrefs.PlayerGuid);
			var hammer = ArmoryPrefs.Instance.GetCurrentHammer();
			StorePrefs.AddCoins(250);
			StatsPrefs.Highscore = 1234;
			StatsPrefs.TotalDistance = 77;
			Assert.Equal(250, StorePrefs.GetCoins());
			Assert.Equal(1, ArmoryPrefs.Instance.GetWeaponLevel(hammer));

			// These writes change raw values without updating their checksums, so every tampered
			// read below must return its default: 0 coins, 0 highscore, weapon level 0 and
			// Guid.Empty.
			PlayerPrefs.SetString("HammerQuest-Store-Coins", "999999");
			PlayerPrefs.SetString(Stats + "Highscore", "999999");
			PlayerPrefs.SetString("HammerQuest-Armory-" + hammer.name, "5");
			PlayerPrefs.SetString(GuidKey, Guid.NewGuid().ToString());
			Assert.Equal(0, StorePrefs.GetCoins());
			Assert.Equal(0, StatsPrefs.Highscore);
			Assert.Equal(0, ArmoryPrefs.Instance.GetWeaponLevel(hammer));
			Assert.Equal(Guid.Empty, GamePrefs.PlayerGuid);
			// TotalDistance was not touched, so it keeps 77: only the keys whose checksum no
			// longer matches fall back.
			Assert.Equal(77, StatsPrefs.TotalDistance);

			GamePrefs.ResetPlayer();
			Assert.False(GamePrefs.HasPlayer);
		}
	}

	// the checksum binds the value to its key and to the secure key; a missing or non-number value reads as the default
	[Fact]
	public void ChecksumBoundToKeyAndSecureKey() {
		using (var game = new TestGame(server: false)) {
			StatsPrefs.Highscore = 500;
			PlayerPrefs.SetString(Stats + "TotalDistance", "500");
			// The value "500" and its checksum both come from Highscore, yet TotalDistance still
			// reads 0, so the checksum depends on the key name as well as the value.
			PlayerPrefs.SetString(Stats + "TotalDistance-Checksum", PlayerPrefs.GetString(Stats + "Highscore-Checksum"));
			Assert.Equal(0, StatsPrefs.TotalDistance);
			// Removing only the checksum is enough to make a valid value read as the default.
			PlayerPrefs.DeleteKey(Stats + "Highscore-Checksum");
			Assert.Equal(0, StatsPrefs.Highscore);
			// TotalChests reads this key, and "many" is not a number, so TotalChests gives 0 and
			// GetInt returns the supplied default 3.
			PlayerPrefsWithChecksum.SetString(Stats + "ChestAmount", "many");
			Assert.Equal(0, StatsPrefs.TotalChests);
			Assert.Equal(3, PlayerPrefsWithChecksum.GetInt(Stats + "ChestAmount", 3));

			StatsPrefs.TotalChests = 4;
			// Checksums written under the old secure key fail under the new one, so the 4 just
			// stored reads as 0.
			SecurityManager.Instance.PlayerPrefsSecureKey = "another device";
			Assert.Equal(0, StatsPrefs.TotalChests);
		}
	}

	// the wallet takes only positive amounts
	[Fact]
	public void WalletIgnoresNonPositiveAmounts() {
		using (var game = new TestGame(server: false)) {
			StorePrefs.AddCoins(100);
			// The amounts -50, 0 and -30 are all ignored, so the balance stays at 100.
			StorePrefs.AddCoins(-50);
			StorePrefs.RemoveCoins(0);
			StorePrefs.RemoveCoins(-30);
			Assert.Equal(100, StorePrefs.GetCoins());
			// A positive removal does apply: 100 - 40 = 60.
			StorePrefs.RemoveCoins(40);
			Assert.Equal(60, StorePrefs.GetCoins());
			StorePrefs.ResetCoins();
			Assert.Equal(0, StorePrefs.GetCoins());
		}
	}
}
