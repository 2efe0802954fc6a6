// Stand-in for Unity's UnityEngine: renderers, materials, textures, camera, light, render settings, audio and particles as plain state, headless (nothing is drawn or heard).
using System.Collections.Generic;

namespace UnityEngine {
	public enum LightShadows { None, Hard, Soft }

	public class Texture : Object {
		public int width, height;
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	// Named shader properties; no instancing, a renderer holds the very material it is given.
	public class Material : Object {
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

		public Material(string name) { this.name = name; }
		public Material(Material source) {
			name = source.name;
			props = new Dictionary<string, object>(source.props);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		T Get<T>(string name, T none) { return props.TryGetValue(name, out var v) && v is T t ? t : none; }
		public bool HasProperty(string name) { return props.ContainsKey(name) || offsets.ContainsKey(name) || scales.ContainsKey(name); }
		public void SetColor(string name, Color value) { props[name] = (Vector4)value; }
		public Color GetColor(string name) { return Get(name, Vector4.zero); }
		public void SetVector(string name, Vector4 value) { props[name] = value; }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public void SetFloat(string name, float value) { props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
		public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out var v) ? v : Vector2.zero; }
		public void SetTextureScale(string name, Vector2 scale) { scales[name] = scale; }
		public Vector2 GetTextureScale(string name) { return scales.TryGetValue(name, out var v) ? v : Vector2.one; }

		public Color color { get { return props.ContainsKey("_Color") ? GetColor("_Color") : Color.white; } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material[] mats = new Material[0];
		public Material material { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return mats; } set { mats = value ?? new Material[0]; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Camera : Behaviour {
		public int cullingMask = -1;
		public float farClipPlane = 1000f;
		public float nearClipPlane = 0.3f;
		public float fieldOfView = 60f;
		public float depth;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public static Camera main {
			get { foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c; return null; }
		}
	}

	public class Light : Behaviour {
		public LightShadows shadows;
		public float intensity = 1f;
		public float range = 10f;
		public Color color = Color.white;
	}

	public static class RenderSettings {
		public static bool fog;
		public static Color fogColor;
		public static float fogDensity, fogStartDistance, fogEndDistance;
		public static Color ambientLight;
		internal static void Reset() {
			fog = false;
			fogColor = ambientLight = new Color(0.5f, 0.5f, 0.5f);
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
		}
		static RenderSettings() { Reset(); }
	}

	public class AudioClip : Object {
		// Stand-in: settable here, as the sound file would give it.
		public float length { get; set; }
	}

	public class AudioListener : Behaviour {
		public static float volume = 1f;
		public static bool pause;
	}

	// Plays for the clip's length on real time (or until stopped when looping); nothing is heard.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop, mute;
		public bool playOnAwake = true;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startedAt;
		// Stand-in: how often Play/PlayOneShot started a clip here.
		[System.NonSerialized] public int playCount;

		public bool isPlaying {
			get { return playing && clip != null && (loop || (Time.realtimeSinceStartup - startedAt) * Mathf.Abs(pitch) < clip.length); }
		}
		public void Play() {
			if (clip == null) return;
			playing = true;
			startedAt = Time.realtimeSinceStartup;
			playCount++;
		}
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { if (oneShot != null) playCount++; }
		internal override void EngineEnable() { if (playOnAwake) Play(); }
		internal override void EngineDisable() { Stop(); }
	}

	// Emission settings and a playing flag; no particles are made.
	public class ParticleSystem : Component {
		public float emissionRate = 10f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startLifetime = 5f;
		public Color startColor = Color.white;
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public bool enableEmission = true;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startedAt;

		public bool isPlaying { get { return playing && (loop || Time.time - startedAt < duration); } }
		public bool isStopped { get { return !isPlaying; } }
		public void Play(bool withChildren = true) {
			foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) { p.playing = true; p.startedAt = Time.time; }
		}
		public void Stop(bool withChildren = true) {
			foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.playing = false;
		}
		internal override void EngineEnable() { if (playOnAwake) Play(false); }
		internal override void EngineDisable() { playing = false; }
	}
}
