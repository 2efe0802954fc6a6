/*
 * Checks the core of a run: movement and scoring, smashing crates into coins, death with its
 * game-over bookkeeping, the first-run tutorial, section spawning, the run speed curve, coin and
 * gem drops, and how long hurt lasts by armour. Started registers, may equip an armour, taps Play
 * and waits 2.7 s so the hero is past z 0. Drop places a named pooled obstacle ahead of the
 * player. Sections finds standing section clones by their place in the hierarchy. RunTo steps 0.02
 * s, up to 3000 steps (60 s), and unlike an end-aware loop it does not stop when the run ends.
 */
using System.Linq;
using Dallevex.NGUIExtensions;
using HammerQuest;
using UnityEngine;
using Xunit;

public class RunTests {
	static Player P { get { return Player.Instance; } }
	static GameplayManager Gm { get { return GameplayManager.Instance; } }
	static float Z { get { return P.transform.position.z; } }
	static string Text(string path) { return TestGame.Find(path).GetComponent<UILabel>().text; }

	// a registered player's run, tutorial skipped as the Options window does, past z 0 (the hero starts at z -25)
	static TestGame Started(string armour = null) {
		var game = new TestGame();
		game.Register();
		OptionsPrefs.PlayedTutorial = 1;
		if (armour != null) {
			// The armour is granted and made current before Play, so the run starts wearing it.
			var a = ArmoryPrefs.Instance.GetArmor(armour);
			ArmoryPrefs.Instance.AddArmor(a);
			ArmoryPrefs.Instance.SetCurrentArmor(a.Id);
		}
		game.Run("tap StartMenu/Play", "wait 2.7");
		return game;
	}

	static void RunTo(TestGame game, float z) {
		for (int i = 0; i < 3000 && Z < z; i++) game.Run("wait 0.02");
	}

	// the game's own obstacle drop (Obstacle_Crates: a crate 2 m in on the lane, the rest off it; Obstacle_Fence: a fence 6 m in)
	static GameObject Drop(string obstacle, float ahead) {
		// Single throws if the name matches no obstacle or more than one.
		var item = SpawnManager.Instance.etcDb.obstacles.Items.Single(i => i.Name == obstacle);
		return item.GetGameObject().SetPosition(P.transform.position + new Vector3(0f, 0f, ahead));
	}

	// standing section clones: SpawnStructure/Levels/level/pool/clone
	static Transform[] Sections() {
		return Object.FindObjectsOfType<Deactivator>().Select(d => d.transform)
			.Where(t => t.parent.name != "Environments" && t.parent.parent.parent != null && t.parent.parent.parent.name == "Levels").ToArray();
	}

	[Fact]
	public void Play_RunsOverSpawnedSections_SwipesAndTiltMove() {
		using (var game = Started()) {
			Assert.Equal(Player.CharState.ALIVE, P.charState);
			Assert.True(TestGame.Find("Windows/HUD") != null && Z > 10f);
			Assert.Equal(Gm.PlayerScore.ToString("#,##0"), Text("HUD/Score"));
			Assert.InRange(Gm.PlayerScore, 1500, 2500); // counted from the hero's start, a frame's run at a time
			Assert.Contains(Sections(), s => s.position.z > Z + 20f && s.parent.parent.name == "Canal District");
			// first is the nearest standing section; it must outlast a 3 s wait and be gone after
			// 3 s more.
			float first = Sections().Min(s => s.position.z);
			int score = Gm.PlayerScore;
			game.Run("wait 3");
			Assert.Contains(Sections(), s => s.position.z == first); // kept while the player is under 50 m past its start
			game.Run("wait 3");
			Assert.True(Gm.PlayerScore > score + 1000);
			// After six seconds no section stands more than 50 m behind, and new ones keep
			// appearing 20 m ahead.
			Assert.DoesNotContain(Sections(), s => s.position.z == first || s.position.z < Z - 50f);
			Assert.Contains(Sections(), s => s.position.z > Z + 20f);

			game.Run("swipe up", "wait 0.2");
			Assert.True(P.transform.position.y > 1f);
			game.Run("wait 1", "swipe down", "wait 0.2");
			// Sliding lowers the character controller to 0.3 m.
			Assert.Equal(0.3f, P.GetComponent<CharacterController>().height);
			game.Run("wait 1", "swipe left", "wait 0.1");
			Assert.True(P.animation.IsPlaying("Slag") && P.hammerCollider.gameObject.activeSelf);
			game.Run("wait 0.5", "swipe right", "wait 0.1");
			Assert.True(P.animation.IsPlaying("Slag2") && P.hammerCollider.gameObject.activeSelf);
			game.Run("tilt 0.05", "wait 0.5");
			Assert.InRange(P.transform.position.x, 3f, 4f); // 0.05 x sensitivity 10 x strafe 14 m/s for 0.5 s
			game.Run("tilt 1", "wait 2");
			Assert.Equal(5.35f, P.transform.position.x, 2); // stopped by the track's side (x 5.5) and still running
			Assert.Equal(Player.CharState.ALIVE, P.charState);

			// a meter scores the same however far a frame runs: at time scale 0.5 a frame runs half as far
			float z = Z;
			score = Gm.PlayerScore;
			game.Run("wait 1");
			// perMeter is the score per meter at normal time. Halving the time scale must keep it
			// within 2%.
			float perMeter = (Gm.PlayerScore - score) / (Z - z);
			MainManager.Instance.SetTimeScale(0.5f);
			z = Z;
			score = Gm.PlayerScore;
			game.Run("wait 2");
			Assert.InRange((Gm.PlayerScore - score) / (Z - z) / perMeter, 0.98f, 1.02f);
		}
	}

	[Fact]
	public void SwingAtCrate_BreaksIt_CoinsFlyToRunCoins() {
		using (var game = Started()) {
			var crate = Drop("Obstacle_Crates", 3f).transform.Find("Crate");
			game.Run("swipe left");
			int bonus = 0;
			// Polls up to 20 frames. bonus keeps the score gained in the frame the crate vanished,
			// which includes that frame's run.
			for (int i = 0; i < 20 && crate.gameObject.activeSelf; i++) {
				int before = Gm.PlayerScore;
				game.Run("wait 0.02");
				bonus = Gm.PlayerScore - before;
			}
			Assert.False(crate.gameObject.activeSelf);
			Assert.InRange(bonus, 300, 340); // 300 in chapter 1, plus a frame's run
			// The wood-break effect plays at the crate's exact position.
			Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), e => e.transform.parent.name == "Effect_WoodBreak" && e.transform.position == crate.position);
			var coins = Object.FindObjectsOfType<Coin>();
			Assert.True(coins.Length >= 3);
			int value = coins.Sum(c => c.coinValue);
			// Waits up to 4 s for the first coin to reach the run, then 2 s more for the rest; the
			// total must match the spawned coins' values.
			for (int i = 0; i < 200 && Gm.Coins == 0; i++) game.Run("wait 0.02");
			Assert.True(SoundManager.Instance.coinSource.isPlaying);
			game.Run("wait 2");
			Assert.Equal(value, Gm.Coins);
			Assert.Equal(value.ToString(), Text("HUD/Coins"));
			Assert.InRange(Gm.hud.meter.fillAmount, 0.09f, 0.26f); // one smash of a 20-energy attack
		}
	}

	[Fact]
	public void HitWhileHurt_Dies_GameOverAddsCoinsAndKeepsStats() {
		using (var game = Started()) {
			Drop("Obstacle_Crates", 3f);
			game.Run("swipe left", "wait 2");
			int coins = Gm.Coins, wallet = StorePrefs.GetCoins();
			Assert.True(coins > 0);
			Drop("Obstacle_Fence", 2f);
			// The fence 2 m ahead hurts the player, and the blood overlay shows fully.
			game.Run("wait 1");
			Assert.Equal(Player.CharState.HURT, P.charState);
			Assert.Equal(1f, Gm.hud.bloodOverlay.alpha);
			// A second hit while hurt kills the player and opens the game-over window.
			Drop("Obstacle_Crates", 0f);
			game.Run("wait 1");
			Assert.True(P.animation.IsPlaying("Death"));
			Assert.NotNull(TestGame.Find("Windows/GameOver"));
			// Score and distance are read after death. Distance is z truncated, shown with
			// grouping.
			int score = Gm.PlayerScore, distance = (int)Z;
			Assert.Equal(score.ToString("#,##0"), Text("GameOver/Score"));
			Assert.Equal(coins + "*", Text("GameOver/Coins"));
			Assert.Equal("1", Text("GameOver/Chapter"));
			Assert.Equal(distance.ToString("#,##0"), Text("GameOver/Distance"));
			Assert.StartsWith("Tip", Text("GameOver/Tip"));
			Assert.Equal(wallet + coins, StorePrefs.GetCoins());
			Assert.Equal(score, StatsPrefs.Highscore);
			Assert.Equal(distance, StatsPrefs.TotalDistance);
			Assert.Equal(Gm.chests.Count, StatsPrefs.TotalChests);
			// The stats were sent with no upload left pending, and the server saw SetStats
			// carrying the score.
			Assert.False(StatsPrefs.HasPendingUpload);
			Assert.Contains(game.Server.Received, r => r.Contains("/SetStats/") && r.Contains(score.ToString()));
		}
	}

	[Fact]
	public void FirstRun_WaterKills_RetryTutorialSlowsGivesEnergyRestoresAndEnds() {
		using (var game = new TestGame()) {
			game.Register();
			// PlayedTutorial is left unset, so the tutorial plays. With no swipes the hero dies in
			// the water within 7 s.
			game.Run("tap StartMenu/Play", "wait 7");
			Assert.NotNull(TestGame.Find("Windows/GameOver"));
			Assert.InRange(Z, 55f, 61f); // the water, not jumped
			game.Run("tap GameOver/Retry");
			var area = SpawnManager.Instance.tutorialArea.gameObject;
			Assert.True(area.activeSelf);
			// Near the water, time slows to 0.63 and the up arrow shows; by z 67 normal time is
			// back.
			RunTo(game, 41f);
			Assert.Equal(0.63f, Time.timeScale);
			Assert.True(TestGame.Find("TutorialUI/ArrowUp") != null);
			RunTo(game, 50f);
			game.Run("swipe up");
			RunTo(game, 67f);
			Assert.Equal(1f, Time.timeScale);
			RunTo(game, 97f);
			game.Run("swipe down");
			RunTo(game, 154f);
			Assert.Equal(Player.CharState.ALIVE, P.charState); // slid under the beam
			game.Run("swipe left");
			RunTo(game, 237f); // the barrel hurts; the tutorial's energy fills the meter
			Assert.True(Gm.CanAttack);
			Assert.Equal(Player.CharState.HURT, P.charState);
			// The tutorial counts as played only once the run passes its end near z 301, which
			// also hides its area.
			Assert.Equal(0, OptionsPrefs.PlayedTutorial);
			RunTo(game, 301f);
			Assert.Equal(1, OptionsPrefs.PlayedTutorial);
			Assert.False(area.activeSelf);
		}
	}

	[Fact]
	public void Spawn_EachKindFromCurrentLevel_EndToEnd_TurnedOnesToo() {
		using (new TestGame(server: false)) {
			// Begin starts play without the menu. The first spawn is Start, then the five types
			// cycle.
			Gm.Begin();
			var sm = SpawnManager.Instance;
			var types = new[] { SectionType.Standard, SectionType.Random, SectionType.Slide, SectionType.Random, SectionType.End };
			Transform last = null;
			int turned = 0;
			for (int i = 0; i < 40; i++) {
				var type = i == 0 ? SectionType.Start : types[i % types.Length];
				// Each spawn advances latestPosition by 45 m.
				float start = sm.latestPosition.z + 45f; // 5 m on from the last one's 40 m
				sm.Spawn(type);
				Assert.Equal(start, sm.latestPosition.z, 2);
				// Single throws unless exactly one section stands at start or at start + 40.
				var s = Sections().Single(t => Mathf.Abs(t.position.z - start) < 0.01f || Mathf.Abs(t.position.z - start - 40f) < 0.01f);
				// A yaw near 180 marks a turned section, which stands on its far end.
				bool isTurned = Mathf.Abs(s.localEulerAngles.y - 180f) < 1f;
				Assert.Equal(isTurned ? start + 40f : start, s.position.z, 2); // a turned one stands on its far end
				if (isTurned) turned++;
				string pool = s.parent.name;
				if (last != null && last.Find("Fence") != null) { // a fence section is followed by the bonus section, turned alike
					Assert.Equal("SpecialSections", pool);
					Assert.Equal(last.localEulerAngles.y, s.localEulerAngles.y);
				} else if (type == SectionType.Random) {
					Assert.True(pool == "RandomSections" || pool == "Canal District_Slide", pool);
				} else {
					Assert.Equal("Canal District_" + (type == SectionType.End ? "End" : type == SectionType.Slide ? "Slide" : "Standard"), pool);
					Assert.False(type == SectionType.End && isTurned);
				}
				last = s;
			}
			// Of the 40 sections, between 5 and 35 must be turned.
			Assert.InRange(turned, 5, 35);
			// After ChangeToLevel(1), a Standard section comes from The Highlands pool.
			sm.ChangeToLevel(1);
			sm.Spawn(SectionType.Standard);
			Assert.Contains(Sections(), t => t.parent.name == "The Highlands_Standard" && t.gameObject.activeSelf);
		}
	}

	[Theory]
	[InlineData(5f, 15f, 15f)] // up to 5 m the start speed stays
	[InlineData(1000f, 15f, 18.76f)] // then ((z/5 - 1800)^3)/4e8 + 29
	[InlineData(4000f, 30f, 30.01f)] // past 3500 m: +0.01 a section
	[InlineData(4000f, 40f, 40f)] // up to 40
	public void RunSpeed_FollowsCurveThenCreepsToForty(float z, float speed, float expected) {
		using (new TestGame(server: false)) {
			P.transform.position = new Vector3(0f, 0f, z);
			P.movementSpeed.runSpeed = speed;
			P.SetRunSpeed();
			Assert.Equal(expected, P.movementSpeed.runSpeed, 2);
		}
	}

	[Theory]
	[InlineData(1, "00-Coin 02-GreenGem")]
	[InlineData(2, "00-Coin 01-PurpleGem 02-GreenGem")]
	[InlineData(3, "00-Coin 01-PurpleGem 02-GreenGem 03-RedGem")]
	public void Smash_GemKindsGrowWithCoinMultiplier(int multiplier, string kinds) {
		using (new TestGame(server: false)) {
			Gm.Begin();
			Gm.CoinMultiplier = multiplier;
			// Luck -10 never rolls rare, so each smash gives 3 drops, 300 in all.
			for (int i = 0; i < 100; i++) SpawnManager.Instance.SpawnCoins(P.transform, -10);
			var byKind = Object.FindObjectsOfType<Coin>().GroupBy(c => c.transform.parent.name).OrderBy(g => g.Key).ToList();
			Assert.Equal(kinds, string.Join(" ", byKind.Select(g => g.Key)));
			// a draw in [2, 6 + multiplier): a coin up to 6, then a gem kind a unit
			foreach (var g in byKind) Assert.InRange(g.Count(), 210f * (g.Key == "00-Coin" ? 4 : 1) / (4 + multiplier), 390f * (g.Key == "00-Coin" ? 4 : 1) / (4 + multiplier));
		}
	}

	[Fact]
	public void Smash_RareRollGivesMoreCoinsEnergyAndChapterScore() {
		using (new TestGame(server: false)) {
			Gm.Begin(); // Shield Wall, level 1: 20 energy x 0.9
			Assert.Equal(0.017f / 0.18f, SpawnManager.Instance.SpawnCoins(P.transform, -10), 4); // luck -10: never rare
			Assert.Equal(3, Object.FindObjectsOfType<Coin>().Length);
			// The chapter is replaced before the rare roll.
			Gm.chapter = new Chapter(2, 16, 2);
			int score = Gm.PlayerScore;
			Assert.Equal(0.045f / 0.18f, SpawnManager.Instance.SpawnCoins(P.transform, 100), 4); // luck 100: always rare
			Assert.Equal(3 + 6, Object.FindObjectsOfType<Coin>().Length);
			// The rare smash gives 6 more coins, a larger energy share, and 600 score, written as
			// 2 × 300.
			Assert.Equal(score + 2 * 300, Gm.PlayerScore);
		}
	}

	[Theory]
	[InlineData(null, Player.CharState.HURT)] // Leather Tunic: health 5, wears off in 6 - 0.2 s
	[InlineData("Dragon Scale", Player.CharState.ALIVE)] // health 35: in 6 - 1.4 s
	public void Hurt_WearsOffSoonerWithStrongerArmour(string armour, Player.CharState after5s) {
		using (var game = Started(armour)) {
			Drop("Obstacle_Crates", 0f);
			// Polls up to 1 s until the crate hurts the player.
			for (int i = 0; i < 50 && P.charState == Player.CharState.ALIVE; i++) game.Run("wait 0.02");
			Assert.Equal(Player.CharState.HURT, P.charState);
			// After about 5.2 s, Leather (wearing off at 5.8 s) is still hurt, while Dragon Scale
			// (4.6 s) has recovered.
			game.Run("wait 5.2");
			Assert.Equal(after5s, P.charState);
			game.Run("wait 1");
			Assert.Equal(Player.CharState.ALIVE, P.charState);
			Assert.Equal(0f, Gm.hud.bloodOverlay.alpha);
		}
	}
}
