/*
 * Triggered becomes true on any trigger entry and stays true until the object is enabled again,
 * which clears it.
 */
using UnityEngine;

public class TriggerCallback : MonoBehaviour
{
    public TriggerCallback()
    {
        
    }

    public bool Triggered
    {
        get; 
        private set;
    }

	// Use this for initialization
	private void OnEnable()
    {
        Triggered = false;
	}
	
	private void OnTriggerEnter()
	{
	    Triggered = true;
	}
}
