// Host: stands in for Unity's player loop and a phone's touch screen. HostCommands loads the scene, runs frames, turns typed
// commands into touches, clicks and app pauses, and prints the screen as text. The tests use it too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Dallevex.NGUIExtensions;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace HammerQuest.Host {
	/// <summary>
	/// Keeps no state between commands except Quit. Most input commands run at least one frame
	/// after acting, so the next screen already shows the result; type and tilt run none.
	/// </summary>
	public class HostCommands {
		/// <summary>
		/// Numbers parse and print with '.' on any machine: "0.5" parses, "0,5" is refused.
		/// </summary>
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		/// <summary>
		/// Colliders with these tags are listed under "ahead"; a collider whose parent is tagged
		/// Fence also counts.
		/// </summary>
		static readonly string[] AheadTags = { "Crate", "Barrel", "Fence", "Water", "Chest", "LevelEnd" };
		/// <summary>
		/// Every synthetic touch starts here, so a swipe up ends at (480, 420).
		/// </summary>
		static readonly Vector2 TouchStart = new Vector2(480f, 320f);

		public HostSettings Settings { get; private set; }
		public bool Quit { get; private set; }

		public HostCommands(HostSettings settings) {
			Settings = settings;
			PlayerPrefs.FilePath = settings.PrefsFile;
			PlayerPrefs.Reset();
			// The seed is set before the scene is built, so the same seed repeats the random draws
			// made while building and running.
			Random.InitState(settings.Seed);
			Engine.LoadScene(() => SceneBuilder.Build(settings));
			Engine.Step(); // the first frame: Start runs and the first window shows
		}

		// Runs one command line; returns its output ("" when it has none, "error: ..." when refused).
		public string Run(string line) {
			// Splits into at most three parts: the command, one argument and the whole rest. So
			// "type Panel/Name hello world" types "hello world"; a null line counts as empty.
			var parts = (line ?? "").Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return "";
			// A missing argument stays null, and each handler refuses it: TryFloat fails and
			// FindActive returns null.
			string arg = parts.Length > 1 ? parts[1] : null;
			try {
				// Only the command word ignores case; paths and swipe directions are matched
				// exactly.
				switch (parts[0].ToLowerInvariant()) {
					case "wait": return Wait(arg);
					case "tap": return Tap(arg);
					case "type": return TypeText(arg, parts.Length > 2 ? parts[2] : "");
					case "swipe": return Swipe(arg);
					case "doubletap":
						Touch(TouchPhase.Began, TouchStart, 2);
						Touch(TouchPhase.Ended, TouchStart, 2);
						return "";
					case "tilt":
						if (!TryFloat(arg, out float x)) return "error: tilt X (a number)";
						// Only x is set, y and z become 0, and no frame runs until a later command
						// steps.
						Input.SetAcceleration(new Vector3(x, 0f, 0f));
						return "";
					case "drag": return Drag(arg);
					case "pause":
					case "resume":
						// One broadcast serves both: true for pause, false for resume, then one
						// frame.
						Engine.Broadcast("OnApplicationPause", parts[0].ToLowerInvariant() == "pause");
						Engine.Step();
						return "";
					case "screen": return Screen();
					case "quit":
						End();
						return "bye";
					default: return "error: unknown command '" + parts[0] + "' (wait, tap, type, swipe, doubletap, tilt, drag, pause, resume, screen, quit)";
				}
			} catch (Exception e) {
				return "error: " + e.GetType().Name + ": " + e.Message;
			}
		}

		// Saves PlayerPrefs; the session is over.
		public void End() {
			PlayerPrefs.Save();
			Quit = true;
		}

		/// <summary>
		/// Null fails, so a missing argument is refused like a malformed one.
		/// </summary>
		static bool TryFloat(string s, out float f) { return float.TryParse(s, NumberStyles.Float, Inv, out f); }

		static string Wait(string arg) {
			if (!TryFloat(arg, out float seconds) || seconds < 0f) return "error: wait SECONDS";
			Engine.RunSeconds(seconds);
			return "";
		}

		/// <summary>
		/// Refuses, in order: no active match, no enabled BoxCollider, and an active popup blocker.
		/// Otherwise it sends OnClick to every script on the object and runs one frame.
		/// </summary>
		string Tap(string path) {
			var go = FindActive(path);
			if (go == null) return "error: nothing active at '" + path + "'";
			var collider = go.GetComponent<BoxCollider>();
			if (collider == null || !collider.enabled) return "error: '" + Path(go.transform) + "' is not an enabled button";
			var blocker = PopupManager.Instance != null ? PopupManager.Instance.blocker : null;
			if (blocker != null && blocker.activeInHierarchy) return "error: blocked while the window changes";
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Engine.Step();
			return "";
		}

		/// <summary>
		/// Sets the text directly without a frame, so scripts see it on the next step; with no text
		/// part the label is emptied.
		/// </summary>
		string TypeText(string path, string text) {
			var go = FindActive(path);
			var label = go != null ? go.GetComponent<UILabel>() : null;
			if (label == null) return "error: no active label at '" + path + "'";
			label.text = text;
			return "";
		}

		// a finger down, moved 100 px the next frame, lifted the frame after
		string Swipe(string dir) {
			// Directions must be lowercase: "Up" is refused.
			Vector2 d;
			switch (dir) {
				case "up": d = new Vector2(0f, 100f); break;
				case "down": d = new Vector2(0f, -100f); break;
				case "left": d = new Vector2(-100f, 0f); break;
				case "right": d = new Vector2(100f, 0f); break;
				default: return "error: swipe up|down|left|right";
			}
			Touch(TouchPhase.Began, TouchStart, 1);
			Touch(TouchPhase.Moved, TouchStart + d, 1, d);
			Touch(TouchPhase.Ended, TouchStart + d, 1);
			return "";
		}

		/// <summary>
		/// Each call replaces the touches with a single finger 0 and runs one frame; deltaTime is
		/// the previous frame's unscaled delta.
		/// </summary>
		static void Touch(TouchPhase phase, Vector2 position, int taps, Vector2 delta = default(Vector2)) {
			Input.SetTouches(new Touch { fingerId = 0, position = position, deltaPosition = delta, deltaTime = Time.unscaledDeltaTime, phase = phase, tapCount = taps });
			Engine.Step();
		}

		// press the slider's thumb, slide it to the end, hold a frame, let go
		string Drag(string path) {
			var go = FindActive(path);
			// GetComponentInChildren lets PATH name the slider or a parent of it; with no thumb,
			// presses go to the slider object.
			var slider = go != null ? go.GetComponentInChildren<UISlider>() : null;
			if (slider == null) return "error: no active slider at '" + path + "'";
			var thumb = slider.thumb != null ? slider.thumb.gameObject : slider.gameObject;
			thumb.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			slider.sliderValue = 1f;
			Engine.Step();
			// Checked again because the frame may have destroyed the thumb, and Unity's null test
			// is true for destroyed objects.
			if (thumb != null) thumb.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			Engine.Step();
			return "";
		}

		// The active object whose hierarchy path ends with PATH; else the first whose path holds PATH's names in order, ending alike.
		public static GameObject FindActive(string path) {
			if (string.IsNullOrEmpty(path)) return null;
			// Outer slashes are ignored, so "/Main/Play/" means "Main/Play".
			var want = path.Trim('/').Split('/');
			// Distinct, because an object is listed once per component.
			var all = Object.FindObjectsOfType(typeof(Component)).Cast<Component>().Select(c => c.gameObject).Distinct().ToList();
			var names = all.Select(g => Path(g.transform).Split('/')).ToList();
			for (int i = 0; i < all.Count; i++)
				if (names[i].Length >= want.Length && names[i].Skip(names[i].Length - want.Length).SequenceEqual(want)) return all[i];
			for (int i = 0; i < all.Count; i++) {
				var n = names[i];
				if (n[n.Length - 1] != want[want.Length - 1]) continue;
				int k = 0;
				// Greedy: each name equal to the next wanted one advances k, so other names may
				// lie between the wanted ones.
				foreach (var part in n) if (k < want.Length && part == want[k]) k++;
				if (k == want.Length) return all[i];
			}
			return null;
		}

		public static string Path(Transform t) {
			var names = new List<string>();
			for (; t != null; t = t.parent) names.Insert(0, t.name);
			return string.Join("/", names);
		}

		// path below root: in a scroll list from the item on, else at most its last two names
		static string Short(Transform t, Transform root) {
			var names = new List<string>();
			for (var p = t; p != null && p != root; p = p.parent) names.Insert(0, p.name);
			int grid = names.LastIndexOf("ScrollGrid");
			if (names.Count == 0) return t.name;
			return string.Join("/", grid >= 0 ? names.Skip(grid + 1) : names.Skip(Math.Max(0, names.Count - 2)));
		}

		/// <summary>
		/// Prints at most two decimals, and anything under 0.005 in size prints as 0: 1.234 gives
		/// "1.23", -0.004 gives "0", 3 gives "3".
		/// </summary>
		static string F(float f) { return (Mathf.Abs(f) < 0.005f ? 0f : f).ToString("0.##", Inv); }

		static string Check(UICheckbox c) { return c == null ? "" : c.isChecked ? "[x]" : "[ ]"; }

		/// <summary>
		/// Looks for OnClick on every script by reflection, public or not, as Tap's SendMessage
		/// also reaches non-public methods.
		/// </summary>
		static bool HasClick(GameObject g) {
			return g.GetComponents<MonoBehaviour>().Any(m => m.GetType().GetMethod("OnClick",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null);
		}

		// what a player sees: windows with their labels, sprites and buttons, popups and overlays, and in a run the player and what lies ahead
		public string Screen() {
			// Order: active windows except ChestUnlocker, then active overlays beside the
			// WindowManager, then the run while one is going.
			var sb = new StringBuilder();
			sb.AppendLine("time " + F(Time.time) + "s, timeScale " + F(Time.timeScale));
			foreach (var w in Object.FindObjectsOfType<UIWindow>()) {
				if (w is ChestUnlocker) continue;
				sb.AppendLine("[" + w.name + "]");
				Describe(sb, w.transform);
			}
			// what lies over the windows: popup, banners, unlock panel, received item, count-down, tutorial arrows, blocker
			var windows = WindowManager.Instance;
			if (windows != null && windows.transform.parent != null) {
				foreach (Transform overlay in windows.transform.parent) {
					if (overlay == windows.transform || !overlay.gameObject.activeInHierarchy) continue;
					var lines = new StringBuilder();
					Describe(lines, overlay);
					// The lines already end in a newline. An overlay with nothing to describe
					// still shows by name when it has a BoxCollider.
					if (lines.Length > 0) sb.Append("(" + overlay.name + ")" + Environment.NewLine + lines);
					else if (overlay.GetComponent<BoxCollider>() != null) sb.AppendLine("(" + overlay.name + ")");
				}
			}
			var gm = GameplayManager.Instance;
			if (gm != null && gm.IsRunning) RunState(sb, gm);
			return sb.ToString().TrimEnd();
		}

		/// <summary>
		/// Writes up to three lines (labels, sprites, buttons) and leaves out empty groups; labels
		/// appear as short path="text".
		/// </summary>
		static void Describe(StringBuilder sb, Transform root) {
			var labels = root.GetComponentsInChildren<UILabel>().Select(l => Short(l.transform, root) + "=\"" + l.text + "\"").ToList();
			var sprites = new List<string>();
			// Skips sprites that have a collider (listed as buttons), have no sprite name, or sit
			// directly under a checkbox (shown as [x] instead).
			foreach (var s in root.GetComponentsInChildren<UISprite>().Where(s => s.GetComponent<BoxCollider>() == null && !string.IsNullOrEmpty(s.spriteName)
					&& (s.transform.parent == null || s.transform.parent.GetComponent<UICheckbox>() == null))) {
				string text = s.spriteName + (s.fillAmount < 1f ? " " + F(s.fillAmount) : "") + (s.alpha < 1f ? " alpha " + F(s.alpha) : "");
				var last = sprites.Count > 0 ? sprites[sprites.Count - 1] : null;
				// Merges only consecutive equals: "coin", "coin" gives "coin x2"; a third finds
				// "coin x2", parses the 2 after "coin x" and writes "coin x3".
				if (last != null && (last == text || last.StartsWith(text + " x"))) sprites[sprites.Count - 1] = text + " x" + (last == text ? 2 : int.Parse(last.Substring(text.Length + 2)) + 1);
				else sprites.Add(text);
			}
			var panels = root.GetComponentsInChildren<UIPanel>().Where(p => p.alpha < 1f).Select(p => p.name + " alpha " + F(p.alpha)).ToList();
			// A button is a BoxCollider object with an OnClick script; "(off)" marks a disabled
			// collider, as in "Sound(off)[x]".
			var buttons = root.GetComponentsInChildren<Transform>().Where(t => t.GetComponent<BoxCollider>() != null && HasClick(t.gameObject))
				.Select(t => Short(t, root) + (t.GetComponent<BoxCollider>().enabled ? "" : "(off)") + Check(t.GetComponent<UICheckbox>())).ToList();
			if (labels.Count > 0) sb.AppendLine("  labels: " + string.Join(" | ", labels));
			if (sprites.Count + panels.Count > 0) sb.AppendLine("  sprites: " + string.Join(", ", sprites.Concat(panels)));
			if (buttons.Count > 0) sb.AppendLine("  buttons: " + string.Join(" ", buttons));
		}

		/// <summary>
		/// Uses the Player, SpawnManager, CurvedShaderController and SoundManager instances without
		/// null checks; called through Run, a missing one comes back as an error line.
		/// </summary>
		static void RunState(StringBuilder sb, GameplayManager gm) {
			var p = Player.Instance;
			var cc = p.GetComponent<CharacterController>();
			var pos = p.transform.position;
			var level = SpawnManager.Instance.GetCurrentLevel();
			// Chapter is 1-based, or 0 with no chapter; anim joins the enabled animation states
			// with '+'.
			sb.AppendLine("run: " + p.charState + " z " + F(pos.z) + " x " + F(pos.x) + " y " + F(pos.y) + (cc.isGrounded ? " grounded" : " in air") + (p.shield.activeSelf ? " shield" : "")
				+ " height " + F(cc.height) + " speed " + F(p.movementSpeed.runSpeed) + " chapter " + (gm.chapter != null ? gm.chapter.ChapterNumber + 1 : 0)
				+ (level != null ? " (" + level.Name + ")" : "") + " score " + gm.PlayerScore + " coins " + gm.Coins
				+ " anim " + string.Join("+", p.animation.Cast<AnimationState>().Where(a => a.enabled).Select(a => a.name)) + (p.hammerCollider.gameObject.activeSelf ? " hammer out" : ""));
			var ahead = new List<(float dist, string text)>();
			foreach (var c in Object.FindObjectsOfType<Collider>()) {
				if (!c.enabled) continue;
				var t = c.transform;
				// A collider counts by its own listed tag, or by a parent tagged Fence, and then
				// the fence gives the name.
				var tagged = AheadTags.Contains(t.tag) ? t : t.parent != null && t.parent.tag == "Fence" ? t.parent : null;
				if (tagged == null) continue;
				var b = c.bounds;
				// Distance runs from the player's z to the collider's near edge. With the player
				// at z 10: bounds 12..14 give 2m; 8..11 give -2, kept and shown as 0m; 5..9 are
				// dropped; a near edge beyond z 70 is too far.
				float dist = b.min.z - pos.z;
				if (b.max.z < pos.z || dist > 60f) continue;
				string name = tagged.tag == "Chest" && t.parent != null ? t.parent.name : tagged.name;
				ahead.Add((dist, name + " (" + tagged.tag + ") " + F(Mathf.Max(0f, dist)) + "m x " + F(b.min.x) + ".." + F(b.max.x) + " y " + F(b.min.y) + ".." + F(b.max.y)));
			}
			// Sorted nearest first; an object with several enabled colliders appears once per
			// collider.
			sb.AppendLine("ahead: " + (ahead.Count == 0 ? "nothing" : string.Join("; ", ahead.OrderBy(a => a.dist).Select(a => a.text))));
			// the spawned sections standing now (SpawnStructure/Levels/level/pool/clone), by where they stand
			var pieces = Object.FindObjectsOfType<Deactivator>().Select(d => d.transform).Where(t => t.parent.name != "Environments" && t.parent.parent != null && t.parent.parent.parent != null && t.parent.parent.parent.name == "Levels")
				.OrderBy(t => t.position.z).Select(t => t.name + " z " + F(t.position.z) + (Mathf.Abs(t.localEulerAngles.y - 180f) < 1f ? " turned" : "")).ToList();
			sb.AppendLine("sections: " + (pieces.Count == 0 ? "none" : string.Join("; ", pieces)));
			// effects, coins and gems out now (SpawnStructure/Etc/etc/item/clone; chests are listed ahead)
			var loose = Object.FindObjectsOfType<Deactivator>().Select(d => d.transform).Where(t => t.parent.parent != null && t.parent.parent.name == "etc" && !t.name.Contains("Chest"))
				.Select(t => t.name + " z " + F(t.position.z) + " y " + F(t.position.y)).ToList();
			if (loose.Count > 0) sb.AppendLine("out: " + string.Join("; ", loose));
			// colours, curved offset (as the controller set it and as the shader got it), coin multiplier, fps counter, frame rate, footsteps, smash sound
			Color fog = RenderSettings.fogColor, amb = RenderSettings.ambientLight;
			var curved = CurvedShaderController.Instance;
			// Zero when there are no materials. Offsets print times 1000, so 0.0004 shows as 0.4
			// instead of rounding to 0.
			Vector4 q = curved.Materials.Length > 0 ? curved.Materials[0].GetVector("_QOffset") : Vector4.zero;
			var debug = Object.FindObjectOfType<DebugManager>();
			sb.AppendLine("world: fog " + F(fog.r) + "," + F(fog.g) + "," + F(fog.b) + " ambient " + F(amb.r) + "," + F(amb.g) + "," + F(amb.b)
				+ " offset " + F(curved.Offset.x * 1000f) + "," + F(curved.Offset.y * 1000f) + " shader " + F(q.x * 1000f) + "," + F(q.y * 1000f) + " (x1000) coins x" + gm.CoinMultiplier
				+ " fps " + (debug != null && debug.fpsCounter.activeSelf ? "shown" : "hidden") + " frame rate " + Application.targetFrameRate
				+ " steps " + (p.audio.isPlaying && p.audio.clip != null ? p.audio.clip.name : "quiet") + (SoundManager.Instance.smashSound.isPlaying ? " smash sound" : ""));
			// environment props from 10 m behind to 60 m ahead: water scroll, moving props, animated obstacles (clip time and speed)
			var props = new List<(float dist, string text)>();
			foreach (var w in Object.FindObjectsOfType<Water>()) {
				var uv = w.renderer.materials[w.materialIndex].GetTextureOffset(w.textureName);
				props.Add((w.transform.position.z - pos.z, w.name + " uv " + F(uv.x) + "," + F(uv.y)));
			}
			foreach (var m in Object.FindObjectsOfType<Movement>()) props.Add((m.transform.position.z - pos.z, m.name + " z " + F(m.transform.position.z)));
			foreach (var o in Object.FindObjectsOfType<AnimatedObstacle>()) {
				var st = o.animation["clip"];
				// "moving" only for positive speed; zero or reversed speed shows "still"; with no
				// state named "clip" only the name shows.
				props.Add((o.transform.position.z - pos.z, o.name + (st == null ? "" : (st.speed > 0f ? " moving" : " still") + " t " + F(st.time))));
			}
			// Keeps origins strictly between 10 m behind and 60 m ahead: with the player at z 50,
			// water at 45 (-5) stays and water at 38 (-12) is dropped.
			props = props.Where(pr => pr.dist > -10f && pr.dist < 60f).OrderBy(pr => pr.dist).ToList();
			sb.AppendLine("props: " + (props.Count == 0 ? "none" : string.Join("; ", props.Select(pr => pr.text + " (" + F(pr.dist) + "m)"))));
		}
	}
}
