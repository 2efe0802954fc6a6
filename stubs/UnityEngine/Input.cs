// Stand-in for Unity's UnityEngine: Input (touches, tilt, keys) fed by the host frame by frame, plain and headless.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323, Mouse1, Mouse2
	}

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
