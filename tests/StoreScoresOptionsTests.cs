/*
 * Exercises the store, highscores and options windows for a player registered as "Tester". Started
 * builds a TestGame and registers that player, and Text reads the UILabel at a path, giving null
 * when Find returns nothing. Store purchases fail unless Unibiller.completeNextPurchase is set for
 * the next one. Other seeds rival players through WebManager requests, and OpenHighscores steps
 * the engine until the window's message label can be found.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

public class StoreScoresOptionsTests {
	static string Text(string path) {
		var go = TestGame.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	static TestGame Started(bool server = true) {
		// The bool is passed positionally as TestGame's first parameter, server.
		var game = new TestGame(server);
		game.Register("Tester");
		return game;
	}

	[Fact]
	public void StoreListsItems_BuyAnswersPurchaseFailed_NothingAdded() {
		using (var game = Started()) {
			game.Run("tap StartMenu/Store", "wait 0.5");
			// In this setup the billing service gives no prices, so both price labels read
			// "error".
			Assert.Equal("error", Text("Treasure/Price"));
			Assert.Equal("error", Text("Gold5000/Price"));

			game.Run("tap Treasure/Buy", "wait 0.1");
			Assert.Equal("Purchase failed", Text("Popup/Body"));
			game.Run("tap Popup/Ok", "tap Gold5000/Buy");
			// Gold5000 asks for confirmation before buying, while Treasure goes straight to the
			// purchase.
			Assert.Equal("Buy 5 000 gold?", Text("Popup/Body"));
			game.Run("tap Popup/Yes", "wait 0.1");
			Assert.Equal("Purchase failed", Text("Popup/Body"));
			game.Run("tap Popup/Ok", "wait 0.5");

			// Neither failed purchase grants anything: 0 coins, 0 rare chests, and a "0*" coin
			// label.
			Assert.Equal(0, StorePrefs.GetCoins());
			Assert.Equal(0, ArmoryPrefs.GetNumberOfChestsOfType(ChestType.Rare));
			Assert.Equal("0*", Text("Store/Coins"));
		}
	}

	// only a test completes a purchase: the item's action runs after OK, shows in the chest unlocker, and the next buy fails again
	[Theory]
	[InlineData("Gold5000", true, 5000, 0, "5000 gold", "5,000*")]
	[InlineData("Treasure5", false, 0, 5, "5x Treasure Chest", "0*")]
	public void CompletedPurchaseRunsItsActionAfterOk(string item, bool confirm, int coins, int chests, string shown, string coinLabel) {
		using (var game = Started()) {
			game.Run("tap StartMenu/Store", "wait 0.5");
			// The flag completes only the next purchase, so the second buy at the end of the test
			// fails again.
			Unibiller.completeNextPurchase = true;
			game.Run("tap " + item + "/Buy");
			if (confirm) game.Run("tap Popup/Yes");
			game.Run("wait 0.1");
			Assert.Equal("Purchase succeeded", Text("Popup/Body"));
			// Nothing is granted when the success popup shows; the item's action runs only once OK
			// is tapped.
			Assert.Equal(0, StorePrefs.GetCoins() + ArmoryPrefs.GetNumberOfChestsOfType(ChestType.Rare));

			game.Run("tap Popup/Ok");
			Assert.Equal(coins, StorePrefs.GetCoins());
			Assert.Equal(chests, ArmoryPrefs.GetNumberOfChestsOfType(ChestType.Rare));
			// The coin label groups thousands and appends "*", so 5000 coins show as "5,000*".
			Assert.Equal(coinLabel, Text("Store/Coins"));
			Assert.Equal(shown, Text("UnlockPanel/ItemName"));
			Assert.Equal("Store", Text("UnlockPanel/ChestType"));
			Assert.Equal("Item bought", Text("UnlockPanel/UnlockInfo"));

			game.Run("wait 3", "tap " + item + "/Buy");
			if (confirm) game.Run("tap Popup/Yes");
			game.Run("wait 0.1");
			Assert.Equal("Purchase failed", Text("Popup/Body"));
		}
	}

	[Fact]
	public void StoreNotReady_SaysCouldNotInitialize_HidesList() {
		// UnibillIsReady is a static property reached by reflection, so SetValue takes null as its
		// target.
		var ready = typeof(StoreManager).GetProperty("UnibillIsReady");
		using (var game = Started()) {
			ready.SetValue(null, false); // the billing service never answered SUCCESS
			try {
				game.Run("tap StartMenu/Store", "wait 0.5");
				Assert.Equal("Could not initialize the store", Text("Store/Error"));
				Assert.Null(TestGame.Find("Treasure/Buy"));
			} finally {
				// Ready is restored in finally so that later tests open a working store.
				ready.SetValue(null, true);
			}
		}
	}

	// another player, registered and scored through the game's own web calls
	static void Other(string name, int score) {
		// id stays null until the Register callback parses "Content" from the reply. Each
		// Engine.Step lets the pending request finish, so the SetStats call can build a Guid from
		// that id.
		string id = null;
		var reg = new JSONObject();
		reg.Add("Name", name);
		// A separate device id per name makes each call register a new player.
		reg.Add("DeviceId", "device-" + name);
		WebManager.Instance.WWWRequest("Register", (s, c) => id = JSONObject.Parse(c).GetString("Content"), Guid.Empty, reg, true);
		Engine.Step();
		var stats = new JSONObject();
		// The numbers are added as doubles, with chests and distance fixed at 0.
		stats.Add("Score", (double)score);
		stats.Add("TotalChests", 0.0);
		stats.Add("TotalDistance", 0.0);
		WebManager.Instance.WWWRequest("SetStats", (s, c) => { }, new Guid(id), stats, true);
		Engine.Step();
	}

	static void OpenHighscores(TestGame game) {
		game.Run("tap StartMenu/Highscores");
		// The loop runs at most 50 engine steps, so the test cannot hang when the window never
		// appears.
		for (int i = 0; i < 50 && TestGame.Find("Highscores/Message") == null; i++) Engine.Step();
	}

	[Fact]
	public void HighscoresShowOwnPlaceLeaderboardAndLocalStats() {
		using (var game = Started()) {
			Other("Anna", 900);
			Other("Bertil", 5000);
			// The scores rank Bertil (5000) first, Tester (3000) second and Anna (900) third.
			StatsWebManager.GotStats(3000, 2, 450);
			game.Run("wait 0.1");
			OpenHighscores(game);
			Assert.Equal("Loading", Text("Highscores/Message"));
			game.Run("wait 0.1");

			// After a successful load, the message label is empty and the loading indicator is
			// gone.
			Assert.Equal("", Text("Highscores/Message"));
			Assert.Null(TestGame.Find("Highscores/Loading"));
			Assert.Equal("2. Tester", Text("Highscores/MyScore/Name"));
			Assert.Equal("3,000", Text("Highscores/MyScore/Score"));
			Assert.Contains("Place 1/Name=\"1. Bertil\" | Place 1/Score=\"5,000\" | Place 2/Name=\"2. Tester\" | Place 2/Score=\"3,000\" | Place 3/Name=\"3. Anna\"", game.Screen);
			// These three labels show the local stats from GotStats: 3000, 2 chests and 450
			// meters.
			Assert.Equal("3,000", Text("Highscores/HighestScore"));
			Assert.Equal("2", Text("Highscores/ChestsCollected"));
			Assert.Equal("450", Text("Highscores/MetersRun"));
		}
	}

	// reopening clears the old list; with the server gone the window says so and still shows the local stats
	[Fact]
	public void HighscoresWithoutServer_FailedToLoad_ListCleared() {
		using (var game = Started()) {
			StatsWebManager.GotStats(1200, 0, 80);
			OpenHighscores(game);
			game.Run("wait 0.1");
			Assert.Equal("1. Tester", Text("Highscores/Place 1/Name"));
			game.Run("tap Highscores/Back", "wait 1");
			// After the server is disposed, reopening the window must fail to load.
			game.Server.Dispose();

			OpenHighscores(game);
			game.Run("wait 0.1");
			Assert.Equal("Failed to load", Text("Highscores/Message"));
			Assert.Null(TestGame.Find("Highscores/Loading"));
			// The row from the first opening is gone, even though the load failed.
			Assert.Null(TestGame.Find("Highscores/Place 1/Name"));
			// The local stats still show after the failed load.
			Assert.Equal("1,200", Text("Highscores/HighestScore"));
			Assert.Equal("80", Text("Highscores/MetersRun"));
		}
	}

	[Fact]
	public void OptionsShowStored_ChecksStored_SaveApplies() {
		using (var game = Started()) {
			OptionsPrefs.PlayedTutorial = 1;
			OptionsPrefs.GraphicsLevel = 2;
			OptionsPrefs.SoundEnabled = 0;
			game.Run("tap StartMenu/Options", "wait 0.5");
			// PlayedTutorial 1 leaves the Tutorial box unchecked, SoundEnabled 0 leaves Sound
			// unchecked, and GraphicsLevel 2 checks Medium.
			Assert.Contains("Tutorial[ ] Sound[ ] Graphics/Low[ ] Graphics/Medium[x] Graphics/High[ ]", game.Screen);
			Assert.Equal("Tester", Text("Options/Username"));
			Assert.Equal(0, OptionsPrefs.SoundEnabled);
			Assert.Equal(2, OptionsPrefs.GraphicsLevel);

			// Each tap is stored before Save: the Tutorial box sets PlayedTutorial to 0, Sound
			// sets SoundEnabled to 1, and High sets GraphicsLevel to 3.
			game.Run("tap Options/Tutorial", "tap Options/Sound", "tap Graphics/High");
			Assert.Equal(0, OptionsPrefs.PlayedTutorial);
			Assert.Equal(1, OptionsPrefs.SoundEnabled);
			Assert.Equal(3, OptionsPrefs.GraphicsLevel);
			Assert.Contains("Graphics/Medium[ ] Graphics/High[x]", game.Screen);

			game.Run("tap Options/Save", "wait 0.5");
			var gm = GameplayManager.Instance;
			Assert.True(SpawnManager.Instance.tutorialArea.gameObject.activeSelf);
			Assert.Equal(LightShadows.Hard, gm.shadowLight.shadows);
			// Bit 11 of the culling mask is layer 11, which stays visible at High.
			Assert.NotEqual(0, gm.mainCamera.cullingMask & 1 << 11);
			// At High the camera sees out to 60, and fog runs from 45 to 60.
			Assert.Equal(60f, gm.mainCamera.farClipPlane);
			Assert.Equal(45f, RenderSettings.fogStartDistance);
			Assert.Equal(60f, RenderSettings.fogEndDistance);
			Assert.Equal(1f, AudioListener.volume);
		}
	}

	// lower levels drop shadows and layer 11; only the lowest shortens the view; unchecked boxes turn tutorial and sound off
	[Theory]
	[InlineData("Low", 1, 45f, 35f)]
	[InlineData("Medium", 2, 60f, 45f)]
	public void OptionsLowerGraphicsTutorialAndSoundOff(string button, int level, float far, float fogStart) {
		using (var game = Started()) {
			// Tapping each box once after registration leaves PlayedTutorial at 1 and the volume
			// at 0. The fog end always equals the far clip plane: 45 at Low and 60 at Medium.
			game.Run("tap StartMenu/Options", "wait 0.5", "tap Graphics/" + button, "tap Options/Tutorial", "tap Options/Sound", "tap Options/Save", "wait 0.5");
			var gm = GameplayManager.Instance;
			Assert.Equal(level, OptionsPrefs.GraphicsLevel);
			Assert.Equal(1, OptionsPrefs.PlayedTutorial);
			Assert.False(SpawnManager.Instance.tutorialArea.gameObject.activeSelf);
			Assert.Equal(LightShadows.None, gm.shadowLight.shadows);
			Assert.Equal(0, gm.mainCamera.cullingMask & 1 << 11);
			Assert.Equal(far, gm.mainCamera.farClipPlane);
			Assert.Equal(fogStart, RenderSettings.fogStartDistance);
			Assert.Equal(far, RenderSettings.fogEndDistance);
			Assert.Equal(0f, AudioListener.volume);
		}
	}
}
