// Stand-in for NGUI 2's UICheckbox: a click toggles it (a radio button only checks), checking one unchecks the others under the same radioButtonRoot, and every change is sent to eventReceiver's functionName.
using UnityEngine;

public class UICheckbox : MonoBehaviour {
	public UISprite checkSprite;
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked = true;
	bool mStarted;

	public bool isChecked {
		get { return mChecked; }
		set { if (radioButtonRoot == null || value || !mStarted) Set(value); }
	}

	void Start() {
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick() {
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state) {
		if (!mStarted) {
			mChecked = state;
			startsChecked = state;
			if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mChecked == state) return;
		if (radioButtonRoot != null && state) {
			foreach (var cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true)) {
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
			}
		}
		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}
