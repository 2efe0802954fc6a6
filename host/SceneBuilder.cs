// Host: stands in for Unity's scene, prefabs and assets of Hammer Quest. It creates the objects, components and inspector values
// the game's scripts expect (managers, windows and buttons, player, camera, sounds, armory/level/etc databases); no game logic.
using System;
using System.Collections.Generic;
using Dallevex.Generic;
using Dallevex.NGUIExtensions;
using Dallevex.SpawnSystem;
using UnityEngine;
using Environment = Dallevex.SpawnSystem.Environment;

namespace HammerQuest.Host {
	/// <summary>
	/// Settings the host starts from: Program overwrites each field whose command-line option is
	/// given, and Build reads them to configure the scene, so a field no option sets keeps the
	/// default written here.
	/// </summary>
	public class HostSettings {
		public string ServerUrl = "http://127.0.0.1:5000";
		/// <summary>
		/// Handed to SecurityManager.NetworkingSecureKey in Build; Program requires --key, so the
		/// default only stands when the settings are built another way.
		/// </summary>
		public string Key = "HammerQuestKey";
		/// <summary>
		/// Handed to SecurityManager.PlayerPrefsSecureKey in Build.
		/// </summary>
		public string PrefsKey = "HammerQuestPrefsKey";
		/// <summary>
		/// Build applies the fallback with ??, which replaces only null, so an empty string given
		/// here is kept as the URL.
		/// </summary>
		public string MotdUrl; // null: ServerUrl + "/home/getmotd"
		public string PrefsFile; // null: PlayerPrefs in memory only
		/// <summary>
		/// Program parses --seed with the invariant culture; a value that is not an integer makes
		/// Program print the usage and return 2.
		/// </summary>
		public int Seed = 1;
	}

	public static class SceneBuilder {
		/// <summary>
		/// Root for template objects: hammers, effects, chests, level sections and list-item
		/// templates. It is made inactive, so every child is inactive in the hierarchy and none of
		/// their components run.
		/// </summary>
		static Transform prefabs;
		/// <summary>
		/// The one atlas every sprite gets. Sprite and Button read it, so sprites made before Build
		/// sets it get no atlas.
		/// </summary>
		static UIAtlas atlas;
		/// <summary>
		/// Index 0 is ground, 1 props, 2 water. Crate, Barrel and Fence use 1, Water uses 2 and
		/// section ground uses 0. The same array is given to CurvedShaderController.
		/// </summary>
		static Material[] curved;

		// ---- helpers -------------------------------------------------------------------------------------------

		public static GameObject Obj(string name, Transform parent, params Type[] components) {
			// The GameObject constructor adds every listed component type at creation.
			var go = new GameObject(name, components);
			// worldPositionStays false keeps the new object's local values, so later At calls
			// position it relative to the parent. A null parent leaves it at the scene root.
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

		/// <summary>
		/// Makes a child object carrying only T and returns the component; callers reach the object
		/// through .gameObject or .transform.
		/// </summary>
		static T Comp<T>(string name, Transform parent) where T : Component { return Add<T>(Obj(name, parent)); }

		/// <summary>
		/// Sets the local position, relative to the parent, and returns the object so it can be
		/// chained, e.g. Obj(...).At(0f, 1f, 0f).
		/// </summary>
		static GameObject At(this GameObject go, float x, float y, float z) {
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		/// <summary>
		/// Deactivates and returns the same object, so a caller can keep a reference to something
		/// that starts hidden.
		/// </summary>
		static GameObject Off(this GameObject go) { go.SetActive(false); return go; }

		static UILabel Label(string name, Transform parent, string text = "") {
			var l = Comp<UILabel>(name, parent);
			l.text = text;
			return l;
		}

		/// <summary>
		/// The atlas comes from the static field. Portraits get an empty sprite name here.
		/// </summary>
		static UISprite Sprite(string name, Transform parent, string spriteName) {
			var s = Comp<UISprite>(name, parent);
			s.atlas = atlas;
			s.spriteName = spriteName;
			return s;
		}

		// an NGUI button: a sprite and an enabled collider that receives OnClick
		static GameObject Button(string name, Transform parent) {
			// The 200×60 box is in UI units. The collider is not a trigger, so it can receive
			// clicks.
			var go = Obj(name, parent);
			var sprite = Add<UISprite>(go);
			sprite.atlas = atlas;
			sprite.spriteName = "Button";
			Add<BoxCollider>(go).size = new Vector3(200f, 60f, 1f);
			return go;
		}

		/// <summary>
		/// Adds a separate UIButtonMessage each time it is called, so one button can carry a
		/// message and a window change (see Go) as independent components.
		/// </summary>
		static GameObject Msg(this GameObject button, Component target, string functionName) {
			var m = Add<UIButtonMessage>(button);
			m.target = target.gameObject;
			m.functionName = functionName;
			return button;
		}

		static GameObject Go(this GameObject button, UIWindow window) {
			// Like Msg, this adds its own component; Play gets both Msg(gameplay, "Begin") and
			// Go(hud).
			Add<UIButtonChangeWindow>(button).window = window;
			return button;
		}

		/// <summary>
		/// Every window is created inactive, so all of them start hidden.
		/// </summary>
		static T Window<T>(string name, Transform parent) where T : UIWindow {
			var w = Comp<T>(name, parent);
			w.gameObject.SetActive(false);
			return w;
		}

		static AnimationClip Clip(string name, float length, WrapMode mode, params (float time, string function)[] events) {
			// Each event calls the named function at its time within the clip. For example, Run
			// (0.8 s, Loop) with events at 0.2 and 0.6 fires Step twice per loop.
			var c = new AnimationClip { name = name, length = length, wrapMode = mode };
			foreach (var e in events) c.AddEvent(new AnimationEvent { time = e.time, functionName = e.function });
			return c;
		}

		static Animation Anim(GameObject go, params AnimationClip[] clips) {
			var a = Add<Animation>(go);
			// With playAutomatically off, nothing plays when the object is enabled.
			a.playAutomatically = false;
			// Each clip is registered under its own name, so it can be played by name, e.g.
			// "Slag". The first clip given becomes the default.
			foreach (var c in clips) a.AddClip(c, c.name);
			if (clips.Length > 0) a.clip = clips[0];
			return a;
		}

		/// <summary>
		/// Shorthand for an object with a single play-once clip, e.g. CameraShake of 0.5 s.
		/// </summary>
		static Animation Anim(GameObject go, string clip, float length) { return Anim(go, Clip(clip, length, WrapMode.Once)); }

		static AudioClip Sound(string name, float length = 0.5f) { return new AudioClip { name = name, length = length }; }

		/// <summary>
		/// Only a renderer with a material: no collider, so a Mesh object blocks nothing unless a
		/// Box is added.
		/// </summary>
		static GameObject Mesh(string name, Transform parent, Material material) {
			var go = Obj(name, parent);
			Add<MeshRenderer>(go).material = material;
			return go;
		}

		// a trigger box standing on local y = bottom
		static GameObject Box(string name, Transform parent, string tag, float x, float z, Vector3 size, float bottom = 0f) {
			// Placed at local y = bottom.
			var go = Obj(name, parent).At(x, bottom, z);
			go.tag = tag;
			var b = Add<BoxCollider>(go);
			b.isTrigger = true;
			b.size = size;
			// The centre is raised by half the height, so the box spans bottom to bottom + size.y.
			// For example, Water (bottom −0.5, height 0.6) covers −0.5 to 0.1.
			b.center = new Vector3(0f, size.y / 2f, 0f);
			return go;
		}

		static GameObject Crate(Transform parent, float x, float z) {
			// A 1.2 m trigger cube tagged "Crate"; a crate has no solid collider.
			var go = Box("Crate", parent, "Crate", x, z, new Vector3(1.2f, 1.2f, 1.2f));
			Add<MeshRenderer>(go).material = curved[1];
			return go;
		}

		static GameObject Barrel(Transform parent, float x, float z) {
			// A 0.9 × 1.3 × 0.9 trigger tagged "Barrel", using the props material like crates.
			var go = Box("Barrel", parent, "Barrel", x, z, new Vector3(0.9f, 1.3f, 0.9f));
			Add<MeshRenderer>(go).material = curved[1];
			return go;
		}

		// a fence: the parent is tagged "Fence", its planks hold the collider; bottom above 0.4 m is a beam to slide under
		static GameObject Fence(string name, Transform parent, float z, float bottom, float height) {
			// The tag sits on the parent at z, and the Untagged "Planks" child carries the trigger
			// box. For example, Beam (bottom 0.45, height 3) spans 0.45–3.45 m, above the 0.3 m
			// slide height in BuildPlayer's comment.
			var f = Obj(name, parent).At(0f, 0f, z);
			f.tag = "Fence";
			// The planks are 12 m wide, the full width between the side walls at x ±6.
			Add<MeshRenderer>(Box("Planks", f.transform, "Untagged", 0f, 0f, new Vector3(12f, height, 0.4f), bottom)).material = curved[1];
			return f;
		}

		// solid walls along both sides of the track, at the water's edges, from local z on for length
		static void Sides(Transform parent, float z, float length) {
			// Walls are 1 m thick, 3 m high and non-trigger, centred at z + length/2, so they
			// cover z to z + length. For example, Sides(start, −30, 460) covers −30 to 430.
			foreach (float x in new[] { -6f, 6f })
				Box("Side", parent, "Untagged", x, z + length / 2f, new Vector3(1f, 3f, length)).GetComponent<BoxCollider>().isTrigger = false;
		}

		static GameObject Water(Transform parent, float z, float length) {
			// The box is centred on z, so it spans z − length/2 to z + length/2. Water(…, 20, 4)
			// covers 18–22, and its top sits 0.1 m above the ground.
			var go = Box("Water", parent, "Water", 0f, z, new Vector3(12f, 0.6f, length), -0.5f);
			Add<MeshRenderer>(go).material = curved[2];
			return go;
		}

		// ---- the scene -----------------------------------------------------------------------------------------

		public static void Build(HostSettings s) {
			// These three must come first: the database and level builders below make sprites and
			// meshes that read prefabs, atlas and curved.
			prefabs = Obj("Prefabs", null).Off().transform;
			atlas = Comp<UIAtlas>("HammerQuestAtlas", prefabs);
			curved = new[] { new Material("Curved-Ground"), new Material("Curved-Props"), new Material("Curved-Water") };
			var armoryDb = BuildArmoryDb();
			var etcDb = BuildEtcDb();
			// All six levels share one layout from BuildLevel; only the name, fog, ambient colour
			// and curved offset differ.
			var levelDb = ScriptableObject.CreateInstance<LevelDb>();
			levelDb.name = "LevelDb";
			levelDb.levels = new List<Level> {
				BuildLevel("Canal District", new Color(0.62f, 0.75f, 0.86f), new Color(0.55f, 0.55f, 0.6f), new Vector2(0.002f, -0.003f), etcDb),
				BuildLevel("The Highlands", new Color(0.7f, 0.8f, 0.65f), new Color(0.6f, 0.62f, 0.5f), new Vector2(-0.003f, -0.002f), etcDb),
				// the rest of the six chapters GameplayManager.ChapterCompleted names, so a banner's name is the level that spawns
				BuildLevel("Dwarven Mines", new Color(0.2f, 0.17f, 0.15f), new Color(0.35f, 0.3f, 0.25f), new Vector2(0.001f, 0.002f), etcDb),
				BuildLevel("Frozen Pass", new Color(0.85f, 0.9f, 0.95f), new Color(0.7f, 0.75f, 0.8f), new Vector2(0.003f, -0.001f), etcDb),
				BuildLevel("Haunted Keep", new Color(0.25f, 0.22f, 0.35f), new Color(0.3f, 0.28f, 0.4f), new Vector2(-0.002f, 0.003f), etcDb),
				BuildLevel("Treasure Vault", new Color(0.6f, 0.5f, 0.2f), new Color(0.65f, 0.55f, 0.3f), new Vector2(-0.001f, -0.003f), etcDb),
			};

			// BuildPlayer leaves the player at z −25; the camera target it creates is looked up
			// below.
			var player = BuildPlayer();
			// the run's start: ground and sides from behind the hero to where the first section after the tutorial stands (z 430)
			var start = Obj("StartArea", null);
			// The ground has no collider (Mesh adds only a renderer).
			Mesh("Ground", start.transform, curved[0]);
			// Walls from −30 over 460 m, i.e. up to z 430.
			Sides(start.transform, -30f, 460f);

			// camera rig, sky boxes, light
			var rig = Comp<CameraManager>("CameraRig", null);
			// Starts 4 m behind the player (z −25) and 2 m up.
			rig.transform.position = new Vector3(0f, 2f, -29f);
			// Find matches only a direct child by name, so the child BuildPlayer names
			// "CameraTarget" must keep that name or the target is null.
			rig.target = player.transform.Find("CameraTarget");
			var mainCam = Comp<Camera>("Main Camera", rig.transform);
			// The MainCamera tag is what Camera.main looks up.
			mainCam.tag = "MainCamera";
			mainCam.farClipPlane = 60f;
			// The scene's only AudioListener, also handed to GameplayManager.
			var listener = Add<AudioListener>(mainCam.gameObject);
			Anim(mainCam.gameObject, "CameraShake", 0.5f);
			// Parented to the camera so the snow follows the view; passed to gameplay as
			// chapter3Snow.
			var snow = Comp<ParticleSystem>("Snow", mainCam.transform);
			rig.skyboxCamera = Comp<Camera>("SkyboxCamera", null);
			var sky1 = Mesh("SkyBox1", rig.skyboxCamera.transform, new Material("SkyBox-Day"));
			Anim(sky1, "SkyBoxFadeIn", 3f);
			// The night sky starts inactive; both skies carry the same 3 s SkyBoxFadeIn clip.
			var sky2 = Mesh("SkyBox2", rig.skyboxCamera.transform, new Material("SkyBox-Night")).Off();
			Anim(sky2, "SkyBoxFadeIn", 3f);
			var sun = Comp<Light>("Directional Light", null);
			sun.shadows = LightShadows.Hard;

			// managers: one object each, so a button's message reaches only its manager
			var managers = Obj("Managers", null).transform;
			var main = Comp<MainManager>("MainManager", managers);
			var gameplay = Comp<GameplayManager>("GameplayManager", managers);
			var spawn = Comp<SpawnManager>("SpawnManager", managers);
			var popups = Comp<PopupManager>("PopupManager", managers);
			BuildSounds(managers);
			var security = Comp<SecurityManager>("SecurityManager", managers);
			// Both keys come straight from the host settings.
			security.NetworkingSecureKey = s.Key;
			security.PlayerPrefsSecureKey = s.PrefsKey;
			Comp<WebManager>("WebManager", managers).baseUrl = s.ServerUrl;
			Comp<SettingsManager>("SettingsManager", managers).energySavingMode = false;
			Comp<ArmoryPrefs>("ArmoryPrefs", managers).armoryDb = armoryDb;
			var store = Comp<StoreManager>("StoreManager", managers);
			var debug = Comp<DebugManager>("DebugManager", managers);
			Comp<CustomCoroutine>("CustomCoroutine", managers);
			// The controller gets the same Material objects the scene's meshes render with.
			var curvedCtrl = Comp<CurvedShaderController>("CurvedShaderController", managers);
			curvedCtrl.Materials = curved;
			curvedCtrl.activated = true;

			gameplay.levelLength = 16; // sections before a chapter's free stretch and level end: a chapter takes about a minute
			// Sections of free stretch after the levelLength of 16.
			gameplay.freeLength = 2;
			gameplay.chapter3Snow = snow;
			gameplay.audioListener = listener;
			gameplay.skyBox1 = sky1;
			gameplay.skyBox2 = sky2;
			gameplay.shadowLight = sun;
			gameplay.mainCamera = mainCam;
			spawn.levelDb = levelDb;
			spawn.etcDb = etcDb;
			// standardDisplacement adds 5 m on z; BuildLevel's section walls are 45 m long to
			// cover these gaps.
			spawn.spawnTriggerDistance = 60f;
			spawn.standardDisplacement = new Vector3(0f, 0f, 5f);

			// UI
			var ui = Obj("UI Root", null).At(0f, 5000f, 0f).transform; // far above the world, so no UI collider meets the player
			// The whole UI tree is put on layer 8.
			ui.gameObject.layer = 8;
			// Windows are children of the WindowManager object, and each is created hidden by
			// Window.
			var windows = Comp<WindowManager>("Windows", ui).transform;
			var welcome = Window<MAWindowWelcome>("Welcome", windows);
			var startMenu = Window<MAWindowStartMenu>("StartMenu", windows);
			var hud = Window<MAWindowHUD>("HUD", windows);
			var pause = Window<MAWindowPause>("Pause", windows);
			var gameOver = Window<MAWindowGameOver>("GameOver", windows);
			var armory = Window<MAWindowArmory>("Armory", windows);
			var storeWin = Window<MAWindowStore>("Store", windows);
			var highscores = Window<MAWindowHighscore>("Highscores", windows);
			var options = Window<MAWindowOptions>("Options", windows);
			// One chest unlocker, shared by game over, armory and store.
			var unlocker = BuildChestUnlocker(ui);
			var popup = BuildPopup(ui);

			popups.popupBox = popup;
			// The blocker is inactive; when shown, its 2000×2000 collider covers the UI so clicks
			// land on it instead of the buttons beneath.
			popups.blocker = Obj("Blocker", ui).Off();
			Add<BoxCollider>(popups.blocker).size = new Vector3(2000f, 2000f, 1f);
			// The countdown label starts at "3" with a 1 s CountDown clip and is hidden until
			// used.
			popups.countDownLabel = Label("CountDown", ui, "3");
			Anim(popups.countDownLabel.gameObject, "CountDown", 1f);
			popups.countDownLabel.gameObject.SetActive(false);
			// The received-item box keeps only its Name label in a field; Title is fixed text.
			var received = Comp<MARecieveItemBox>("ReceivedItem", ui);
			received.Name = Label("Name", received.transform);
			Label("Title", received.transform, "New item!");
			Anim(received.gameObject, "NewItem", 2f);
			received.gameObject.SetActive(false);
			debug.fpsCounter = Label("FPS", ui, "FPS").gameObject;
			debug.showFps = false;
			// Lesson in BuildTutorial finds each arrow by this child name, so the names in this
			// loop and in Lesson's calls must match, or Find returns null and the build fails.
			var tutorialUI = Obj("TutorialUI", ui);
			foreach (var arrow in new[] { "ArrowUp", "ArrowDown", "ArrowLeft", "ArrowRight", "DoubleTap" }) {
				// The sprite name is "Tutorial-" plus the arrow, e.g. "Tutorial-ArrowUp".
				var a = Sprite(arrow, tutorialUI.transform, "Tutorial-" + arrow).gameObject;
				Anim(a, "TutorialArrow", 2f);
				a.SetActive(false);
			}

			main.welcomeWindow = welcome;
			main.homeWindow = startMenu;
			main.pauseWindow = pause;
			gameplay.hud = hud;
			gameplay.gameOver = gameOver;
			gameplay.pauseWindow = pause;
			store.storeWindow = storeWin;
			store.popup = popup;

			// Welcome
			welcome.form = Obj("Form", welcome.transform);
			Label("Title", welcome.transform, "Welcome to Hammer Quest! Enter your name");
			welcome.nameLabel = Label("Name", welcome.form.transform);
			welcome.messageLabel = Label("Message", welcome.transform);
			welcome.loading = Sprite("Loading", welcome.transform, "Loading").gameObject.Off();
			// The Login button sends LoginClicked to the welcome window, which also keeps the
			// button's collider.
			welcome.buttonCollider = Button("Login", welcome.transform).Msg(welcome, "LoginClicked").GetComponent<BoxCollider>();
			welcome.startWindow = startMenu;

			// Start menu
			Label("Title", startMenu.transform, "Hammer Quest");
			// The message-of-the-day container starts hidden.
			startMenu.motdContainer = Obj("Motd", startMenu.transform).Off();
			startMenu.motdMessage = Label("Message", startMenu.motdContainer.transform);
			startMenu.motdUrl = s.MotdUrl ?? s.ServerUrl + "/home/getmotd";
			Button("Play", startMenu.transform).Msg(gameplay, "Begin").Go(hud);
			Button("Armory", startMenu.transform).Go(armory);
			Button("Store", startMenu.transform).Go(storeWin);
			Button("Highscores", startMenu.transform).Go(highscores);
			Button("Options", startMenu.transform).Go(options);

			// Must run after the windows exist: BuildHud places its banners two levels above the
			// HUD, under UI Root.
			BuildHud(hud, pause);

			// Pause: resume counts down on real time, then restores the time scale; quit asks first
			Label("Title", pause.transform, "Paused");
			pause.scoreLabel = Label("Score", pause.transform, "0");
			pause.coinsLabel = Label("Coins", pause.transform, "0*");
			// The button both messages MainManager and carries the resumer.
			var resumer = Add<UIButtonResumer>(Button("Resume", pause.transform).Msg(main, "ResetTimeScalePause"));
			resumer.gameHud = hud;
			resumer.delay = 1f;
			// The 3, 2 and 1 sprites sit on the HUD, not the pause window, and are added to the
			// list in that order.
			foreach (var n in new[] { "3", "2", "1" }) resumer.countDownSprites.Add(Sprite("Count" + n, hud.transform, "CountDown-" + n));
			resumer.countDownSprites.ForEach(c => c.gameObject.SetActive(false));
			// Quit shows a confirmation. On yes it calls Reset on the gameplay object and changes
			// to the start menu.
			var quit = Add<UIButtonPopup>(Button("Quit", pause.transform));
			quit.target = gameplay.gameObject;
			quit.onYes = "Reset";
			quit.onYesWindow = startMenu;
			quit.messageBoxBody = "Do you want to end this run?";

			// Game over
			Label("Title", gameOver.transform, "Game Over");
			gameOver.scoreLabel = Label("Score", gameOver.transform);
			gameOver.coinLabel = Label("Coins", gameOver.transform);
			gameOver.chapterLabel = Label("Chapter", gameOver.transform);
			gameOver.distanceLabel = Label("Distance", gameOver.transform);
			// Tip is added to the same object as the label.
			gameOver.tipLabel = Add<Tip>(Label("Tip", gameOver.transform).gameObject);
			gameOver.youGotAChestLabel = Label("ChestsTitle", gameOver.transform);
			gameOver.chestScrollBorder = Sprite("ScrollBorder", gameOver.transform, "ScrollBorder");
			gameOver.scrollBG = Sprite("ScrollBG", gameOver.transform, "ScrollBG");
			gameOver.scrollList = List("List", gameOver.transform);
			gameOver.atlas = atlas;
			gameOver.chestUnlocker = unlocker;
			// The chest list item is built once under prefabs and shared with the armory.
			var chestPrefab = BuildChestItem();
			gameOver.chestPrefab = chestPrefab;
			Button("Retry", gameOver.transform).Msg(gameplay, "Begin").Go(hud);
			// Menu resets the run before changing to the start menu, as two separate components.
			Button("Menu", gameOver.transform).Msg(gameplay, "Reset").Go(startMenu);

			BuildArmory(armory, startMenu, unlocker, chestPrefab);
			BuildStore(storeWin, startMenu, unlocker);

			// Highscores
			Label("Title", highscores.transform, "Highscores");
			highscores.scoreScrollList = List("List", highscores.transform);
			// The score template is under the inactive prefabs root, while the player's own row
			// lives in the window.
			highscores.scorePrefab = BuildScoreItem(prefabs, "ScoreItem");
			highscores.myScore = BuildScoreItem(highscores.transform, "MyScore");
			highscores.highestScore = Label("HighestScore", highscores.transform);
			highscores.chestsCollected = Label("ChestsCollected", highscores.transform);
			highscores.metersRun = Label("MetersRun", highscores.transform);
			highscores.messageLabel = Label("Message", highscores.transform);
			highscores.loadingSprite = Sprite("Loading", highscores.transform, "Loading");
			Anim(highscores.loadingSprite.gameObject, "RotatingLoad", 1f);
			Button("Back", highscores.transform).Go(startMenu);

			// Options: checkboxes tell the window; the three graphics levels are one radio group
			Label("Title", options.transform, "Options");
			options.username = Label("Username", options.transform);
			options.startLevelLabel = Label("StartLevel", options.transform);
			// With no radio root these checkboxes start checked (see Checkbox).
			options.tutorialCheckbox = Checkbox("Tutorial", options.transform, options, "tutorialChecked", null);
			options.soundCheckbox = Checkbox("Sound", options.transform, options, "soundChecked", null);
			var graphics = Obj("Graphics", options.transform).transform;
			// All three share the "Graphics" root, which makes them one radio group; they start
			// unchecked.
			options.graphicsCheckbox1 = Checkbox("Low", graphics, options, "graphicsChecked", graphics);
			options.graphicsCheckbox2 = Checkbox("Medium", graphics, options, "graphicsChecked", graphics);
			options.graphicsCheckbox3 = Checkbox("High", graphics, options, "graphicsChecked", graphics);
			Button("Save", options.transform).Msg(options, "Save").Go(startMenu);
			// Back is kept by the window as well as wired to the start menu.
			options.backButton = Button("Back", options.transform).Go(startMenu);

			// tutorial area (first run) and the spawn manager's hold on it
			spawn.tutorialArea = BuildTutorial(tutorialUI.transform);
			spawn.tutorialUI = tutorialUI;
		}

		// ---- player --------------------------------------------------------------------------------------------

		static Player BuildPlayer() {
			var go = Obj("Player", null);
			// Tagged "Player".
			go.tag = "Player";
			var cc = Add<CharacterController>(go);
			// A 0.75 m capsule centred at 0.375 spans 0–0.75, so with the object at y 0 its bottom
			// touches the ground.
			cc.height = 0.75f;
			cc.radius = 0.15f; // the slide height (0.3, centre 0.15) keeps the feet on the ground only with a radius of at most 0.15
			cc.center = new Vector3(0f, 0.375f, 0f);
			// clips as the model's import held them; the swings switch the hammer collider on and off, the run clip steps twice a loop
			Anim(go,
				Clip("Idle", 2f, WrapMode.Loop),
				Clip("Run", 0.8f, WrapMode.Loop, (0.2f, "Step"), (0.6f, "Step")),
				Clip("Slag", 1f, WrapMode.Once, (0.1f, "HammerCollider_enabled"), (0.8f, "HammerCollider_disabled")),
				Clip("Slag2", 1f, WrapMode.Once, (0.1f, "HammerCollider_enabled"), (0.8f, "HammerCollider_disabled")),
				Clip("Jump", 1f, WrapMode.Once),
				Clip("Slide", 1f, WrapMode.Once),
				Clip("Special Attack", 1.5f, WrapMode.Once),
				Clip("Death", 1.5f, WrapMode.Once),
				Clip("RunShield", 0.8f, WrapMode.Loop));
			var p = Add<Player>(go);
			// A default MovementSpeed; Player's tuning values follow.
			p.movementSpeed = new Player.MovementSpeed();
			p.deathSpeedMargin = 1f;
			p.runAnimationSpeed = 5f;
			p.tiltSens = 10f;
			p.countDownLength = 0.3f;
			p.bufferedInputLifetime = 1f;
			p.camHeight = 1.9f;
			// The footstep source does not play on awake; FootstepHandler gets two clips.
			var steps = Add<AudioSource>(go);
			steps.playOnAwake = false;
			Add<FootstepHandler>(go).sounds = new[] { Sound("Footstep1"), Sound("Footstep2") };

			var t = Obj("Bip_NPC_Warior", go.transform).transform;
			// Each bone is the child of the previous one: the pelvis is 0.9 m up and each of the
			// six others is 0.1 m above its parent, so the hand ends 1.5 m above the player's
			// origin.
			foreach (var bone in new[] { "Bip04 Pelvis", "Bip04 Spine", "Bip04 Spine1", "Bip04 R Clavicle", "Bip04 R UpperArm", "Bip04 R Forearm", "Bip04 R Hand" })
				t = Obj(bone, t).At(0f, bone == "Bip04 Pelvis" ? 0.9f : 0.1f, 0f).transform;
			// The weapon and the hammer collider both hang from the last bone, the hand.
			p.playerHand = Obj("Weapon", t).transform;
			var hammer = Obj("HammerCollider", t);
			// This sets the world position while the player is still at the origin, so it equals
			// the offset from the player. After the move below, the collider sits at (0, 0.2,
			// −23.9); moving the player first would change that.
			hammer.transform.position = new Vector3(0f, 0.2f, 1.1f); // in front of the player, where the swing lands
			var capsule = Add<CapsuleCollider>(hammer);
			capsule.isTrigger = true;
			capsule.radius = 0.6f;
			capsule.height = 1.2f;
			// The trigger capsule is 0.6 m in radius and 1.2 m high, centred 0.4 m above the
			// collider's point.
			capsule.center = new Vector3(0f, 0.4f, 0f);
			p.hammerCollider = Add<HammerCollider>(hammer);
			// At 1 m height; the camera rig finds it by this name.
			Obj("CameraTarget", go.transform).At(0f, 1f, 0f);
			// The shield starts hidden in front of the chest.
			p.shield = Mesh("Shield", go.transform, new Material("Shield")).At(0f, 0.8f, 0.6f).Off();
			p.specialAttactEffects = Obj("SpecialAttackEffects", go.transform).transform;
			var skin = Comp<SkinnedMeshRenderer>("Skin", go.transform);
			skin.material = new Material("Warrior-Default");
			p.skin = skin;
			p.particles = Comp<ParticleSystem>("Particles", go.transform);
			go.transform.position = new Vector3(0f, 0f, -25f); // the run's start, behind a later run's first chest (z -15)
			return p;
		}

		static void BuildSounds(Transform managers) {
			// Each source is a child named after its clip, is not played on awake, and only Music
			// loops.
			var sm = Comp<SoundManager>("SoundManager", managers);
			AudioSource Src(string name, bool loop = false) {
				var a = Comp<AudioSource>(name, sm.transform);
				a.clip = Sound(name);
				a.playOnAwake = false;
				a.loop = loop;
				return a;
			}
			sm.movementSource = Src("Movement");
			sm.hitSource = Src("Hit");
			sm.coinSource = Src("Coin");
			sm.chestSource = Src("Chest");
			sm.buySource = Src("Buy");
			sm.itemSource = Src("Item");
			sm.newItemSource = Src("NewItem");
			sm.magicSource = Src("Magic");
			sm.menuSource = Src("Menu");
			sm.musicSource = Src("Music", true);
			sm.smashSound = Src("Smash");
			// The three step clips go with stepDelay below.
			sm.stepSounds = new List<AudioClip> { Sound("Step1"), Sound("Step2"), Sound("Step3") };
			sm.jump = Sound("Jump");
			sm.slide = Sound("Slide");
			sm.die = Sound("Die");
			sm.stepDelay = 0.3f;
			sm.delayBeforeCoinPitchReset = 3f;
		}

		// ---- databases -----------------------------------------------------------------------------------------

		static ArmoryDb BuildArmoryDb() {
			// Ids are parsed from fixed strings with new Guid, which throws on a malformed string,
			// so a bad id stops the build.
			var db = ScriptableObject.CreateInstance<ArmoryDb>();
			db.name = "ArmoryDb";
			db.atlas = atlas;
			var root = Obj("Hammers", prefabs).transform;
			ArmoryDbWeapon Hammer(string id, string name, ArmoryDbWeapon.ArmoryWeaponType type, int range, int luck) {
				var prefab = Mesh(name, root, new Material("Hammer-" + name));
				// The sprite name drops spaces but the material keeps them, e.g.
				// "Hammer-WoodenMallet" and "Hammer-Wooden Mallet".
				return new ArmoryDbWeapon { Id = new Guid(id), name = name, spriteName = "Hammer-" + name.Replace(" ", ""), type = type, range = range, luck = luck, prefab = prefab };
			}
			ArmoryDbArmor Armor(string id, string name, ArmoryDbArmor.ArmoryArmorType type, int health, int jump) {
				return new ArmoryDbArmor { Id = new Guid(id), name = name, spriteName = "Armor-" + name.Replace(" ", ""), type = type, health = health, jump = jump, material = new Material("Armor-" + name) };
			}
			ArmoryDbSpecialAttack Attack(string id, string name, int energyCost, float duration, int price, string description) {
				// Each attack's effect is a particle object under the inactive Hammers root.
				var effect = Comp<ParticleSystem>("Effect-" + name, root).gameObject;
				return new ArmoryDbSpecialAttack { Id = new Guid(id), name = name, spriteName = "Special-" + name.Replace(" ", ""), energyCost = energyCost, durationInSeconds = duration,
					basePrice = price, description = description, animationName = "Special Attack", effect = effect };
			}
			db.weapons = new List<ArmoryDbWeapon> {
				Hammer("6f1d2c3a-0b4e-4f6a-9c1d-2e3f4a5b6c01", "Wooden Mallet", ArmoryDbWeapon.ArmoryWeaponType.Common, 5, 5),
				Hammer("6f1d2c3a-0b4e-4f6a-9c1d-2e3f4a5b6c02", "Iron Hammer", ArmoryDbWeapon.ArmoryWeaponType.Common, 10, 8),
				Hammer("6f1d2c3a-0b4e-4f6a-9c1d-2e3f4a5b6c03", "Stone Crusher", ArmoryDbWeapon.ArmoryWeaponType.Rare, 20, 15),
				Hammer("6f1d2c3a-0b4e-4f6a-9c1d-2e3f4a5b6c04", "Dwarven Warhammer", ArmoryDbWeapon.ArmoryWeaponType.Rare, 25, 20),
				Hammer("6f1d2c3a-0b4e-4f6a-9c1d-2e3f4a5b6c05", "Thunder Maul", ArmoryDbWeapon.ArmoryWeaponType.Epic, 40, 35),
			};
			db.armors = new List<ArmoryDbArmor> {
				Armor("8a2b3c4d-1e5f-4a6b-8c7d-9e0f1a2b3c01", "Leather Tunic", ArmoryDbArmor.ArmoryArmorType.Common, 5, 5),
				Armor("8a2b3c4d-1e5f-4a6b-8c7d-9e0f1a2b3c02", "Chainmail", ArmoryDbArmor.ArmoryArmorType.Common, 10, 5),
				Armor("8a2b3c4d-1e5f-4a6b-8c7d-9e0f1a2b3c03", "Knight Plate", ArmoryDbArmor.ArmoryArmorType.Rare, 20, 10),
				Armor("8a2b3c4d-1e5f-4a6b-8c7d-9e0f1a2b3c04", "Ranger Garb", ArmoryDbArmor.ArmoryArmorType.Rare, 10, 20),
				Armor("8a2b3c4d-1e5f-4a6b-8c7d-9e0f1a2b3c05", "Dragon Scale", ArmoryDbArmor.ArmoryArmorType.Epic, 35, 25),
			};
			db.specialAttacks = new List<ArmoryDbSpecialAttack> {
				Attack("c3d4e5f6-2a3b-4c5d-9e6f-7a8b9c0d1e01", "Shield Wall", 20, 5f, 1000, "A wall of shields: nothing hurts you for a while."),
				Attack("c3d4e5f6-2a3b-4c5d-9e6f-7a8b9c0d1e02", "Healing Potion", 25, 1f, 1500, "Heals your wounds at once."),
				Attack("c3d4e5f6-2a3b-4c5d-9e6f-7a8b9c0d1e03", "Focus", 30, 4f, 2000, "Slows time down around you."),
			};
			// The first item of each list is selected by default, stored as its Guid string.
			db.selectedWeaponId = db.weapons[0].Id.ToString();
			db.selectedArmorId = db.armors[0].Id.ToString();
			db.selectedAttackId = db.specialAttacks[0].Id.ToString();
			return db;
		}

		static EtcDb BuildEtcDb() {
			var db = ScriptableObject.CreateInstance<EtcDb>();
			db.name = "EtcDb";
			var root = Obj("Etc", prefabs).transform;
			EtcItem Item(GameObject go) { return new EtcItem { Original = go }; }
			// The wood-break effect plays its sound whenever it is enabled.
			var woodBreak = Comp<ParticleSystem>("Effect_WoodBreak", root).gameObject;
			Add<PlaySoundOnEnable>(woodBreak);
			// Every coin and gem gets a Rigidbody and a Coin value, e.g. 1 for the coin and 10 for
			// the red gem.
			GameObject Coin(string name, int value) {
				var go = Mesh(name, root, new Material(name));
				Add<Rigidbody>(go);
				Add<Coin>(go).coinValue = value;
				return go;
			}
			// a chest: the object the spawner names, with its pick-up trigger under it
			GameObject Chest(string name) {
				var go = Mesh(name, root, new Material(name));
				// The pick-up trigger is a 2 × 1.5 × 1.5 box tagged "Chest" on the "Trigger"
				// child, not on the model.
				Box("Trigger", go.transform, "Chest", 0f, 0f, new Vector3(2f, 1.5f, 1.5f));
				return go;
			}
			db.etc = new EtcItemList { Items = new List<EtcItem> {
				Item(woodBreak), Item(Coin("00-Coin", 1)), Item(Coin("01-PurpleGem", 5)), Item(Coin("02-GreenGem", 3)), Item(Coin("03-RedGem", 10)),
				Item(Comp<ParticleSystem>("CFXM2_PickupStar", root).gameObject),
				Item(Chest("Rusty Chest")), Item(Chest("Iron Chest")), Item(Chest("Normal Chest")), Item(Chest("Rare Chest")),
			} };
			// obstacles dropped at a standard section's start: their crates/fences are direct children, so each reuse brings them
			// back, and they lie within the 10 m past the origin after which the spawn system's Deactivator hides them
			var crates = Obj("Obstacle_Crates", root).transform;
			// Crates at z 2 and 8 and a barrel at 5, all within 10 m as the comment above
			// requires.
			Crate(crates, 0f, 2f);
			Barrel(crates, -1.5f, 5f);
			Crate(crates, 1.5f, 8f);
			var fence = Obj("Obstacle_Fence", root).transform;
			// A 1 m high fence at z 6 standing on the ground.
			Fence("Fence", fence, 6f, 0f, 1f);
			db.obstacles = new EtcItemList { Items = new List<EtcItem> { Item(crates.gameObject), Item(fence.gameObject) } };
			return db;
		}

		static Level BuildLevel(string name, Color fog, Color ambient, Vector2 offset, EtcDb etcDb) {
			// Each level gets its own root under prefabs, and its sections are named after the
			// level, e.g. "Canal District_Standard".
			var root = Obj(name, prefabs).transform;
			Section Sec(string suffix, bool canRotate = true) {
				var go = Obj(name + "_" + suffix, root);
				Mesh("Ground", go.transform, curved[0]);
				// The walls from −2.5 over 45 m cover −2.5 to 42.5, spanning the 40 m section and
				// its gaps.
				Sides(go.transform, -2.5f, 45f); // over the 5 m gaps between sections too
				// Every section moves the spawn point 40 m. Each starts with no follow-up sections
				// and an empty rotated variant.
				return new Section { Original = go, Displacement = new Vector3(0f, 0f, 40f), CanRotate = canRotate, UsesRandomEnvironment = true,
					NextSections = new List<SectionTwo>(), UseWhenRotated = new SectionTwo() };
			}
			Transform T(SpawnableObject o) { return o.Original.transform; }

			var standard = Sec("Standard");
			// The end section cannot rotate; its LevelEnd trigger and gate sit at z 20.
			var end = Sec("End", false);
			Box("LevelEnd", T(end), "LevelEnd", 0f, 20f, new Vector3(12f, 4f, 1f));
			Mesh("Gate", T(end), curved[1]).At(0f, 0f, 20f);
			var slide = Sec("Slide");
			// A camera trigger at z 5 ahead of the beam at 22, whose 0.45 m gap leaves room only
			// for a slide.
			Box("CameraTrigger", T(slide), "CameraTrigger", 0f, 5f, new Vector3(12f, 4f, 1f));
			Fence("Beam", T(slide), 22f, 0.45f, 3f);
			var crates = Sec("Crates");
			// Obstacles at z 10, 18 and 26, with the barrel off to the left at x −1.5.
			Crate(T(crates), 0f, 10f);
			Barrel(T(crates), -1.5f, 18f);
			Crate(T(crates), 0f, 26f);
			var water = Sec("Water");
			// Water spanning z 18–22.
			Water(T(water), 20f, 4f);
			var bonus = Sec("Bonus");
			// Spawns at z 20 using the etc database's items.
			var spawner = Add<BonusSpawner>(bonus.Original);
			spawner.etcDb = etcDb;
			spawner.spawnPoint = Obj("SpawnPoint", T(bonus)).At(0f, 0f, 20f);
			var fence = Sec("Fence");
			Fence("Fence", T(fence), 20f, 0f, 1f);
			fence.NextSections.Add(new SectionTwo { section = bonus }); // a fence run is followed by a bonus section

			Environment Env(string suffix) {
				var go = Obj(name + "_Env_" + suffix, root);
				// props near the origin: environments are hidden 10 m after the player passes it
				var river = Mesh("River", go.transform, curved[2]).At(6f, -0.2f, 0f);
				Add<Water>(river).uvAnimationRate = new Vector2(0.1f, 0.25f);
				// The boat moves with the settings below; like the river, it stands at x 6 beside
				// the track.
				var boat = Mesh("Boat", go.transform, curved[1]).At(6f, 0f, 2f);
				var move = Add<Movement>(boat);
				move.time = 4f;
				move.speed = 3f;
				move.delay = 1f;
				return new Environment { Original = go, CanRotate = true };
			}
			var canal = Env("Canal");
			// The log's Animation is added before AnimatedObstacle and does not play on its own.
			// The obstacle keeps its own clip and triggers at 20 m distance.
			var log = Mesh("SwingingLog", T(canal), curved[1]).At(-5f, 2f, 8f);
			Add<Animation>(log).playAutomatically = false;
			var logObstacle = Add<AnimatedObstacle>(log);
			logObstacle.clip = Clip("LogSwing", 2f, WrapMode.Once);
			logObstacle.triggerType = AnimatedObstacle.TriggerType.DISTANCE;
			logObstacle.triggerDistance = 20f;
			var bridge = Env("Bridge");
			var drawbridge = Mesh("Drawbridge", T(bridge), curved[1]).At(-5f, 0f, 8f);
			Add<Animation>(drawbridge).playAutomatically = false;
			var bridgeObstacle = Add<AnimatedObstacle>(drawbridge);
			bridgeObstacle.clip = Clip("BridgeLower", 1.5f, WrapMode.Once);
			bridgeObstacle.triggerType = AnimatedObstacle.TriggerType.TRIGGER;
			// The drawbridge instead lowers when its 12 m wide trigger box at the environment's
			// origin is entered.
			bridgeObstacle.trigger = Box("BridgeTrigger", T(bridge), "Untagged", 0f, 0f, new Vector3(12f, 3f, 1f));

			// The bonus section is only in SpecialSections and is reached through the fence
			// section's NextSections.
			return new Level { Name = name, FogAndBackgroundColor = fog, AmbientColor = ambient, CurvedOffset = offset,
				_Standard = standard, _End = end, _Slide = slide,
				RandomSections = new List<Section> { crates, water, fence }, SpecialSections = new List<Section> { bonus },
				Environments = new List<Environment> { canal, bridge } };
		}

		// ---- tutorial ------------------------------------------------------------------------------------------

		static Tutorial BuildTutorial(Transform tutorialUI) {
			// The tutorial area is a scene root, not a prefab. Each lesson repeats one pattern:
			// trigger at z, obstacle 18 m later, time restorer 26 m later. For example, ArrowUp at
			// 40, water 56–60, restorer at 66.
			var area = Obj("TutorialArea", null);
			var tutorial = Add<Tutorial>(area);
			var obstacles = Obj("Obstacles", area.transform).transform;
			tutorial.obstacles = obstacles.gameObject;
			// Every tutorial trigger is a 12 m wide, 3 m high lane box.
			var lane = new Vector3(12f, 3f, 1f);
			void Lesson(string arrow, float z, bool slowMo = true) {
				// The trigger finds its arrow by name under the tutorial UI and plays
				// TutorialArrow; slow motion is on by default.
				var t = Add<TutorialTrigger>(Box("Trigger-" + arrow, area.transform, "Untagged", 0f, z, lane));
				t.arrows = tutorialUI.Find(arrow).gameObject;
				t.animationName = "TutorialArrow";
				t.slowMo = slowMo;
			}
			void Restore(float z) { Add<TutorialTimeRestorer>(Box("TimeRestorer", area.transform, "Untagged", 0f, z, lane)); }
			Lesson("ArrowUp", 40f);
			Water(obstacles, 58f, 4f);
			Restore(66f);
			Lesson("ArrowDown", 90f);
			Fence("Beam", obstacles, 108f, 0.45f, 3f);
			Restore(114f);
			Lesson("ArrowLeft", 140f);
			Crate(obstacles, 0f, 158f);
			Restore(164f);
			Lesson("ArrowRight", 190f);
			Barrel(obstacles, 0f, 208f);
			Restore(214f);
			// The energy trigger at 236 comes just before the double-tap lesson at 240.
			Add<TutorialEnergy>(Box("Energy", area.transform, "Untagged", 0f, 236f, lane));
			Lesson("DoubleTap", 240f);
			Restore(262f);
			// a chest to pick up: a model named after its kind holding the trigger (reset brings back the model, not a taken trigger)
			var chest = Mesh("Iron Chest", obstacles, new Material("Iron Chest")).At(0f, 0f, 280f);
			Box("Trigger", chest.transform, "Chest", 0f, 0f, new Vector3(2f, 1.5f, 1.5f));
			// TutorialEnd at z 300, the same z as the level-end trigger below.
			Add<TutorialEnd>(Box("TutorialEnd", area.transform, "Untagged", 0f, 300f, lane));
			// the tutorial's level end: 10 m before it (z 290, where GameplayManager.Spawn stops holding sections back) chapter 0 completes: "Canal District", Chapter 1
			Add<LevelEndTrigger>(Obj("LevelEndTrigger", area.transform).At(0f, 0f, 300f));
			return tutorial;
		}

		// ---- windows -------------------------------------------------------------------------------------------

		static void BuildHud(MAWindowHUD hud, MAWindowPause pause) {
			var t = hud.transform;
			// Score, coins, quest, progress and action labels live on the HUD window itself.
			hud.scoreBG = Sprite("ScoreBG", t, "HUD-ScoreBG").transform;
			hud.scoreLabel = Label("Score", t, "0");
			hud.coinsBG = Sprite("CoinsBG", t, "HUD-CoinsBG").transform;
			hud.coinsLabel = Label("Coins", t, "0");
			hud.questLabel = Label("Quest", t);
			hud.progressLabel = Label("Progress", t);
			hud.actionLabel = Label("Action", t);
			hud.bloodOverlay = Comp<UIPanel>("BloodOverlay", t);
			// The blood overlay starts fully transparent.
			hud.bloodOverlay.alpha = 0f;
			Sprite("Blood", hud.bloodOverlay.transform, "HUD-Blood");
			// the chapter and chest banners play on their own timers, apart from the window's show/hide animations
			var banners = Obj("HUDBanners", t.parent.parent).transform;
			hud.chapterBox = Obj("ChapterBox", banners);
			Anim(hud.chapterBox, "New Chapter", 3f);
			hud.chapterLabel = Label("Chapter", hud.chapterBox.transform);
			hud.chapterNumberLabel = Label("ChapterNumber", hud.chapterBox.transform);
			hud.chapterBox.SetActive(false);
			hud.chestPickupBox = Comp<UIPanel>("ChestPickup", banners);
			Anim(hud.chestPickupBox.gameObject, "NewItem", 2.5f);
			hud.chestPickupName = Label("Name", hud.chestPickupBox.transform);
			hud.chestPickupRarity = Label("Rarity", hud.chestPickupBox.transform);
			hud.chestPickupPortrait = Sprite("Portrait", hud.chestPickupBox.transform, "");
			hud.chestPickupBox.gameObject.SetActive(false);
			hud.specialAttackAnchor = Comp<UIAnchor>("Special", t);
			Anim(hud.specialAttackAnchor.gameObject, "SpecialAttackFull", 1f);
			hud.specialPortrait = Sprite("Portrait", hud.specialAttackAnchor.transform, "");
			hud.meter = Sprite("Meter", hud.specialAttackAnchor.transform, "HUD-Meter");
			// The special-attack meter starts empty, and its full highlight is hidden.
			hud.meter.fillAmount = 0f;
			hud.specialHighlight = Sprite("Highlight", hud.specialAttackAnchor.transform, "HUD-MeterFull");
			hud.specialHighlight.gameObject.SetActive(false);
			// pause: time stops first, then the window changes (a hide at time scale 0 is immediate)
			var pauseButton = Button("Pause", t);
			// This component is added before the window change; the comment above relies on that
			// order.
			Add<UIButtonSetTimeScale>(pauseButton).newTimeScale = 0f;
			pauseButton.Go(pause);
		}

		static ChestUnlocker BuildChestUnlocker(Transform ui) {
			var u = Comp<ChestUnlocker>("ChestUnlocker", ui);
			u.atlas = atlas;
			// The unlock panel holds both clips; ChestUnlock, added first, is the default. The
			// panel is hidden until used.
			u.chestUnlocked = Comp<UIPanel>("UnlockPanel", u.transform);
			var p = u.chestUnlocked.transform;
			Anim(u.chestUnlocked.gameObject, Clip("ChestUnlock", 3f, WrapMode.Once), Clip("ChestUnlockOwned", 3f, WrapMode.Once));
			u.chestType = Label("ChestType", p);
			u.unlockInfo = Label("UnlockInfo", p);
			u.itemNameLabel = Label("ItemName", p);
			u.itemRarityLabel = Label("ItemRarity", p);
			u.itemPortrait = Sprite("ItemPortrait", p, "");
			u.goldAmountLabel = Label("GoldAmount", p);
			u.chestUnlocked.gameObject.SetActive(false);
			return u;
		}

		static MAPopupBox BuildPopup(Transform ui) {
			var box = Comp<MAPopupBox>("Popup", ui);
			var t = box.transform;
			box.body = Label("Body", t);
			// Yes, No and Ok are plain buttons with separate labels; the whole box starts hidden.
			box.yesButton = Button("Yes", t);
			box.noButton = Button("No", t);
			box.okButton = Button("Ok", t);
			box.yesLabel = Label("YesLabel", t, "Yes").gameObject;
			box.noLabel = Label("NoLabel", t, "No").gameObject;
			box.okLabel = Label("OkLabel", t, "OK").gameObject;
			box.gameObject.SetActive(false);
			return box;
		}

		static UICheckbox Checkbox(string name, Transform parent, Component receiver, string function, Transform radioRoot) {
			// A checkbox is a Button, with its sprite and collider, plus the check sprite; it
			// reports changes to the receiver's function.
			var go = Button(name, parent);
			var c = Add<UICheckbox>(go);
			c.checkSprite = Sprite("Check", go.transform, "Checkmark");
			c.eventReceiver = receiver.gameObject;
			c.functionName = function;
			c.radioButtonRoot = radioRoot;
			c.startsChecked = radioRoot == null; // the window checks the stored graphics level when it shows
			return c;
		}

		static UIScrollList List(string name, Transform parent) {
			var go = Obj(name, parent);
			var c = Add<BoxCollider>(go);
			// A 600×400 trigger collider for the scroll list's area.
			c.size = new Vector3(600f, 400f, 1f);
			c.isTrigger = true;
			return Add<UIScrollList>(go);
		}

		static ScoreItem BuildScoreItem(Transform parent, string name) {
			var s = Comp<ScoreItem>(name, parent);
			s.nameLabel = Label("Name", s.transform);
			s.scoreLabel = Label("Score", s.transform);
			return s;
		}

		static UIChest BuildChestItem() {
			// The chest item is a template under prefabs. Its slider thumb has a 60×60 collider
			// across a 300×60 track.
			var c = Comp<UIChest>("ChestItem", prefabs);
			var t = c.transform;
			c.portrait = Sprite("Portrait", t, "");
			c.title = Label("Title", t);
			c.stars = Label("Stars", t);
			var unlock = Obj("Unlock", t);
			var slider = Add<UISlider>(unlock);
			var thumb = Obj("Thumb", unlock.transform);
			Add<UISprite>(thumb).spriteName = "SwipeToUnlock";
			Add<BoxCollider>(thumb).size = new Vector3(60f, 60f, 1f);
			slider.thumb = thumb.transform;
			slider.fullSize = new Vector2(300f, 60f);
			Label("Hint", unlock.transform, "Swipe to unlock");
			c.slider = Add<UISliderSwipeToUnlock>(unlock);
			return c;
		}

		/// <summary>
		/// A holder for the list-item parts that Parts builds.
		/// </summary>
		class ItemParts {
			public UISprite portrait, border, bg;
			public UILabel title, stars, upgradeLabel;
			public Collider use, upgrade;
			public List<UISprite> levels = new List<UISprite>();
		}

		// what the hammer, armour and special-attack list items share
		static ItemParts Parts(Transform t) {
			var p = new ItemParts { bg = Sprite("Selected", t, "Armory-ItemSelected"), portrait = Sprite("Portrait", t, ""), border = Sprite("Border", t, "Armory-ItemFrame"),
				title = Label("Title", t), stars = Label("Stars", t) };
			// Five upgrade-level sprites, Level1–Level5, all starting as the empty bar.
			for (int i = 0; i < 5; i++) p.levels.Add(Sprite("Level" + (i + 1), t, "Armory-UpgradeBarEmpty"));
			// Button always adds a BoxCollider, so these colliders are BoxColliders.
			p.use = Button("Use", t).GetComponent<BoxCollider>();
			var up = Button("Upgrade", t);
			p.upgrade = up.GetComponent<BoxCollider>();
			p.upgradeLabel = Label("Label", up.transform);
			return p;
		}

		static void BuildArmory(MAWindowArmory armory, UIWindow startMenu, ChestUnlocker unlocker, UIChest chestPrefab) {
			var t = armory.transform;
			Label("Title", t, "Armory");
			armory.coinLabel = Label("Coins", t);
			armory.chestUnlocker = unlocker;
			armory.chestPrefab = chestPrefab;
			Button("Back", t).Go(startMenu);

			var w = Comp<UIWeapon>("HammerItem", prefabs);
			var wp = Parts(w.transform);
			(w.portrait, w.portraitBorder, w.bg, w.title, w.stars, w.upgradeButtonLabel, w.use, w.upgrade, w.levels) = (wp.portrait, wp.border, wp.bg, wp.title, wp.stars, wp.upgradeLabel, wp.use, wp.upgrade, wp.levels);
			w.rangeBar = new UIWeapon.ValueBar { currentValue = Sprite("Range", w.transform, "Armory-Bar"), upgradeValue = Sprite("RangeUpgrade", w.transform, "Armory-BarUpgrade") };
			w.luckBar = new UIWeapon.ValueBar { currentValue = Sprite("Luck", w.transform, "Armory-Bar"), upgradeValue = Sprite("LuckUpgrade", w.transform, "Armory-BarUpgrade") };
			armory.weaponPrefab = w;

			var a = Comp<UIArmor>("ArmorItem", prefabs);
			var ap = Parts(a.transform);
			(a.portrait, a.portraitBorder, a.bg, a.title, a.stars, a.upgradeButtonLabel, a.use, a.upgrade, a.levels) = (ap.portrait, ap.border, ap.bg, ap.title, ap.stars, ap.upgradeLabel, ap.use, ap.upgrade, ap.levels);
			a.healthBar = new UIArmor.ValueBar { currentValue = Sprite("Health", a.transform, "Armory-Bar"), upgradeValue = Sprite("HealthUpgrade", a.transform, "Armory-BarUpgrade") };
			a.jumpBar = new UIArmor.ValueBar { currentValue = Sprite("Jump", a.transform, "Armory-Bar"), upgradeValue = Sprite("JumpUpgrade", a.transform, "Armory-BarUpgrade") };
			armory.armorPrefab = a;

			var s = Comp<UISpecialAttack>("SpecialItem", prefabs);
			var sp = Parts(s.transform);
			(s.portrait, s.bg, s.title, s.upgradeButtonLabel, s.use, s.upgrade, s.levels) = (sp.portrait, sp.bg, sp.title, sp.upgradeLabel, sp.use, sp.upgrade, sp.levels);
			// The cast holds because Button added a BoxCollider.
			s.buttonCollider = (BoxCollider)sp.use;
			s.infoText = Label("Info", s.transform);
			s.energyBar = Sprite("Energy", s.transform, "Armory-Bar");
			armory.attackPrefab = s;

			// Headers are templates under the inactive prefabs root.
			GameObject Header(string name, string text) { var h = Obj(name, prefabs); Label("Label", h.transform, text); return h; }
			armory.hammerHeader = Header("HammerHeader", "Your hammers");
			armory.armorHeader = Header("ArmorHeader", "Your armours");
			armory.attackHeader = Header("AttackHeader", "Special attacks");

			var tabs = Comp<UITabManager>("Tabs", t);
			UITabArmory Tab(string tabName, string buttonName) {
				var tab = Comp<UITabArmory>(tabName, tabs.transform);
				tab.portrait = Sprite("Portrait", tab.transform, "");
				tab.scrollList = List("List", tab.transform);
				// Tab buttons go on the armory window itself, so they stay visible while their tab
				// is hidden.
				var b = Button(buttonName, t);
				var tb = Add<UITabButton>(b);
				tb.tabManager = tabs;
				tb.tab = tab;
				tab.tabButtonHighlight = Sprite("Highlight", b.transform, "Armory-TabHighlight").gameObject;
				return tab;
			}
			armory.hammerTab = Tab("HammerTab", "Hammers");
			armory.armorTab = Tab("ArmorTab", "Armours");
			armory.attackTab = Tab("SpecialTab", "Specials");
			armory.chestTab = Tab("ChestTab", "Chests");
			// Only the hammer tab starts shown with its highlight; the other three are hidden.
			tabs.defaultTab = armory.hammerTab;
			foreach (var other in new[] { armory.armorTab, armory.attackTab, armory.chestTab }) {
				other.gameObject.SetActive(false);
				other.tabButtonHighlight.SetActive(false);
			}
			// Finds the "Chests" button Tab made on the window; if that name changes, Find returns
			// null and the notification lands at the scene root.
			armory.notification = Comp<Notification>("Notification", t.Find("Chests"));
			armory.notification.value = Label("Value", armory.notification.transform);
		}

		static void BuildStore(MAWindowStore store, UIWindow startMenu, ChestUnlocker unlocker) {
			var t = store.transform;
			Label("Title", t, "Store");
			store.coinLabel = Label("Coins", t);
			store.errorLabel = Label("Error", t);
			store.chestUnlocker = unlocker;
			store.storeList = Obj("List", t);
			// Items are added in the order of the calls below.
			store.storeItems = new List<StoreItem>();
			// gold is bought after a confirmation; treasure chests straight through Unibill
			void Item(string name, string title, string id, string action, bool confirm) {
				var item = Comp<StoreItem>(name, store.storeList.transform);
				item.id = id;
				item.action = action;
				item.price = Label("Price", item.transform);
				Label("Title", item.transform, title);
				var buy = Button("Buy", item.transform);
				// Confirmed items ask "Buy <title>?", e.g. "Buy 5 000 gold?", then send Buy to the
				// item.
				if (confirm) {
					var m = Add<MAButtonMessageWithPopupBox>(buy);
					m.target = item.gameObject;
					m.functionName = "Buy";
					m.messageBoxBody = "Buy " + title + "?";
				} else {
					// Unconfirmed items use the purchase button with the item's id.
					Add<UIButtonBuyUnibillConsumable>(buy).unibillId = id;
				}
				store.storeItems.Add(item);
			}
			// Each call passes the item's id and its action name, e.g. "Buy5000".
			Item("Gold5000", "5 000 gold", "com.dallevex.hammerquest.gold5000", "Buy5000", true);
			Item("Gold25000", "25 000 gold", "com.dallevex.hammerquest.gold25000", "Buy25000", true);
			Item("Gold75000", "75 000 gold", "com.dallevex.hammerquest.gold75000", "Buy75000", true);
			Item("Gold150000", "150 000 gold", "com.dallevex.hammerquest.gold150000", "Buy150000", true);
			Item("Treasure", "Treasure Chest", "com.dallevex.hammerquest.treasurechest", "BuyTreasure", false);
			Item("Treasure5", "5 Treasure Chests", "com.dallevex.hammerquest.treasurechest5", "Buy5Treasure", false);
			// Back returns to the start menu.
			Button("Back", t).Go(startMenu);
		}
	}
}
