/*
 * Plays the smash sound each time the object is enabled, but only while gameplay is running.
 */
using UnityEngine;

public class PlaySoundOnEnable : MonoBehaviour
{
    public PlaySoundOnEnable()
    {
        
    }

	private void OnEnable()
    {
        if (Singleton<GameplayManager>.Instance.IsRunning)
        {
            Singleton<SoundManager>.Instance.PlaySmashSound();
        }
	}
}
