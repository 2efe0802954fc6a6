/*
 * On click, asks the WindowManager singleton to show the assigned window.
 */
using UnityEngine;
using Dallevex.NGUIExtensions;

public class UIButtonChangeWindow : MonoBehaviour {

	public UIWindow window;

	private void OnClick() {
		Singleton<WindowManager>.Instance.Show(window);
	}
}
