/*
 * Drives the game through the TestGame harness with scripted commands ("tap", "wait", "drag",
 * "pause", "resume") and checks menu flow. The tests cover pausing, the real-time resume
 * count-down, opening chests with their odds, and window and popup changes behind the blocker.
 * Each test owns a TestGame in a using block, so disposing it ends that game before the next test
 * starts. On and Text look objects up by scene path. Text needs the object to exist and to carry a
 * UILabel, or it throws. Unlocker searches the scene on every read, so it returns whatever
 * ChestUnlocker is present at that moment.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuFlowTests {
	static bool On(string path) { return TestGame.Find(path) != null; }
	static string Text(string path) { return TestGame.Find(path).GetComponent<UILabel>().text; }
	static ChestUnlocker Unlocker { get { return Object.FindObjectOfType<ChestUnlocker>(); } }

	[Fact]
	public void PauseStopsTime_ResumeCountsDownOnRealTime() {
		using (var game = new TestGame()) {
			game.Register();
			game.Run("tap StartMenu/Play", "wait 1", "tap HUD/Pause");
			var gm = GameplayManager.Instance;
			// Time.time is read while paused: with timeScale 0 it must stay at t through the
			// count-down, as checked below after one more second.
			float t = Time.time;
			Assert.Equal(0f, Time.timeScale);
			// "#,##0" groups thousands, so the pause window must show the same grouped score as
			// the run.
			Assert.Equal(gm.PlayerScore.ToString("#,##0"), Text("Pause/Score"));
			Assert.Equal(gm.Coins + "*", Text("Pause/Coins"));
			game.Run("wait 1", "tap Pause/Resume");
			// Just after Resume, the pause button and the first count-down image stay up, and the
			// second image is not shown yet.
			Assert.True(On("HUD/Pause") && On("HUD/Count3") && !On("HUD/Count2"));
			Assert.Equal("3", Text("UI Root/CountDown"));
			game.Run("wait 1");
			Assert.Equal("2", Text("UI Root/CountDown"));
			Assert.Equal(t, Time.time);
			// 2.1 s covers the last two count-down seconds with slack, so by then the label is
			// gone and normal time is back.
			game.Run("wait 2.1");
			Assert.False(On("UI Root/CountDown"));
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Time.time > t);
			// Leaving and returning to the app after play has resumed stops time again and brings
			// the pause window back.
			game.Run("pause", "resume");
			Assert.Equal(0f, Time.timeScale);
			Assert.True(On("Pause/Resume"));
		}
	}

	// 3-2-1, a real second each while time stands, then the call once; cancelled (the app left), the call never comes
	[Fact]
	public void CountDown_InOrderOnRealTime_CancelDropsTheCall() {
		using (var game = new TestGame(server: false)) {
			var pm = PopupManager.Instance;
			// Time is stopped first, so the count-down can only advance on real time.
			MainManager.Instance.SetTimeScale(0f);
			int calls = 0;
			string seen = "";
			pm.CountDown(() => calls++, 3);
			// Samples fall at 0.5, 1.5, 2.5 and 3.5 s, giving "3", "2", "1" and then "-" once the
			// label hides. At 2.5 s the call has not come yet.
			game.Run("wait 0.5");
			for (int i = 0; i < 4; i++) {
				seen += pm.countDownLabel.gameObject.activeSelf ? pm.countDownLabel.text : "-";
				if (i == 2) Assert.Equal(0, calls);
				game.Run("wait 1");
			}
			Assert.Equal("321-", seen);
			Assert.Equal(1, calls);
			pm.CountDown(() => calls++, 3);
			// The cancel lands mid-count, and the 3 s wait after it passes where the end would
			// have been, yet calls stays at 1.
			game.Run("wait 1.5");
			pm.CancelCountDown();
			game.Run("wait 3");
			Assert.Equal(1, calls);
			Assert.False(pm.countDownLabel.gameObject.activeSelf);
		}
	}

	// the app leaving during the count-down keeps time stopped; coming back while paused keeps the scale to restore
	[Fact]
	public void AppLeavingWhilePaused_KeepsTimeStoppedAndTheScaleToRestore() {
		using (var game = new TestGame()) {
			game.Register();
			game.Run("tap StartMenu/Play", "wait 1");
			MainManager.Instance.SetTimeScale(0.7f); // as Focus slows time
			// The app leaves 1.5 s into the resume count-down, which drops that count-down, so the
			// pause window returns.
			game.Run("tap HUD/Pause", "pause", "resume", "tap Pause/Resume", "wait 1.5", "pause", "resume");
			Assert.True(On("Pause/Resume"));
			game.Run("wait 3");
			Assert.Equal(0f, Time.timeScale);
			// A second, completed count-down restores the 0.7 scale that was in force before the
			// pause, not 1.
			game.Run("tap Pause/Resume", "wait 3.1");
			Assert.Equal(0.7f, Time.timeScale);
		}
	}

	[Fact]
	public void SwipeOpensRunChest_GoldIntoWallet_ChestRemoved() {
		using (var game = new TestGame()) {
			game.Register();
			game.Run("tap StartMenu/Play", "wait 1");
			GameplayManager.Instance.AddChest(ChestType.Iron); // as the player's chest trigger does
			// Polls up to 30 half-second waits (15 s) for the game-over list to offer the chest's
			// unlock.
			for (int i = 0; i < 30 && !On("GameOver/0-ListItem/Unlock"); i++) game.Run("wait 0.5"); // the tutorial's water ends the run
			Assert.Equal(1, ArmoryPrefs.GetNumberOfChestsOfType(ChestType.Iron));
			int coins = StorePrefs.GetCoins();
			// Seeding Unity's random makes the chest roll repeatable; the gold must fall in the
			// Iron range used by the odds test.
			Random.InitState(2);
			game.Run("drag GameOver/0-ListItem/Unlock");
			var u = Unlocker;
			int got = StorePrefs.GetCoins() - coins;
			Assert.InRange(got, 160, 249);
			Assert.Equal(got + " gold", u.itemNameLabel.text);
			Assert.Equal("Iron Chest", u.chestType.text);
			Assert.Equal("ItemPortrait_Gold1", u.itemPortrait.spriteName);
			Assert.True(u.chestUnlocked.gameObject.activeSelf);
			Assert.Empty(ArmoryPrefs.GetChests());
			Assert.False(On("GameOver/0-ListItem"));
		}
	}

	// gold by chest type in its range; the share of items by chest type; the rarity a chest never gives
	[Theory]
	[InlineData(ChestType.Rusty, 50, 129, 0.05, 0.15, "~~~")]
	[InlineData(ChestType.Iron, 160, 249, 0.24, 0.36, null)]
	[InlineData(ChestType.Normal, 600, 999, 0.43, 0.57, null)]
	[InlineData(ChestType.Rare, 0, 0, 1.0, 1.0, "~")]
	public void ChestOdds_GoldRangeItemShareRarityByType(ChestType type, int min, int max, double lo, double hi, string never) {
		// A fixed seed makes the 300 draws repeatable, so the share bounds hold each run.
		using (var game = new TestGame(server: false, seed: 7)) {
			const int n = 300;
			var u = Unlocker;
			var chest = GameplayManager.Instance.gameOver.chestPrefab;
			chest.type = type;
			// One chest per opening is stored, so the empty list at the end shows each opening
			// consumed exactly one.
			ArmoryPrefs.AddChest(type, n);
			int items = 0;
			for (int i = 0; i < n; i++) {
				int before = StorePrefs.GetCoins();
				u.OpenChest(chest);
				int got = StorePrefs.GetCoins() - before;
				// An empty rarity label marks a gold-only result. For Rare, lo and hi are 1.0, so
				// every opening must give an item and the 0..0 gold range is never checked.
				if (u.itemRarityLabel.text == "") {
					Assert.InRange(got, min, max);
					Assert.Equal(got + " gold", u.itemNameLabel.text);
				} else {
					items++;
					// With never null, nothing is excluded. "~~~" bars Rusty from the top rarity,
					// and "~" bars Rare from the lowest.
					Assert.NotEqual(never, u.itemRarityLabel.text);
					// An item draw may also pay gold, which then shows in the separate gold amount
					// label.
					if (got > 0) Assert.Equal(got + " gold", u.goldAmountLabel.text);
				}
			}
			Assert.InRange(items / (double)n, lo, hi);
			Assert.Empty(ArmoryPrefs.GetChests());
		}
	}

	// a Rare chest re-rolls an owned draw while a rare or epic item is missing; once all are owned, the owned one turns to gold
	[Fact]
	public void RareChestRerollsOwned_ThenOwnedTurnsToGold() {
		using (var game = new TestGame(server: false, seed: 3)) {
			var ap = ArmoryPrefs.Instance;
			var u = Unlocker;
			var chest = GameplayManager.Instance.gameOver.chestPrefab;
			chest.type = ChestType.Rare;
			// Every hammer except Thunder Maul and every armour except Dragon Scale is granted, so
			// exactly two items remain unowned.
			ap.GetAllHammers().Where(h => !ap.HasHammer(h) && h.name != "Thunder Maul").ToList().ForEach(ap.AddWeapon);
			ap.GetAllArmors().Where(a => !ap.HasArmor(a) && a.name != "Dragon Scale").ToList().ForEach(ap.AddArmor);
			ArmoryPrefs.AddChest(ChestType.Rare, 12);
			for (int i = 0; i < 2; i++) {
				u.OpenChest(chest);
				Assert.Equal("~~~", u.itemRarityLabel.text);
				Assert.Equal(u.epicColor, u.itemNameLabel.color);
				Assert.Contains(u.itemPortrait.spriteName, new[] { "Hammer-ThunderMaul", "Armor-DragonScale" });
			}
			// Both openings gave the two missing epic items and paid no gold.
			Assert.Equal(0, StorePrefs.GetCoins());
			Assert.True(ap.HasHammer(ap.GetHammer("Thunder Maul")) && ap.HasArmor(ap.GetArmor("Dragon Scale")));
			// With both owned, each of the ten openings pays gold inside the bounds and plays the
			// owned animation.
			for (int i = 0; i < 10; i++) {
				int before = StorePrefs.GetCoins();
				u.OpenChest(chest);
				int got = StorePrefs.GetCoins() - before;
				Assert.InRange(got, 3000 + 1050, 3599 + 3599);
				Assert.Equal(got + " gold", u.goldAmountLabel.text);
				Assert.True(u.chestUnlocked.animation.IsPlaying("ChestUnlockOwned"));
			}
			Assert.Empty(ArmoryPrefs.GetChests());
		}
	}

	[Fact]
	public void WindowsChangeBehindBlocker_PopupsAnswer() {
		using (var game = new TestGame()) {
			game.Register();
			game.Run("tap StartMenu/Armory");
			Assert.True(On("UI Root/Blocker") && On("StartMenu/Play") && !On("Armory/Back"));
			// The tap is sent through Host.Run to read its reply while the blocker is up during
			// the window change.
			Assert.StartsWith("error: blocked", game.Host.Run("tap StartMenu/Store"));
			// After 0.3 s the change is done: the blocker is down and the armory has replaced the
			// start menu.
			game.Run("wait 0.3");
			Assert.True(!On("UI Root/Blocker") && !On("StartMenu/Play") && On("Armory/Back"));
			game.Run("tap Armory/Back", "wait 0.3", "tap StartMenu/Play", "wait 1", "tap HUD/Pause", "tap Pause/Quit");
			Assert.Equal("Do you want to end this run?", Text("Popup/Body"));
			game.Run("tap Popup/No");
			// No closes the quit popup and leaves the run going, with the pause window still up.
			Assert.True(!On("UI Root/Popup") && On("Pause/Quit") && GameplayManager.Instance.IsRunning);
			game.Run("tap Pause/Quit", "tap Popup/Yes", "wait 0.3");
			Assert.True(!GameplayManager.Instance.IsRunning && On("StartMenu/Play"));
			game.Run("tap StartMenu/Store", "wait 0.3", "tap Gold5000/Buy", "tap Popup/No", "wait 0.2");
			Assert.False(On("UI Root/Popup"));
			// Yes on the purchase popup leads to a failure popup that offers only Ok.
			game.Run("tap Gold5000/Buy", "tap Popup/Yes", "wait 0.2");
			Assert.Equal("Purchase failed", Text("Popup/Body"));
			Assert.True(On("Popup/Ok") && !On("Popup/Yes"));
			game.Run("tap Popup/Ok");
			Assert.False(On("UI Root/Popup"));
		}
	}
}
