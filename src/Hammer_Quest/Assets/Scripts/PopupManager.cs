/*
 * Holds the shared popup box, blocker and countdown label, and runs a countdown that steps once
 * per CountDown animation.
 */
using System;
using UnityEngine;

public class PopupManager : Singleton<PopupManager> {
	
	public MAPopupBox popupBox;

	public GameObject blocker;

	public UILabel countDownLabel;

	public void CountDown(Action callAfterCountDown, int countDownTime) {
		countDownLabel.gameObject.SetActive (true);
		countDownLabel.text = countDownTime.ToString ();
		var anim = ActiveAnimation.Play(countDownLabel.animation, "CountDown", AnimationOrTween.Direction.Forward);
		// Each step recurses with one less after its animation. At 1 or below it runs the action
		// and hides the label, so 3 shows 3, 2, 1 and then acts.
		anim.onFinished = a =>
		{
			if (countDownTime < 2) {
				callAfterCountDown();
				countDownLabel.gameObject.SetActive(false);
			}
			else 
			{
				CountDown(callAfterCountDown, countDownTime - 1);
			}
		};
	}

	public void CancelCountDown () {
		countDownLabel.gameObject.SetActive (false);
	}
}
