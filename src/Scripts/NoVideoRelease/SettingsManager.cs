/*
 * Each frame sets the target frame rate to 30 in energy saving mode, otherwise to 60.
 */
using UnityEngine;
using Dallevex.NGUIExtensions;

public class SettingsManager : Singleton<SettingsManager> {
	public bool energySavingMode;
    
    private void Update() {
        int resolution = energySavingMode ? 30 : 60;
        Application.targetFrameRate = resolution;
    }
}
