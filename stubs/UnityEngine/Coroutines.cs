// Stand-in for Unity's UnityEngine: coroutines and their yield instructions, plain and headless.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A running coroutine: resumed after Update (null, a number, WaitForSeconds on scaled time, a WWW, a nested Coroutine)
	// or at the end of the frame (WaitForEndOfFrame); never twice in the frame it yielded in.
	public sealed class Coroutine : YieldInstruction {
		internal static readonly List<Coroutine> all = new List<Coroutine>();
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		object wait;
		int frame;
		float until;

		Coroutine() { }

		internal static Coroutine Start(MonoBehaviour m, IEnumerator routine, string method) {
			if (routine == null) return null;
			if (!m.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = m, routine = routine, method = method };
			all.Add(c);
			c.Resume();
			return c;
		}

		void Resume() {
			bool more;
			try { more = routine.MoveNext(); } catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) done = true;
			if (done) return;
			wait = routine.Current;
			frame = Time.frameCount;
			if (wait is WaitForSeconds w) until = Time.time + w.seconds;
		}

		bool Ready(bool endOfFrame) {
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= frame) return false;
			if (wait is WaitForSeconds) return Time.time >= until - 1E-05f;
			if (wait is Coroutine c) return c.done;
			if (wait is WWW www) return www.isDone;
			return true;
		}

		internal static void Run(bool endOfFrame) {
			foreach (var c in all.ToArray()) if (!c.done && c.Ready(endOfFrame)) c.Resume();
			all.RemoveAll(c => c.done);
		}

		internal static void Stop(MonoBehaviour m, Func<Coroutine, bool> which) {
			foreach (var c in all) if (ReferenceEquals(c.owner, m) && which(c)) c.done = true;
		}
	}
}
