// Stand-in for Unity's UnityEngine: legacy Animation, AnimationState, AnimationClip and clip events, plain and headless (time only, no poses).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public sealed class AnimationEvent {
		public float time;
		public string functionName;
	}

	public sealed class AnimationClip : Object {
		readonly List<AnimationEvent> list = new List<AnimationEvent>();
		// Stand-in: settable here, as the clip's data would give it.
		public float length { get; set; }
		public WrapMode wrapMode;
		public AnimationEvent[] events {
			get { return list.ToArray(); }
			set { list.Clear(); list.AddRange(value); }
		}
		public void AddEvent(AnimationEvent evt) { list.Add(evt); }
	}

	public sealed class AnimationState {
		readonly Animation owner;
		readonly List<Transform> mixing = new List<Transform>();
		public string name;
		public AnimationClip clip { get; private set; }
		public float time;
		public float speed = 1f;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name) {
			this.owner = owner;
			this.clip = clip;
			this.name = name;
			wrapMode = clip.wrapMode;
		}

		public float length { get { return clip.length; } }
		public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
		/// <summary>
		/// This stub ignores the recursive flag and only stores the transform, which changes
		/// nothing because no poses are sampled. In Unity, a mixing transform limits the state to
		/// that transform, and also to its children when recursive is true.
		/// </summary>
		public void AddMixingTransform(Transform mix, bool recursive) { if (mix != null) mixing.Add(mix); }

		internal void Stop() { enabled = false; time = 0f; }

		// Moves time on; at the end Once rewinds and stops, Loop wraps. Events crossed are sent afterwards.
		internal void Advance(float dt) {
			float step = dt * speed, len = length, from = time, to = from + step;
			if (step == 0f) return;
			var crossed = new List<AnimationEvent>();
			var evs = clip.events.OrderBy(e => e.time).ToList();
			Action<float, float, bool> pass = (a, b, end) => crossed.AddRange(step > 0f
				? evs.Where(e => e.time >= a && (e.time < b || end && e.time <= b))
				: evs.Where(e => e.time <= a && (e.time > b || end && e.time >= b)).Reverse());
			// In Unity, Default takes the wrap mode set on the Animation component. This stub has
			// no such setting, so Default, like every mode but Loop, ends as Once does.
			if (wrapMode == WrapMode.Loop) {
				if (len <= 0f) return;
				while (to >= len) { pass(from, len, false); from = 0f; to -= len; }
				while (to < 0f) { pass(from, 0f, false); from = len; to += len; }
				pass(from, to, false);
				time = to;
			} else if (to >= len || to <= 0f) {
				float edge = to >= len ? len : 0f;
				if (from != edge) pass(from, edge, true);
				Stop();
			} else {
				pass(from, to, false);
				time = to;
			}
			foreach (var e in crossed) owner.Fire(e);
		}
	}

	public sealed class Animation : Behaviour, IEnumerable {
		public AnimationClip clip;
		public bool playAutomatically = true;
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		[SerializeField] List<string> names = new List<string>();
		[NonSerialized] List<AnimationState> states;

		// States are made from the clips; a copy made by Instantiate gets fresh ones.
		List<AnimationState> States {
			get {
				if (states == null) {
					states = new List<AnimationState>();
					for (int i = 0; i < clips.Count; i++) states.Add(new AnimationState(this, clips[i], names[i]));
				}
				if (clip != null && !states.Any(s => s.clip == clip)) states.Add(new AnimationState(this, clip, clip.name));
				return states;
			}
		}

		public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

		public void AddClip(AnimationClip clip, string newName) {
			int i = names.IndexOf(newName);
			if (i >= 0) { clips.RemoveAt(i); names.RemoveAt(i); }
			States.RemoveAll(s => s.name == newName);
			clips.Add(clip);
			names.Add(newName);
			States.Add(new AnimationState(this, clip, newName));
		}

		public bool isPlaying { get { return States.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }
		// Plays without rewinding a state that already plays; stops the others of its layer.
		public bool Play(string animation) {
			var s = this[animation];
			if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			foreach (var o in States) if (o != s && o.layer == s.layer) o.Stop();
			s.enabled = true;
			return true;
		}
		// Without blending here: the fade ends at once.
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop() { foreach (var s in States) s.Stop(); }
		public void Stop(string name) { this[name]?.Stop(); }

		internal override void EngineEnable() { if (playAutomatically && clip != null) Play(clip.name); }
		internal void Advance(float dt) { foreach (var s in States.ToArray()) if (s.enabled) s.Advance(dt); }
		internal void Fire(AnimationEvent e) { Msg.Send(gameObject, e.functionName, e, SendMessageOptions.RequireReceiver); }
	}
}
