// Stand-in for Unity's UnityEngine: renderers, materials, textures, camera, light, render settings, audio and particles as plain state, headless (nothing is drawn or heard).
using System.Collections.Generic;

namespace UnityEngine {
	public enum LightShadows { None, Hard, Soft }

	// Named shader properties; no instancing, a renderer holds the very material it is given.
	public class Material : Object {
		readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material(string name) { this.name = name; }

		public void SetVector(string name, Vector4 value) { vectors[name] = value; }
		public Vector4 GetVector(string name) { return vectors.TryGetValue(name, out var v) ? v : Vector4.zero; }
		public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
		public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out var v) ? v : Vector2.zero; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material[] mats = new Material[0];
		public Material material { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
		public Material[] materials { get { return mats; } set { mats = value ?? new Material[0]; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Camera : Behaviour {
		public int cullingMask = -1;
		public float farClipPlane = 1000f;
		public float depth;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public static Camera main {
			get { foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c; return null; }
		}
	}

	public class Light : Behaviour {
		public LightShadows shadows;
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
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startedAt;

		public bool isPlaying { get { return playing && (loop || Time.time - startedAt < duration); } }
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
