/*
 * Base window that plays every active child Animation forward on Show. Hide plays them in reverse,
 * then deactivates and runs the callback after delay seconds.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Dallevex.NGUIExtensions {
	public abstract class UIWindow : MonoBehaviour {
    	
    	public float delay = 0.2f;

		public virtual void Show() {
			gameObject.SetActive (true);
			Singleton<SoundManager>.Instance.PlayMenuSound ();
			foreach (var animation in gameObject.GetComponentsInChildren<Animation>()) {
				ActiveAnimation.Play (animation, AnimationOrTween.Direction.Forward);
			}
		}

		public void Hide (Action callback) {
			foreach (var animation in gameObject.GetComponentsInChildren<Animation>()) {
				ActiveAnimation.Play (animation, AnimationOrTween.Direction.Reverse);
			}

			StartCoroutine (WaitAndCallback (callback, delay));
		}

		IEnumerator WaitAndCallback (Action callback, float delay) {
    		// WaitForSeconds runs on scaled time and would never finish while paused, so at time
    		// scale 0 the window closes immediately.
    		if (Time.timeScale != 0) yield return new WaitForSeconds (delay);
    		gameObject.SetActive (false);
			callback ();
		}
	}
}
