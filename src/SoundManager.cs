using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays game sounds through dedicated AudioSources so different sound kinds do not cut each other
/// off. Movement sounds share one source, coin pickups rise in pitch while collected in quick
/// succession, and item and chest coin sounds are played after a short coroutine delay.
/// </summary>
public class SoundManager : Singleton<SoundManager> {

	#region Members
	public List<AudioClip> stepSounds;
	public AudioClip jump, slide, die;

	public AudioSource movementSource, hitSource, coinSource, chestSource, buySource, itemSource, newItemSource, magicSource, menuSource, musicSource, smashSound;
	public float stepDelay;
	public enum MovementSoundState {
		RUN,
		JUMP,
		SLIDE,
		HIT,
		DIE,
		NOTHING
	}

	private float timeForLastCoinPickup;
	public float delayBeforeCoinPitchReset = 3f;
	#endregion

	public void PlayMovementSound(MovementSoundState soundState) {
		// Reset even when nothing is played, so pitch changed elsewhere does not carry into the
		// next clip.
		movementSource.pitch = 1f; // Reset possible pitch manipulation
		if (soundState == MovementSoundState.NOTHING) {
			return;
		}
		switch (soundState) {
		case MovementSoundState.RUN:
			// Steps never interrupt a clip that is still playing, while jump, slide and death
			// replace whatever is playing.
			if (movementSource.isPlaying)
				return;
			// The integer Random.Range excludes the upper bound, so any step clip can be picked.
			movementSource.clip = stepSounds [UnityEngine.Random.Range (0, stepSounds.Count)];
			movementSource.Play ();
			break;
		case MovementSoundState.JUMP:
			movementSource.clip = jump;
			movementSource.Play ();
			break;
		case MovementSoundState.SLIDE:
			movementSource.clip = slide;
			movementSource.Play ();
			break;
		case MovementSoundState.HIT:
			hitSource.Play ();
			break;
		case MovementSoundState.DIE:
			movementSource.clip = die;
			movementSource.Play ();
			break;
		}	
	}
	
	public void PlayCoinSound(){
		// Pitch rises 0.05 per pickup and is capped at 2, but resets to 1 after a pause longer
		// than delayBeforeCoinPitchReset. Example: three quick pickups after a reset give 1.05,
		// 1.10, 1.15.
		coinSource.pitch += 0.05f;
		if (Time.timeSinceLevelLoad - timeForLastCoinPickup > delayBeforeCoinPitchReset) {
			coinSource.pitch = 1f;
		} else if (coinSource.pitch > 2f) {
			coinSource.pitch = 2f;
		}
		timeForLastCoinPickup = Time.timeSinceLevelLoad;
		
		// Stopping first restarts the clip so each pickup is heard even during rapid collection.
		coinSource.Stop ();
		coinSource.Play ();
	}

	public void PlayChestSound(){
		chestSource.Play();
	}

	public void PlayBuySound(){
		buySource.Play ();
	}

	public void PlayEquipSound(){
		itemSource.Play();
	}

	public void PlayMagicSound(){
		magicSource.Play ();
	}

	public void PlayMenuSound(){
		menuSource.Play ();
	}

	public void PlaySmashSound(){
		smashSound.Play ();
	}

	public void openChest(){
		itemSource.Play ();
	}

	public void NewItemSound(){
		StartCoroutine (ItemSoundPlay(0.9f));
	}

	private IEnumerator ItemSoundPlay(float waitTime){
		yield return new WaitForSeconds(waitTime);
		newItemSource.Play();
	}
	
	public void coinFromChestSound(bool isFast){
		// A fast chest opening plays its coin sound after 0.9 s, a normal one after 2.1 s.
		float playTime = isFast?0.9f:2.1f;
		
		StartCoroutine(coinFromChestPlay(playTime));
	}
	
	private IEnumerator coinFromChestPlay(float waitTime){
		yield return new WaitForSeconds(waitTime);
		coinSource.Play();
	}
}
