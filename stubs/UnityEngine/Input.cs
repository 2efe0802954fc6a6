// Stand-in for Unity's UnityEngine: Input (touches, tilt, keys) fed by the host frame by frame, plain and headless.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	// the keys the game reads (and A, one it does not), with Unity's codes
	public enum KeyCode { Space = 32, A = 97, C = 99, F = 102, Mouse0 = 323, Mouse1 = 324 }

	// Stand-in: settable, so the host can make the touches it feeds.
	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input {
		static Touch[] current = new Touch[0];
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static Vector3 acceleration { get; private set; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		// Stand-in feeding API: touches and key presses count for the next frame only; the tilt stays.
		public static void SetTouches(params Touch[] t) { current = t ?? new Touch[0]; }
		public static void SetAcceleration(Vector3 a) { acceleration = a; }
		public static void PressKey(KeyCode key) { down.Add(key); }

		internal static void EndFrame() { current = new Touch[0]; down.Clear(); }
		internal static void Clear() { EndFrame(); acceleration = Vector3.zero; }
	}
}
