/*
 * Starts the app: it shows the home window for an existing player or the welcome window otherwise,
 * gives the armory a default hammer, armor and special attack when none is owned, and equips the
 * player. It also keeps the time scale from before a pause, so that the resume countdown can
 * restore it. When the app returns from the background during a run, it freezes the game and shows
 * the pause window.
 */
using UnityEngine;
using System.Collections.Generic;
using Dallevex.NGUIExtensions;
using System.Linq;

public class MainManager : Singleton<MainManager> {
 
    public MAWindowWelcome welcomeWindow;
    public UIWindow homeWindow;
    public UIWindow pauseWindow;
    
    private float lastTimeScale;

    void Start()
    {
        SetTimeScale(1.0f);
        if (GamePrefs.HasPlayer) {
            WindowManager.Instance.Show(homeWindow);
        } else {
            WindowManager.Instance.Show(welcomeWindow);
        }

        if (ArmoryPrefs.Instance.GetMyWeapons().Count < 1)
        { 
            List<ArmoryDbWeapon> hammers = ArmoryPrefs.Instance.GetAllHammers();
            // Single throws unless exactly one hammer has the default id.
            ArmoryDbWeapon Basic = hammers.Single(w => w.Id == ArmoryPrefs.Instance.GetDefaultHammerId());
            ArmoryPrefs.Instance.AddWeapon(Basic);
            ArmoryPrefs.Instance.SetCurrentHammer(ArmoryPrefs.Instance.GetMyWeapons()[0].Id);
        }

        if (ArmoryPrefs.Instance.GetMyArmors().Count < 1)
        {
            List<ArmoryDbArmor> armors = ArmoryPrefs.Instance.GetAllArmors();
            ArmoryDbArmor basic = armors.Single(w => w.Id == ArmoryPrefs.Instance.GetDefaultArmorId());
            ArmoryPrefs.Instance.AddArmor(basic);
            ArmoryPrefs.Instance.SetCurrentArmor(ArmoryPrefs.Instance.GetMyArmors()[0].Id);
        }

        if (ArmoryPrefs.Instance.GetMyAttacks().Count < 1)
        {
            List<ArmoryDbSpecialAttack> attacks = ArmoryPrefs.Instance.GetAllSpecialAttacks();
            ArmoryDbSpecialAttack basic = attacks.Single(a => a.Id == ArmoryPrefs.Instance.GetDefaultAttackId());
            ArmoryPrefs.Instance.UpgradeAttack(basic);
            ArmoryPrefs.Instance.SetCurrentAttack(basic.Id);
        }

        Player.Instance.SetWeapon(ArmoryPrefs.Instance.GetCurrentHammer());

        Player.Instance.SetArmor(ArmoryPrefs.Instance.GetCurrentArmor());
    }

	public void SetTimeScale(float timeScale) {

        // Repeated pauses keep the scale from before the first one: 1 then 0 saves 1, and a second
        // 0 skips saving, so ResetTimeScale restores 1.
        if(timeScale != 0 || Time.timeScale != 0){
            lastTimeScale = Time.timeScale;
        }
        Time.timeScale = timeScale;
    }
    
    public void ResetTimeScale() {
        Time.timeScale = lastTimeScale;
    }

    public void ResetTimeScalePause(){
        // After a three-step countdown the saved time scale is restored.
        PopupManager.Instance.CountDown(Singleton<MainManager>.Instance.ResetTimeScale, 3);
        GameplayManager.Instance.hud.HideAnnotations();
    }

	void OnApplicationPause(bool pause){
		if(GameplayManager.Instance.IsRunning){
			// Leaving the app only cancels a running countdown; on return the game is frozen and
			// the pause window shown, so play does not resume by itself.
			if(pause){
				PopupManager.Instance.CancelCountDown();
			}else{
                PopupManager.Instance.CancelCountDown();
                SetTimeScale(0f);
                GameplayManager.Instance.Pause();
				WindowManager.Instance.Show(pauseWindow);

			}
		}
	}
}
