/*
 * On click, applies newTimeScale, hides any running countdown, then calls Pause on
 * GameplayManager.
 */
using UnityEngine;

public class UIButtonSetTimeScale : MonoBehaviour {

	public float newTimeScale = 1;

	private void OnClick() {
		SetTimeScale();
	}

	private void SetTimeScale() {
		Singleton<MainManager>.Instance.SetTimeScale (newTimeScale);
		Singleton<PopupManager>.Instance.CancelCountDown ();
		Singleton<GameplayManager>.Instance.Pause ();
	}
}
