/*
 * Acts as a swipe-to-unlock control: the callback fires once the slider passes 0.9, and at most
 * once per enable.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class UISliderSwipeToUnlock : MonoBehaviour {

	private UISlider slider;
	private bool isPressed;
	private bool hasTriggered;

	public Action callback;

	/// <summary>
	/// Each enable resets the slider to 0 and the trigger flag, and starts tracking thumb presses.
	/// It throws if the slider has no thumb.
	/// </summary>
	private void OnEnable () {
		slider = GetComponent<UISlider>();
		slider.sliderValue = 0;

		if (slider.thumb == null)
			throw new UnityException("Your slider (swipe to unlock) needs a thumb to function");

		hasTriggered = false;
		UIEventListener.Get (slider.thumb.gameObject).onPress = (go, bo) => {
			isPressed = bo;
		};
	}

	private void Update () {
		// When released, the slider slides back 0.1 per frame, so from 0.9 it reaches 0 in about
		// nine frames.
		if (!isPressed && slider.sliderValue > 0) {
			slider.sliderValue -= .1f;
		}

		if (slider.sliderValue > 0.9f) {
			Callback();
		}
	}

	private void Callback () {
		if (hasTriggered)  return;
		hasTriggered = true;

		if (callback != null) {
			callback();
		}
	}
}
