// Stand-in for Unity's UnityEngine: the player loop (scene load, life cycle, frames), Time, messages, Debug, Application, SystemInfo, plain and headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
	// Stand-in only: what Unity's player does around the scripts. All state is static.
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> comps = new List<Component>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> laterDestroys = new List<KeyValuePair<Object, float>>();
		internal static int hold;
		static bool dirty;

		// Unload, then build with the life cycle held back, then Awake/OnEnable for all active components in creation order.
		public static void LoadScene(Action build) {
			Unload();
			hold++;
			try { build(); } finally { hold--; }
			foreach (var c in comps.ToArray()) SyncComp(c);
		}

		public static void Unload() {
			foreach (var g in objects) {
				// Unlike a Unity scene unload, this sends no OnDisable or OnDestroy: components
				// are only marked dead and dropped from the lists.
				g.destroyed = true;
				foreach (var c in g.comps) { c.destroyed = true; c.live = false; }
			}
			objects.Clear();
			comps.Clear();
			pendingStart.Clear();
			laterDestroys.Clear();
			Coroutine.all.Clear();
			Physics.Reset();
			Input.Clear();
			// Unity keeps Time.time, realtimeSinceStartup and frameCount running across scene
			// loads and resets only timeSinceLevelLoad. Here every load starts each clock from
			// zero.
			Time.Reset();
			RenderSettings.Reset();
			AudioListener.volume = 1f;
			Application.targetFrameRate = -1;
		}

		public static void RunSeconds(float seconds) { Step(Mathf.RoundToInt(seconds * 50f)); }

		public static void Step(int frames = 1) {
			for (int i = 0; i < frames; i++) Frame();
		}

		static void Frame() {
			Time.BeginFrame();
			RunStarts();
			if (Time.timeScale > 0f) {
				foreach (var m in Scripts()) if (m.started) Msg.Call(m, m.Life.fixedUpdate, null);
				Physics.Simulate(Time.deltaTime);
			}
			RunStarts();
			foreach (var m in Scripts()) if (m.started) Msg.Call(m, m.Life.update, null);
			Coroutine.Run(false);
			foreach (var a in comps.OfType<Animation>().ToArray()) if (a.live) a.Advance(Time.deltaTime);
			foreach (var m in Scripts()) if (m.started) Msg.Call(m, m.Life.lateUpdate, null);
			Coroutine.Run(true);
			foreach (var d in laterDestroys.Where(p => p.Value <= Time.time).ToList()) { laterDestroys.Remove(d); Destroy(d.Key); }
			if (dirty) { dirty = false; comps.RemoveAll(c => c.destroyed); objects.RemoveAll(g => g.destroyed); }
			Input.EndFrame();
		}

		// Live scripts, in creation order, checked again right before each call.
		static IEnumerable<MonoBehaviour> Scripts() {
			foreach (var c in comps.ToArray()) if (c.live && c is MonoBehaviour m) yield return m;
		}

		static void RunStarts() {
			while (pendingStart.Count > 0) {
				var list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (var m in list)
					if (m.live && !m.started) { m.started = true; Msg.Call(m, m.Life.start, null); }
			}
		}

		// SendMessage(DontRequireReceiver) to every active GameObject, e.g. OnApplicationPause.
		public static void Broadcast(string methodName, object value) {
			foreach (var g in objects.ToArray()) if (!g.destroyed) Msg.Send(g, methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		internal static Component Create(Type type, GameObject g) {
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.comps.Add(c);
			comps.Add(c);
			return c;
		}

		internal static IEnumerable<Object> Find(Type type) {
			return comps.Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.go.activeInHierarchy);
		}

		// Brings one component's Awake/OnEnable/OnDisable in line with its object's activity and its enabled flag.
		internal static void SyncComp(Component c) {
			if (hold > 0 || c.destroyed) return;
			if (!c.awoken && c.go.activeInHierarchy) { c.awoken = true; c.EngineAwake(); }
			bool want = !c.destroyed && c.awoken && c.Enabled && c.go.activeInHierarchy;
			if (want && !c.live) { c.live = true; c.EngineEnable(); }
			else if (!want && c.live) { c.live = false; c.EngineDisable(); }
		}

		// After an activation change of g: wake, enable or disable what lies under it; coroutines stop on inactive objects.
		internal static void Sync(GameObject g) {
			if (hold > 0 || g.destroyed) return;
			bool active = g.activeInHierarchy;
			foreach (var c in g.comps.ToArray()) {
				SyncComp(c);
				if (!active && c is MonoBehaviour m) m.StopAllCoroutines();
			}
			foreach (var k in g.transform.kids.ToArray()) Sync(k.go);
		}

		internal static void DestroyLater(Object o, float when) { laterDestroys.Add(new KeyValuePair<Object, float>(o, when)); }

		/// <summary>
		/// Destruction takes effect at once here, so the object compares equal to null straight
		/// away. Unity's Object.Destroy delays it until after the current Update loop.
		/// </summary>
		internal static void Destroy(Object o) {
			if (o == null) return;
			dirty = true;
			if (o is GameObject g) {
				g.transform.par?.kids.Remove(g.transform);
				g.transform.par = null;
				Kill(g);
			} else if (o is Component c && !(c is Transform)) {
				c.go.comps.Remove(c);
				End(c);
			} else o.destroyed = true;
		}

		static void Kill(GameObject g) {
			foreach (var c in g.comps.ToArray()) End(c);
			foreach (var k in g.transform.kids.ToArray()) Kill(k.go);
			g.destroyed = true;
		}

		static void End(Component c) {
			if (c.live) { c.live = false; c.EngineDisable(); }
			if (c is MonoBehaviour m) m.StopAllCoroutines();
			c.EngineDestroy();
			c.destroyed = true;
		}
	}

	public static class Time {
		/// <summary>
		/// Every frame here lasts exactly 0.02 s and runs one FixedUpdate while timeScale is above
		/// zero. In Unity, deltaTime follows the real frame time, and FixedUpdate runs as many
		/// times as fixedDeltaTime fits into the elapsed scaled time, which may be zero or several
		/// times a frame.
		/// </summary>
		const float Frame = 0.02f;
		static float scale = 1f;
		public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
		public static float deltaTime { get; private set; } = Frame;
		public static float unscaledDeltaTime { get { return Frame; } }
		public static float fixedDeltaTime { get { return Frame; } }
		static double now, sinceLoad, real;
		public static float time { get { return (float)now; } }
		public static float timeSinceLevelLoad { get { return (float)sinceLoad; } }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static int frameCount { get; private set; }

		internal static void BeginFrame() {
			frameCount++;
			deltaTime = Frame * scale;
			now += deltaTime;
			sinceLoad += deltaTime;
			real += Frame;
		}
		// a new start of the player: every clock from zero
		internal static void Reset() { scale = 1f; deltaTime = Frame; now = sinceLoad = real = 0; frameCount = 0; }
	}

	// Finds and calls script messages by name: private too, also declared in base classes; cached per type.
	static class Msg {
		internal sealed class Handler { internal MethodInfo mi; internal Type param; internal bool routine; }
		internal sealed class Life { internal Handler awake, onEnable, onDisable, onDestroy, start, update, fixedUpdate, lateUpdate; }

		static readonly Dictionary<(Type, string), Handler> cache = new Dictionary<(Type, string), Handler>();
		static readonly Dictionary<Type, Life> lives = new Dictionary<Type, Life>();

		internal static Handler Find(Type type, string name) {
			if (cache.TryGetValue((type, name), out var h)) return h;
			for (var t = type; h == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					var ps = mi.GetParameters();
					if (mi.Name != name || ps.Length > 1 || mi.IsGenericMethodDefinition || (h != null && h.param != null)) continue;
					h = new Handler { mi = mi, param = ps.Length == 1 ? ps[0].ParameterType : null, routine = typeof(IEnumerator).IsAssignableFrom(mi.ReturnType) };
				}
			return cache[(type, name)] = h;
		}

		internal static Life LifeOf(Type t) {
			if (lives.TryGetValue(t, out var l)) return l;
			Func<string, Handler> f = n => { var h = Find(t, n); return h != null && h.param == null ? h : null; };
			return lives[t] = new Life {
				awake = f("Awake"), onEnable = f("OnEnable"), onDisable = f("OnDisable"), onDestroy = f("OnDestroy"),
				start = f("Start"), update = f("Update"), fixedUpdate = f("FixedUpdate"), lateUpdate = f("LateUpdate")
			};
		}

		internal static object Convert(object value, Type type) {
			if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value)) return value;
			return type.IsEnum ? Enum.ToObject(type, value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		// Calls a handler as Unity does: exceptions are logged, a returned IEnumerator runs as a coroutine.
		internal static void Call(MonoBehaviour m, Handler h, object value) {
			if (h == null || m.destroyed) return;
			try {
				var r = h.mi.Invoke(m, h.param == null ? null : new[] { Convert(value, h.param) });
				if (h.routine && r is IEnumerator e) m.StartCoroutine(e);
			} catch (TargetInvocationException x) { Debug.LogException(x.InnerException ?? x); }
			catch (Exception x) { Debug.LogError("Failed to call function " + h.mi.Name + " of class " + m.GetType().Name + ": " + x.Message); }
		}

		// SendMessage: every script on an active object that has the method, enabled or not.
		internal static bool Send(GameObject g, string name, object value, SendMessageOptions options) {
			bool got = false;
			if (g.activeInHierarchy)
				foreach (var c in g.comps.ToArray())
					if (c is MonoBehaviour m && !m.destroyed) {
						var h = Find(m.GetType(), name);
						if (h != null) { got = true; Call(m, h, value); }
					}
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver! (" + g.name + ")");
			return got;
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public static class Application {
		public static int targetFrameRate = -1;
		public static bool isPlaying { get { return true; } }
	}

	public static class SystemInfo {
		static string id;
		// Stand-in: settable by the host and tests; by default a stable id made from the machine name.
		public static string deviceUniqueIdentifier {
			get { return id ?? (id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant()); }
			set { id = value; }
		}
	}
}
