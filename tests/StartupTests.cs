/*
 * Drives the game's start-up through the in-process host. It covers the first start with default
 * gear, registration and its name rules, server errors, uploads that were held back while the
 * server was unreachable, the message of the day, and stats restored for a device that registers
 * again. Restart builds a fresh HostCommands to model launching the app again, against the test's
 * server or another URL and key. Tests that set SystemInfo.deviceUniqueIdentifier reset it to null
 * in a finally block so later tests do not inherit it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using HammerQuest.Host;
using UnityEngine;
using Xunit;

public class StartupTests {
	// the app started again on the running test engine: against the test's server, or another URL/key
	static void Restart(TestGame game, string url = null, string key = TestGame.Key) {
		// The new host is not kept, because building it is the restart. It reuses the game's
		// PrefsFile: with a file, saved flags survive the restart, as in the sync test; a game
		// made without one starts over with empty data, as in the same-device test.
		new HostCommands(new HostSettings { ServerUrl = url ?? game.Url, Key = key, PrefsFile = game.Host.Settings.PrefsFile });
	}

	/// <summary>
	/// A fresh guid gives each test its own prefs file. The callers delete it afterwards.
	/// </summary>
	static string TempPrefs() { return Path.Combine(Path.GetTempPath(), "startup-" + Guid.NewGuid() + ".json"); }

	/// <summary>
	/// The home window is cast to MAWindowStartMenu to reach its message-of-the-day container.
	/// </summary>
	static GameObject Motd { get { return ((MAWindowStartMenu)MainManager.Instance.homeWindow).motdContainer; } }

	static MAWindowWelcome Welcome { get { return MainManager.Instance.welcomeWindow; } }

	/// <summary>
	/// After a refused registration, the message is shown, the form is active and clickable again,
	/// the loading indicator is hidden, and no player has been stored.
	/// </summary>
	static void AssertFormBack(string message) {
		Assert.Equal(message, Welcome.messageLabel.text);
		Assert.True(Welcome.form.activeSelf && Welcome.buttonCollider.enabled && !Welcome.loading.activeSelf);
		Assert.False(GamePrefs.HasPlayer);
	}

	[Fact]
	public void FirstStartWelcomesWithDefaultGear_RegisteredStartShowsStartMenu() {
		string prefs = TempPrefs();
		try {
			using (var game = new TestGame(prefsFile: prefs)) {
				Assert.Contains("[Welcome]", game.Screen);
				var armory = ArmoryPrefs.Instance;
				// On a first start, each owned list holds exactly one entry: the armoryDb's
				// selected id.
				Assert.Equal(new[] { armory.armoryDb.SelectedWeaponId }, armory.GetMyWeapons().Select(w => w.Id));
				Assert.Equal(new[] { armory.armoryDb.SelectedArmorId }, armory.GetMyArmors().Select(a => a.Id));
				Assert.Equal(new[] { armory.armoryDb.SelectedAttackId }, armory.GetMyAttacks().Select(a => a.Id));
				Assert.Equal(armory.armoryDb.SelectedAttackId, armory.GetCurrentAttack().Id);
				var hand = Player.Instance.playerHand;
				Assert.Equal(1, hand.childCount);
				// Unity names an instantiated copy after its prefab plus "(Clone)", so the hand's
				// only child must be the current hammer's prefab.
				Assert.Equal(armory.GetCurrentHammer().prefab.name + "(Clone)", hand.GetChild(0).name);
				Assert.Same(armory.GetCurrentArmor().material, Player.Instance.skin.material);
				game.Register("Starter");
			}
			// A second game over the same prefs file is the next launch: the player is already
			// registered, so the start menu appears and the gear is not added again.
			using (var game = new TestGame(prefsFile: prefs)) {
				var screen = game.Screen;
				Assert.Contains("[StartMenu]", screen);
				Assert.DoesNotContain("[Welcome]", screen);
				Assert.Single(ArmoryPrefs.Instance.GetMyWeapons());
				Assert.Equal(1, Player.Instance.playerHand.childCount);
			}
		} finally {
			File.Delete(prefs);
		}
	}

	[Fact]
	public void GoodNameRegistered_IdAndNameStored_StartMenuShown() {
		using (var game = new TestGame()) {
			game.Register("Hammerer");
			var screen = game.Screen;
			Assert.Contains("[StartMenu]", screen);
			Assert.DoesNotContain("[Welcome]", screen);
			Assert.Equal("Hammerer", GamePrefs.PlayerName);
			// This asks the server directly, proving that the name was stored on the server under
			// the player's guid and not only locally.
			using (var http = new HttpClient())
				Assert.Contains("\"Name\":\"Hammerer\"", http.GetStringAsync(game.Url + "/Unity/GetHighscore/" + GamePrefs.PlayerGuid).Result);
		}
	}

	[Fact]
	public void StartMenuUploadsPendingArmory_ClearsFlags_ShowsMotd() {
		using (var game = new TestGame(motd: "Double coins!")) {
			game.Register("Syncer"); // the first start's default gear is pending
			// Reaching the start menu uploads the default gear from the first start and clears
			// both pending flags.
			Assert.False(ArmoryPrefs.HasPendingHammerUpload || ArmoryPrefs.HasPendingArmorUpload);
			var got = game.Server.Received;
			Assert.Contains(got, r => r.StartsWith("POST /Unity/SetHammers/" + GamePrefs.PlayerGuid) && r.Contains(ArmoryPrefs.Instance.armoryDb.selectedWeaponId));
			Assert.Contains(got, r => r.StartsWith("POST /Unity/SetArmors/" + GamePrefs.PlayerGuid) && r.Contains(ArmoryPrefs.Instance.armoryDb.selectedArmorId));
			Assert.True(Motd.activeSelf);
			Assert.Equal("Double coins!", TestGame.Find("StartMenu/Motd/Message").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void StartMenuSync_KeptWhileUnreachable_SentWhenBack_MotdHidesWhenDown() {
		string prefs = TempPrefs();
		using (var game = new TestGame(motd: "Double coins!", prefsFile: prefs)) {
			game.Register("Syncer");
			// FreePort stops its listener before returning, so nothing answers on this port and
			// every upload stays pending.
			Restart(game, "http://127.0.0.1:" + TestGame.FreePort()); // the server is unreachable
			StatsWebManager.GotStats(900, 2, 120); // a run ends
			// Choosing the first hammer in the Armory marks a hammer upload as pending, and the
			// run that just ended marks a stats upload.
			game.Run("tap StartMenu/Armory", "wait 1", "tap 0-ListItem/Use", "tap Armory/Back", "wait 1");
			Assert.True(StatsPrefs.HasPendingUpload && ArmoryPrefs.HasPendingHammerUpload);

			Restart(game); // the server is back
			game.Run("wait 1");
			Assert.False(StatsPrefs.HasPendingUpload || ArmoryPrefs.HasPendingHammerUpload);
			var got = game.Server.Received;
			Assert.Contains(got, r => r.StartsWith("POST /Unity/SetStats/" + GamePrefs.PlayerGuid) && r.Contains("\"Score\":900"));
			// There are two SetHammers requests: one from the first visit to the start menu after
			// registering, and one sent now for the pending change.
			Assert.Equal(2, got.Count(r => r.StartsWith("POST /Unity/SetHammers/")));
			Assert.True(Motd.activeSelf);

			game.Server.Stop(); // the server goes down
			// Going to Highscores and back shows the start menu again. With the server stopped,
			// the message of the day cannot be fetched and its container is hidden.
			game.Run("tap StartMenu/Highscores", "wait 1", "tap Highscores/Back", "wait 1");
			Assert.False(Motd.activeSelf);
		}
		File.Delete(prefs);
	}

	[Theory]
	[InlineData("abc", "Minimum length is 4 characters")]
	[InlineData("Ham mer", "Only enter LETTERS and NUMBERS")]
	[InlineData("", "Only enter LETTERS and NUMBERS")]
	[InlineData("abcdefghijklmnopqrstu", "Maximum length is 20 characters")]
	[InlineData("abcd", null)]
	[InlineData("abcdefghijklmnopqrst", null)]
	public void NameRules_BadNamesRefusedWithoutRequest_BoundsAccepted(string name, string message) {
		using (var game = new TestGame()) {
			game.Register(name);
			if (message == null) {
				Assert.Equal(name, GamePrefs.PlayerName);
				Assert.Contains("[StartMenu]", game.Screen);
				return;
			}
			AssertFormBack(message);
			// Refused names are checked on the device, so no Register request reaches the server.
			Assert.DoesNotContain(game.Server.Received, r => r.Contains("/Unity/Register"));
		}
	}

	[Fact]
	public void Register_TakenNameShowsServerMessage_NoServerConnectionError() {
		try {
			using (var game = new TestGame()) {
				// Another device registers "Taken" straight through PlayerWebManager. The server
				// then refuses "taken" from this device, so the name check ignores case.
				SystemInfo.deviceUniqueIdentifier = "other-phone";
				PlayerWebManager.Register("Taken", (s, c) => { });
				game.Run("wait 0.5");
				SystemInfo.deviceUniqueIdentifier = "this-phone";
				game.Register("taken");
				AssertFormBack("Name is already taken");
			}
			using (var game = new TestGame(server: false)) {
				game.Register("Nobody");
				// With no server listening, the form comes back with the connection error instead.
				AssertFormBack("Connection error!");
			}
		} finally {
			SystemInfo.deviceUniqueIdentifier = null;
		}
	}

	[Fact]
	public void SameDeviceAgain_RestoresCheckedStats_OtherKeyRestoresNothing() {
		try {
			// A fixed device id lets the later registration on this device be recognised as the
			// same player.
			SystemInfo.deviceUniqueIdentifier = "kept-phone";
			using (var game = new TestGame()) {
				game.Register("Keeper");
				var id = GamePrefs.PlayerGuid;
				StatsWebManager.GotStats(4321, 3, 250);
				game.Run("wait 1");

				Restart(game); // a new install on the same device
				// The restarted game has no prefs file, so nothing is stored locally until
				// registering again brings the stats back from the server.
				Assert.Equal(0, StatsPrefs.Highscore);
				game.Register("Again");
				Assert.Contains("[StartMenu]", game.Screen);
				Assert.False(Motd.activeSelf); // this server has no message of the day
				// Registering again from the same device returns the same guid, and the stats come
				// back from the server.
				Assert.Equal(id, GamePrefs.PlayerGuid);
				Assert.Equal(new[] { 4321, 3, 250 }, new[] { StatsPrefs.Highscore, StatsPrefs.TotalChests, StatsPrefs.TotalDistance });

				// a server with another networking key holds this device's stats: nothing is restored
				using (var other = GameServer.Start(0, "OtherKey", null)) {
					string url = "http://127.0.0.1:" + other.Port;
					// The device registers and uploads stats under OtherKey. It then restarts with
					// the test's Key against the same server, where registration is refused with
					// "Invalid checksum" and the highscore stays 0.
					Restart(game, url, "OtherKey");
					game.Register("Other");
					StatsWebManager.GotStats(777, 1, 10);
					game.Run("wait 1");
					Restart(game, url);
					game.Register("Other");
					Assert.Contains("[Welcome]", game.Screen);
					AssertFormBack("Invalid checksum");
					Assert.Equal(0, StatsPrefs.Highscore);
				}
			}
		} finally {
			SystemInfo.deviceUniqueIdentifier = null;
		}
	}
}
