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
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
	}

	public class Light : Behaviour {
		public LightShadows shadows;
	}

	public static class RenderSettings {
		public static Color fogColor;
		public static float fogStartDistance, fogEndDistance;
		public static Color ambientLight;
		internal static void Reset() {
			fogColor = ambientLight = new Color(0.5f, 0.5f, 0.5f);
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
	}

	// Plays for the clip's length on real time (or until stopped when looping); nothing is heard.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startedAt;

		public bool isPlaying {
			get { return playing && clip != null && (loop || (Time.realtimeSinceStartup - startedAt) * Mathf.Abs(pitch) < clip.length); }
		}
		public void Play() {
			if (clip == null) return;
			playing = true;
			startedAt = Time.realtimeSinceStartup;
		}
		public void Stop() { playing = false; }
		internal override void EngineEnable() { if (playOnAwake) Play(); }
		internal override void EngineDisable() { Stop(); }
	}

	// Emission settings and a playing flag; no particles are made.
	public class ParticleSystem : Component {
		public float emissionRate = 10f;
		public float startSpeed = 5f;
		[System.NonSerialized] bool playing;

		// an effect plays when it is switched on (play on awake) and stops when switched off
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		internal override void EngineEnable() { Play(); }
		internal override void EngineDisable() { Stop(); }
	}
}
