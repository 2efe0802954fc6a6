/*
 * Plays runs through TestGame and checks events inside a run: chest pickups and their storage,
 * special attacks, chapter completion with its lighting, per-frame scene props, pooled chest
 * clones, and start-section chests. Play registers, sets PlayedTutorial (0 plays the tutorial, 1
 * skips it), taps Play and waits a second; each test disposes the returned game. Until steps 0.02
 * s at a time, up to 4000 steps (80 s of game time). It stops once the player passes z or reaches
 * IDLE, the state these tests take as the run's end. Gm and P read the singletons on each access.
 */
using System.Collections.Generic;
using System.Linq;
using Dallevex.SpawnSystem;
using UnityEngine;
using Xunit;

public class RunEventsTests {
	static GameplayManager Gm { get { return GameplayManager.Instance; } }
	static Player P { get { return Player.Instance; } }

	static string Text(string path) { return TestGame.Find(path).GetComponent<UILabel>().text; }

	static TestGame Play(int seed = 1, bool tutorial = false) {
		var game = new TestGame(seed: seed);
		game.Register();
		OptionsPrefs.PlayedTutorial = tutorial ? 0 : 1;
		game.Run("tap StartMenu/Play", "wait 1");
		return game;
	}

	// runs until the player passes z, or the run ends
	static void Until(TestGame game, float z) {
		for (int i = 0; i < 4000 && P.transform.position.z < z && P.charState != Player.CharState.IDLE; i++) game.Run("wait 0.02");
	}

	// the game's own crate obstacle (crate in the lane 2 m into it) dropped ahead of the player
	static void CrateAhead() {
		// The first pooled obstacle is placed 3 m ahead, so its crate lands about 5 m in front of
		// the player.
		SpawnUtils.SetPosition(SpawnManager.Instance.etcDb.obstacles.Items[0].GetGameObject(), P.transform.position + new Vector3(0f, 0f, 3f));
	}

	/// <summary>
	/// Each pair is (expected, actual), compared to four decimal places.
	/// </summary>
	static void Near(params (float want, float got)[] pairs) {
		foreach (var p in pairs) Assert.Equal(p.want, p.got, 4);
	}

	[Fact]
	public void ChestsPickedUpShowBannerAndAreStoredAtGameOver() {
		// Seed 49 fixes which sections spawn, and with them the order of chests met.
		using (var game = Play(seed: 49)) {
			var seen = new List<string>();
			string last = null;
			// Samples every 0.2 s for up to 200 s, until the game-over window appears.
			for (int i = 0; i < 1000 && TestGame.Find("GameOver") == null; i++) {
				game.Run("wait 0.2");
				// The banner text joins name and rarity, or is null while the banner is hidden.
				string now = TestGame.Find("HUDBanners/ChestPickup") == null ? null : Text("ChestPickup/Name") + " " + Text("ChestPickup/Rarity");
				// Only changes are recorded, so a banner seen over several samples counts once.
				if (now != null && now != last) {
					seen.Add(now);
					Assert.True(SoundManager.Instance.chestSource.isPlaying);
				}
				// a chest run through is hidden (its trigger with it)
				Assert.DoesNotContain(Object.FindObjectsOfType<Collider>(), c => c.tag == "Chest" && c.bounds.max.z < P.transform.position.z - 1f);
				last = now;
			}
			// chapter start chests (Rusty, then Iron), a bonus section's Rare chest twice: one pooled clone used again each time
			Assert.Equal(new[] { "Rusty Chest ", "Treasure Chest ~~~", "Iron Chest ~", "Treasure Chest ~~~" }, seen);
			Assert.Equal(1, SpawnManager.Instance.etcDb.GetEtc("Rare Chest").parent.childCount);
			// Both sides are sorted, so only the stored kinds and counts must match, not their
			// order.
			Assert.Equal(new[] { ChestType.Rusty, ChestType.Iron, ChestType.Rare, ChestType.Rare }.OrderBy(c => c), ArmoryPrefs.GetChests().OrderBy(c => c));
			// a later run: its first section stands at z 0, so its start chest at z -15, ahead of the hero's start (z -25)
			game.Run("tap GameOver/Menu", "wait 1", "tap StartMenu/Play", "wait 1.2");
			// Gm.chests holds a single entry here, which also shows the chest list restarts with
			// each run.
			Assert.Equal(Gm.chests.Single() + " Chest", Text("ChestPickup/Name"));
		}
	}

	[Fact]
	public void FullMeterDoubleTapRunsSpecialAttack() {
		using (var game = Play()) {
			// The meter is empty here, so the double tap does nothing.
			game.Run("doubletap", "wait 0.1");
			Assert.False(P.shield.activeSelf); // meter empty: nothing
			// AddSpecialEnergy(1) fills the meter; the attack then empties it and disables
			// attacking.
			Gm.AddSpecialEnergy(1);
			game.Run("wait 0.1", "doubletap", "wait 0.1");
			Assert.True(P.shield.activeSelf);
			Assert.False(Gm.CanAttack);
			Assert.Equal(0f, Gm.hud.meter.fillAmount);
			// The shield is still up 4.8 s after the attack and gone by 5.1 s.
			game.Run("wait 4.7");
			Assert.True(P.shield.activeSelf);
			game.Run("wait 0.3");
			Assert.False(P.shield.activeSelf);
		}
	}

	[Fact]
	public void LevelEndCompletesChapter() {
		using (var game = Play()) {
			var next = SpawnManager.Instance.levelDb.levels[1];
			// Polls every 0.1 s, for up to 100 s, until the HUD reads "Chapter 2".
			for (int i = 0; i < 1000 && Gm.hud.chapterNumberLabel.text != "Chapter 2"; i++) game.Run("wait 0.1");
			Assert.Equal("The Highlands", Text("ChapterBox/Chapter"));
			Assert.Equal(2, Gm.CoinMultiplier);
			// After 1.1 s, fog, ambient light and curve offset must match the second level's
			// settings.
			game.Run("wait 1.1");
			Color fog = RenderSettings.fogColor, amb = RenderSettings.ambientLight;
			Vector2 off = CurvedShaderController.Instance.Offset;
			Near((next.FogAndBackgroundColor.r, fog.r), (next.FogAndBackgroundColor.b, fog.b), (next.AmbientColor.g, amb.g), (next.CurvedOffset.x, off.x), (next.CurvedOffset.y, off.y));
			// Sections of the new level have already been placed ahead of the player.
			Assert.Contains(Object.FindObjectsOfType<Deactivator>(), d => d.name.StartsWith("The Highlands_") && d.transform.position.z > P.transform.position.z);
		}
	}

	[Fact]
	public void ScenePropsDoTheirPartEachFrame() {
		using (var game = Play(tutorial: true)) {
			// Each pair is a tutorial obstacle's z and the swipe that clears it: jump, slide, then
			// two swings.
			foreach (var (z, dir) in new[] { (52f, "up"), (104f, "down"), (155f, "left"), (205f, "left") }) {
				Until(game, z);
				game.Run("swipe " + dir);
			}
			Until(game, 291f); // LevelEndTrigger, 10 m before the tutorial's end: chapter 0 completes
			Assert.Equal("Canal District", Text("ChapterBox/Chapter"));
			Assert.Equal("Chapter 1", Text("ChapterBox/ChapterNumber"));
			Assert.Equal(2, Gm.CoinMultiplier);
			var moved = new HashSet<AnimatedObstacle.TriggerType>();
			for (int i = 0; i < 300; i++) {
				game.Run("wait 0.1");
				float z = P.transform.position.z;
				// Every Deactivator must stay no further than 10 m plus its own delay behind the
				// player, with 0.01 m slack. For example, one with delay 5 may stand no lower than
				// z - 15.
				Assert.All(Object.FindObjectsOfType<Deactivator>(), d => Assert.True(d.transform.position.z >= z - 10f - d.delay - 0.01f, d.name));
				foreach (var o in Object.FindObjectsOfType<AnimatedObstacle>()) {
					bool near = o.triggerType == AnimatedObstacle.TriggerType.DISTANCE ? o.transform.position.z - z < o.triggerDistance : o.trigger.GetComponent<Collider>().bounds.min.z < z + 0.15f; // 0.15: the player's radius
					// A prop's clip plays at speed 1 only once it is near, either by distance or
					// by its trigger collider reaching the player, and stays at 0 before that.
					Assert.Equal(near ? 1f : 0f, o.animation["clip"].speed);
					if (near) moved.Add(o.triggerType);
				}
			}
			// Both trigger types must have been seen moving during the 30 s.
			Assert.Equal(2, moved.Count);
			Assert.Equal(Player.CharState.ALIVE, P.charState);
			var curved = CurvedShaderController.Instance;
			Assert.NotEqual(Vector2.zero, curved.Offset);
			// Each curved material carries the controller's offset in _QOffset.
			Assert.All(curved.Materials, m => Assert.Equal((Vector4)curved.Offset, m.GetVector("_QOffset")));
			Assert.StartsWith("Footstep", P.audio.clip.name);
			Assert.True(P.audio.isPlaying);

			var river = Object.FindObjectsOfType<Water>()[0].renderer.material;
			var uv = river.GetTextureOffset("_MainTex");
			var boats = Object.FindObjectsOfType<Movement>();
			var boatZ = boats.Select(b => b.transform.localPosition.z).ToArray();
			Assert.Null(TestGame.Find("FPS"));
			// Energy saving and the FPS display are switched on, then one frame is checked for
			// their effect.
			SettingsManager.Instance.energySavingMode = true;
			Object.FindObjectOfType<DebugManager>().showFps = true;
			SoundManager.Instance.smashSound.Stop();
			SpawnManager.Instance.SpawnWoodBreak(P.transform);
			Assert.True(SoundManager.Instance.smashSound.isPlaying);
			// The frame rate is still 60 until the next frame runs, and 30 after it.
			Assert.Equal(60, Application.targetFrameRate);
			game.Run("wait 0.1");
			Assert.NotEqual(uv, river.GetTextureOffset("_MainTex"));
			Assert.NotEqual(boatZ, boats.Select(b => b.transform.localPosition.z).ToArray());
			// a pooled environment's boat moves from, and returns to, its place in the environment
			Assert.All(boats, b => Assert.InRange(b.transform.localPosition.z, 2f, 2f + b.time * b.speed + 0.1f));
			Assert.NotNull(TestGame.Find("FPS"));
			Assert.Equal(30, Application.targetFrameRate);
		}
	}

	[Fact]
	public void ChestType_ReadFromPooledCloneNameOnEveryUse() {
		using (var game = Play()) {
			// Runs past z 80 so the chapter's own start chest does not mix with the dropped ones.
			Until(game, 80f); // past the chapter's start chest
			var banner = new Dictionary<string, string> { { "Rusty Chest", "Rusty Chest " }, { "Iron Chest", "Iron Chest ~" }, { "Normal Chest", "Magic Chest ~~" }, { "Rare Chest", "Treasure Chest ~~~" } };
			foreach (var kind in banner.Keys) {
				var pool = SpawnManager.Instance.etcDb.GetEtc(kind);
				var clones = new List<GameObject>();
				for (int use = 0; use < 3; use++) {
					var chest = pool.GetGameObject(); // two at once ("- 0", "- 1"), then one of them again
					clones.Add(chest);
					// Clones are placed 4, 8 and 12 m ahead. The first two are picked up together
					// during the wait after the second, and the third reuses one of them.
					SpawnUtils.SetPosition(chest, P.transform.position + new Vector3(0f, 0f, 4f + 4f * use));
					if (use == 0) continue;
					game.Run("wait 1.5");
					Assert.Equal(banner[kind], Gm.hud.chestPickupName.text + " " + Gm.hud.chestPickupRarity.text);
				}
				Assert.Contains(clones[2], clones.Take(2));
				Assert.Equal(Enumerable.Repeat(Gm.chests.Last(), 3), Gm.chests.Skip(Gm.chests.Count - 3));
				// The stored type is the key's first word, so "Normal Chest" gives Normal even
				// though its banner reads "Magic Chest".
				Assert.Equal(kind.Split(' ')[0], Gm.chests.Last().ToString());
			}
		}
	}

	[Fact]
	public void ChapterCompleted_NamesChapter_RaisesMultiplier_LowersDifficulty() {
		using (var game = Play()) {
			string[] names = { "Canal District", "The Highlands", "Dwarven Mines", "Frozen Pass", "Haunted Keep", "Treasure Vault" };
			float diff = Gm.chapterDiff;
			for (int n = 0; n < 10; n++) {
				// Level names cycle every six chapters.
				Assert.Equal(names[n % 6], SpawnManager.Instance.GetCurrentLevel().Name);
				Gm.ChapterCompleted();
				Assert.Equal(names[n % 6], Gm.hud.chapterLabel.text);
				Assert.Equal("Chapter " + (n + 1), Gm.hud.chapterNumberLabel.text);
				Assert.Equal(n + 2, Gm.CoinMultiplier);
				// The drop is 1.6 for the first four completions, 1.5 for the next four and 0.5
				// after that. Over ten completions that is 6.4 + 6.0 + 1.0 = 13.4.
				diff -= n < 4 ? 1.6f : n < 8 ? 1.5f : 0.5f;
				Assert.Equal(diff, Gm.chapterDiff, 3);
				Gm.NewChapter();
			}
		}
	}

	// a chapter's first section is a Start section holding the chapter's chest
	[Theory]
	[InlineData(1, 30000, false, "Iron Chest")]
	[InlineData(3, 1000000000, false, "Rare Chest")]
	[InlineData(3, 1000000000, true, "Normal Chest")]
	[InlineData(4, 30000, false, "Normal Chest")]
	public void StartSection_PlacesChapterChest(int chapter, int score, bool hadRare, string chest) {
		using (var game = Play()) {
			// NewChapter is called once per chapter to advance the chapter count before the start
			// section spawns.
			for (int i = 0; i < chapter; i++) Gm.NewChapter();
			Gm.PlayerScore = score;
			// A Rare chest already taken this run makes the top row fall back to Normal.
			if (hadRare) Gm.chests.Add(ChestType.Rare);
			var pool = SpawnManager.Instance.etcDb.GetEtc(chest).parent;
			// Counts the active clones in the chest's pool, so one more after the spawn shows
			// exactly that chest was placed.
			int before = pool.Cast<Transform>().Count(t => t.gameObject.activeSelf);
			SpawnManager.Instance.Spawn(SectionType.Start);
			Assert.Equal(before + 1, pool.Cast<Transform>().Count(t => t.gameObject.activeSelf));
		}
	}

	[Fact]
	public void SpecialAttacks_TakeEffectThenEnd() {
		using (var game = Play()) {
			Gm.AddSpecialEnergy(1);
			game.Run("doubletap");
			CrateAhead();
			game.Run("wait 1");
			Assert.Equal(Player.CharState.ALIVE, P.charState); // Shield Wall: immune
			// 5.2 s later the shield has ended, so the next crate hurts.
			game.Run("wait 4.2");
			CrateAhead();
			game.Run("wait 1");
			Assert.Equal(Player.CharState.HURT, P.charState);

			var armory = ArmoryPrefs.Instance;
			armory.SetCurrentAttack(armory.GetAttack("Healing Potion").Id);
			Gm.AddSpecialEnergy(1);
			game.Run("doubletap", "wait 0.1");
			// Choosing Healing Potion mid-run does not take effect: the double tap still runs
			// Shield Wall, and the player stays hurt.
			Assert.Equal(Player.CharState.HURT, P.charState); // the attack of this run stays Shield Wall
			// Begin starts a new run, which picks up the chosen attack.
			Gm.Begin();
			game.Run("wait 0.5");
			CrateAhead();
			game.Run("wait 1");
			Gm.AddSpecialEnergy(1);
			game.Run("doubletap", "wait 0.1");
			Assert.Equal(Player.CharState.ALIVE, P.charState);
			// The potion clears the hurt state and fades the blood overlay.
			Assert.True(Gm.hud.bloodOverlay.alpha <= 0.1f);

			armory.SetCurrentAttack(armory.GetAttack("Focus").Id);
			Gm.Begin();
			game.Run("wait 0.5");
			Gm.AddSpecialEnergy(1);
			game.Run("doubletap", "wait 3.8");
			// Focus slows time to 0.7 until between 3.9 and 4.2 s after the tap, then restores 1.
			Assert.Equal(0.7f, Time.timeScale);
			game.Run("wait 0.3");
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
