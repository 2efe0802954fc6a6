/*
 * Each frame, shows or hides the assigned FPS counter to match showFps.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour {

	public GameObject fpsCounter;
	public bool showFps;

	void Update () {
		if (fpsCounter != null)
			fpsCounter.SetActive(showFps);
	}
}
