/*
 * Clicking opens the shared popup box with messageBoxBody. The yes or no answer picks a method
 * name to send to target and a window to show.
 */
using UnityEngine;
using Dallevex.NGUIExtensions;

public class UIButtonPopup : MonoBehaviour {

	public GameObject target;
	public string onNo;
	public string onYes;

	public UIWindow onNoWindow;
	public UIWindow onYesWindow;

	public string messageBoxBody;

	private void OnClick() {
		ShowPopup ();
	}

	private void ShowPopup () {
		Singleton<PopupManager>.Instance.popupBox.Show(MessageButtonClickedHandler, messageBoxBody);
	}

	void MessageButtonClickedHandler(bool yesClicked) {
		// With no target set, the message goes to this button's own object.
		if (target == null) target = gameObject;
		string callback = yesClicked ? onYes : onNo;
		UIWindow window = yesClicked ? onYesWindow : onNoWindow;
		// DontRequireReceiver lets a missing method pass silently; the target itself is the
		// argument.
		if (callback != null) target.SendMessage (callback, target, SendMessageOptions.DontRequireReceiver);
		if (window != null) Singleton<WindowManager>.Instance.Show (window);
	}
}
