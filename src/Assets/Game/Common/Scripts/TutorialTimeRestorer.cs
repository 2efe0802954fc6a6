/*
 * Restores normal time scale, 1, on any trigger entry, undoing tutorial slow motion.
 */
using UnityEngine;

public class TutorialTimeRestorer : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
	{
	}
	
	private void OnTriggerEnter( Collider other )
	{
		Singleton<MainManager>.Instance.SetTimeScale(1.0f);
	}
}
