/*
 * Adds one unit of special energy for every trigger entry.
 */
using UnityEngine;

public class TutorialEnergy : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
	{
	
	}

	private void OnTriggerEnter (Collider other)
	{
		Singleton<GameplayManager>.Instance.AddSpecialEnergy(1);
	}
}
