// Stand-in for NGUI 2's ActiveAnimation and the AnimationOrTween enums: plays an Animation's clip on real (unscaled) time, forward or in reverse,
// enables the object first if asked, deactivates it after the play if asked, and calls onFinished once when the play ends.
using UnityEngine;
using AnimationOrTween;

namespace AnimationOrTween {
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
	public enum EnableCondition { DoNothing, EnableThenPlay, IgnoreDisabledState }
	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}

public class ActiveAnimation : MonoBehaviour {
	public delegate void OnFinished(ActiveAnimation anim);
	public OnFinished onFinished;

	Animation mAnim;
	Direction mLastDirection = Direction.Toggle;
	Direction mDisableDirection = Direction.Toggle;
	bool mNotify;
	bool mOwnObject; // made to carry the play of a missing (null) animation
	float mLastTime;

	void OnEnable() {
		mLastTime = Time.realtimeSinceStartup;
	}

	// the Animation component is switched off while this plays it, so only real time moves the clip (not the scaled frame time)
	void Update() {
		float now = Time.realtimeSinceStartup;
		float delta = Mathf.Max(0f, now - mLastTime);
		mLastTime = now;
		bool playing = false;
		if (mAnim != null) {
			foreach (AnimationState state in mAnim) {
				if (!mAnim.IsPlaying(state.name)) continue;
				float move = state.speed * delta;
				state.time += move;
				if (move < 0f) {
					if (state.time > 0f) playing = true;
					else state.time = 0f;
				} else {
					if (state.time < state.length) playing = true;
					else state.time = state.length;
				}
			}
		}
		if (playing) return;
		enabled = false;
		if (!mNotify) return;
		mNotify = false;
		if (onFinished != null) onFinished(this);
		if (mDisableDirection != Direction.Toggle && mLastDirection == mDisableDirection) NGUITools.SetActive(gameObject, false);
		if (mOwnObject && !enabled) Destroy(gameObject);
	}

	void Play(string clipName, Direction playDirection) {
		enabled = true;
		mLastTime = Time.realtimeSinceStartup;
		if (playDirection == Direction.Toggle) playDirection = mLastDirection != Direction.Forward ? Direction.Forward : Direction.Reverse;
		if (mAnim != null) {
			mAnim.enabled = false;
			if (string.IsNullOrEmpty(clipName)) {
				if (!mAnim.isPlaying && mAnim.clip != null) mAnim.Play();
			} else if (mAnim[clipName] != null && !mAnim.IsPlaying(clipName)) {
				mAnim.Play(clipName);
			}
			foreach (AnimationState state in mAnim) {
				if (!string.IsNullOrEmpty(clipName) && state.name != clipName) continue;
				state.speed = Mathf.Abs(state.speed) * (int)playDirection;
				if (playDirection == Direction.Reverse && state.time == 0f) state.time = state.length;
				else if (playDirection == Direction.Forward && state.time == state.length) state.time = 0f;
			}
		}
		mLastDirection = playDirection;
		mNotify = true;
	}

	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection, EnableCondition enableBeforePlay, DisableCondition disableCondition) {
		ActiveAnimation aa;
		if (anim == null) {
			aa = new GameObject("ActiveAnimation (no animation)").AddComponent<ActiveAnimation>();
			aa.mOwnObject = true;
		} else {
			if (!anim.gameObject.activeInHierarchy) {
				if (enableBeforePlay != EnableCondition.EnableThenPlay) return null;
				NGUITools.SetActive(anim.gameObject, true);
			}
			aa = anim.GetComponent<ActiveAnimation>();
			if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		}
		aa.mAnim = anim;
		aa.mDisableDirection = (Direction)(int)disableCondition;
		aa.onFinished = null;
		aa.Play(clipName, playDirection);
		return aa;
	}

	public static ActiveAnimation Play(Animation anim, string clipName, Direction playDirection) {
		return Play(anim, clipName, playDirection, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
	}

	public static ActiveAnimation Play(Animation anim, Direction playDirection) {
		return Play(anim, null, playDirection, EnableCondition.DoNothing, DisableCondition.DoNotDisable);
	}
}
