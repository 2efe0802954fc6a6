/*
 * Drives one armory row's display: the upgrade bars and upgrade button come from a level, and
 * selection swaps a highlight background for the select button.
 */
using UnityEngine;
using WeaponType = ArmoryDbWeapon.ArmoryWeaponType;

public class ArmoryItem : MonoBehaviour {

	public WeaponType type;

	public GameObject selectButton;
	public GameObject selectedBg;
	public GameObject upgradeButton;
	public UILabel upgradeButtonLabel;
	public GameObject[] upgradeBars;
    public int[] prices;

	/// <summary>
	/// Levels run from 0 to 5 and anything else throws. Below 5 the button shows prices[level], so
	/// prices needs five entries; at 5 the button is hidden. The first `level` bars turn on, so
	/// level 2 shows prices[2] with bars 0 and 1 lit.
	/// </summary>
	public void SetLevel (int level) {
        if (level < 0) throw new UnityException("Cannot have a level below 0");
        if (level > 5) throw new UnityException("Cannot have a level over 5");
        
        if (level > 4)
        {
            upgradeButtonLabel.text = "Fully upgraded";
            upgradeButton.SetActive(false);
        }
        else
        {
            upgradeButtonLabel.text = "Upgrade for " + prices[level];
            upgradeButton.SetActive(true);
        }

		for (var i = 0; i < 5; i++) {
			if (i < level) {
				upgradeBars[i].SetActive(true);
			} else {
				upgradeBars[i].SetActive(false);
			}
		}
	}

	public void SetSelected (bool isSelected) {
		selectedBg.SetActive (isSelected);
        SetButtonActive(!isSelected);
	}

    void SetButtonActive(bool active)
    {
        selectButton.SetActive(active);
    }
}
