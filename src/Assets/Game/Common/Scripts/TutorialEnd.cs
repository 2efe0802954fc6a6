/*
 * On any trigger entry, marks the tutorial as played and hides the tutorial area.
 */
using UnityEngine;

public class TutorialEnd : MonoBehaviour
{
	private void Start ()
	{
	
	}
	
	private void OnTriggerEnter (Collider other)
	{
		OptionsPrefs.PlayedTutorial = 1;
        Singleton<SpawnManager>.Instance.tutorialSetActive(false);
	}
}
