// Stand-in for Unity's UnityEngine: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, Instantiate/Destroy, plain and headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t, Type t1) : this(t) { m_Type1 = t1; }
		public RequireComponent(Type t, Type t1, Type t2) : this(t, t1) { m_Type2 = t2; }
	}

	public class UnityException : Exception {
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception inner) : base(message, inner) { }
	}

	public class Object {
		static int nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] readonly int id = ++nextId;
		string objName = "";

		public string name {
			get { return this is Component c ? c.gameObject.objName : objName; }
			set { if (this is Component c) c.gameObject.objName = value; else objName = value; }
		}
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }
		public override int GetHashCode() { return id; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void Destroy(Object obj, float t) { if (t > 0f) Engine.DestroyLater(obj, Time.time + t); else Engine.Destroy(obj); }

		public static Object FindObjectOfType(Type type) { return Engine.Find(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return Engine.Find(typeof(T)).OfType<T>().FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type) { return Engine.Find(type).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Find(typeof(T)).OfType<T>().ToArray(); }
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) {
			// Only the constructor runs here, whereas Unity's CreateInstance also calls the new
			// object's Awake and OnEnable.
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = type.Name;
			return so;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true;
		readonly Transform tf;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			tf = new Transform { go = this };
			comps.Add(tf);
			Engine.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return tf; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy {
			get {
				for (var t = tf; t != null; t = t.par) if (!t.go.self) return false;
				return !destroyed;
			}
		}
		public void SetActive(bool value) {
			if (self == value) return;
			self = value;
			Engine.Sync(this);
		}
		/// <summary>
		/// Any string is compared as given here, so an unknown tag just gives false, whereas Unity
		/// reports an error for a tag that is not defined in its tag list.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			if (type == typeof(Transform)) return tf;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			var c = Engine.Create(type, this);
			Engine.SyncComp(c);
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return comps.FirstOrDefault(c => c.GetType().Name == type); }
		public Component[] GetComponents(Type type) { return comps.Where(type.IsInstanceOfType).ToArray(); }
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }

		public Component GetComponentInChildren(Type type) { return Walk(this, false).SelectMany(g => g.comps).FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) {
			return Walk(this, includeInactive).SelectMany(g => g.comps).Where(type.IsInstanceOfType).ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			return Walk(this, includeInactive).SelectMany(g => g.comps).OfType<T>().ToArray();
		}
		public Component GetComponentInParent(Type type) {
			for (var t = tf; t != null; t = t.par) {
				var c = t.go.activeInHierarchy ? t.go.GetComponent(type) : null;
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		// Depth first, self first; inactive objects (and what lies under them) only when asked.
		internal static IEnumerable<GameObject> Walk(GameObject g, bool includeInactive) {
			if (!includeInactive && !g.activeInHierarchy) yield break;
			yield return g;
			foreach (var c in g.tf.kids.ToArray())
				foreach (var d in Walk(c.go, includeInactive)) yield return d;
		}

		public void SendMessage(string methodName) { Msg.Send(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Msg.Send(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Msg.Send(this, methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { Msg.Send(this, methodName, null, options); }
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
			bool got = false;
			foreach (var g in Walk(this, false).ToList()) got |= Msg.Send(g, methodName, value, SendMessageOptions.DontRequireReceiver);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// Unity 4 shortcuts.
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, live;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }

		internal virtual bool Enabled { get { return true; } }
		internal virtual void EngineAwake() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineDestroy() { }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return go.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { go.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { go.BroadcastMessage(methodName, value, options); }

		public Animation animation { get { return go.animation; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Renderer renderer { get { return go.renderer; } }
		public Camera camera { get { return go.camera; } }
		public AudioSource audio { get { return go.audio; } }
		public Collider collider { get { return go.collider; } }
		public Light light { get { return go.light; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }
	}

	public class Behaviour : Component {
		[NonSerialized] internal bool on = true;
		public bool enabled {
			get { return on; }
			set { if (on == value) return; on = value; Engine.SyncComp(this); }
		}
		internal override bool Enabled { get { return on; } }
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool started;
		[NonSerialized] Msg.Life life;
		internal Msg.Life Life { get { return life ?? (life = Msg.LifeOf(GetType())); } }

		internal override void EngineAwake() { Msg.Call(this, Life.awake, null); }
		internal override void EngineEnable() {
			Msg.Call(this, Life.onEnable, null);
			if (!started) Engine.pendingStart.Add(this);
		}
		internal override void EngineDisable() { Msg.Call(this, Life.onDisable, null); }
		internal override void EngineDestroy() { if (awoken) Msg.Call(this, Life.onDestroy, null); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			var h = Msg.Find(GetType(), methodName);
			if (h == null || !h.routine) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var args = h.param == null ? null : new[] { Msg.Convert(value, h.param) };
			return Coroutine.Start(this, (IEnumerator)h.mi.Invoke(this, args), methodName);
		}
		public void StopCoroutine(IEnumerator routine) { Coroutine.Stop(this, c => c.routine == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutine.Stop(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Coroutine.Stop(this, c => c.method == methodName); }
		public void StopAllCoroutines() { Coroutine.Stop(this, c => true); }
	}

	// Instantiate: deep copy of a hierarchy; references inside it point at the copies.
	static class Cloner {
		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original is Component oc ? oc.gameObject : original as GameObject;
			// Anything that is neither a GameObject nor a Component, such as a ScriptableObject,
			// is copied member by member here, so its list, array and class fields still point at
			// the original's. Unity's Instantiate serializes it instead, giving the copy its own
			// lists and arrays.
			if (src == null) { var copy = (Object)CloneShallow(original); copy.name = original.name + "(Clone)"; return copy; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Engine.hold++;
			GameObject root;
			try {
				root = Build(src, null, map);
				root.name = src.name + "(Clone)";
				root.transform.localPosition = pos ?? src.transform.position;
				root.transform.localRotation = rot ?? src.transform.rotation;
				foreach (var pair in map.ToList())
					if (pair.Key is Component s && !(s is Transform)) CopyFields(s, pair.Value, s.GetType(), map);
			} finally { Engine.hold--; }
			Engine.Sync(root);
			return original is Component ? (Object)map[original] : root;
		}

		static object CloneShallow(object o) { return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null); }

		static GameObject Build(GameObject s, Transform parent, Dictionary<object, object> map) {
			var d = new GameObject(s.name) { tag = s.tag, layer = s.layer };
			d.self = s.self;
			map[s] = d;
			map[s.transform] = d.transform;
			d.transform.par = parent;
			parent?.kids.Add(d.transform);
			d.transform.localPosition = s.transform.localPosition;
			d.transform.localRotation = s.transform.localRotation;
			d.transform.localScale = s.transform.localScale;
			foreach (var c in s.comps)
				if (!(c is Transform)) {
					var n = Engine.Create(c.GetType(), d);
					if (c is Behaviour b) ((Behaviour)n).on = b.on;
					map[c] = n;
				}
			foreach (var k in s.transform.kids) Build(k.go, d.transform, map);
			return d;
		}

		static bool EngineBase(Type t) {
			return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}

		/// <summary>
		/// Here every instance field below the engine base types is copied, private and readonly
		/// ones included, unless it is [NonSerialized] or a delegate. Unity copies only serialized
		/// fields (public or [SerializeField], never readonly), so a private field gets the
		/// original's value here but keeps its initializer value under Unity.
		/// </summary>
		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map) {
			for (var t = type; !EngineBase(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!Skip(f) && Map(f.GetValue(src), map, out var v)) f.SetValue(dst, v);
				}
		}

		// Engine-internal state ([NonSerialized]) and delegates are not copied.
		static bool Skip(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType); }

		static object MapOr(object v, Dictionary<object, object> map) { return Map(v, map, out var r) ? r : v; }

		// Value for the copy; false when the field is left as the copy's constructor made it (as Unity does for what it cannot serialize).
		static bool Map(object v, Dictionary<object, object> map, out object result) {
			result = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
			if (map.TryGetValue(v, out var done)) { result = done; return true; }
			var t = v.GetType();
			if (v is Array a) {
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(MapOr(a.GetValue(i), map), i);
				result = na;
			} else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(MapOr(e, map));
				result = nl;
			} else if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")) {
				var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				// Registering the copy before its fields are filled makes every reference to one
				// instance, cycles included, lead to this single copy. Unity serializes such
				// classes by value, so two fields sharing one instance get separate copies there.
				map[v] = copy;
				for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!Skip(f) && Map(f.GetValue(v), map, out var fv)) f.SetValue(copy, fv);
				result = copy;
			} else return false;
			map[v] = result;
			return true;
		}
	}
}
