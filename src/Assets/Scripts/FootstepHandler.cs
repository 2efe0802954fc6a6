using System.Collections;
using UnityEngine;

/// <summary>
/// Handles footsteps on the ground.
/// </summary>
[RequireComponent(typeof (AudioSource))]
[RequireComponent(typeof (CharacterController))]
public class FootstepHandler : MonoBehaviour 
{
	/// <summary>
	/// A <see cref="UnityEngine.AudioClip"/> cotaining the sounds that the characters makes when he hits the ground.
	/// </summary>
	public AudioClip[] sounds;
	private CharacterController _controller;
	
	/// <summary>
	/// Smallest delay between the steps in seconds.
	/// </summary>
	public float minInterval = 0.1f;
	/// <summary>
	/// The maximum velocity, used in the formula that calculates the delay between the steps from <see cref="minInterval"/>
	/// </summary>
	public float maxVelocity = 8.0f;
	/// <summary>
	/// The bias, used in the formula that calculates the delay between the steps from <see cref="minInterval"/>.
	/// </summary>
	public float bias = 1.1f;

	void Awake() {
		_controller = GetComponent<CharacterController>();
	}

	/// <summary>
	/// Runs as a coroutine for the object's whole life.
	/// </summary>
	IEnumerator Start () 
	{
		while (true) 
		{
			float vel = _controller.velocity.magnitude;
			// Below 0.2 the player counts as standing, so the loop just waits one frame.
			if (_controller.isGrounded && vel > 0.2f)
			{
				// sounds must hold at least one clip. The int overload of Random.Range excludes
				// its upper bound.
				audio.clip = sounds[Random.Range(0, sounds.Length)];
				audio.Play();
				// Faster means shorter gaps. With the defaults, vel 8 gives 0.1 s, and vel 1 gives
				// 0.1 * 9.1 / 2.1 ≈ 0.43 s.
				float interval = minInterval * (maxVelocity + bias) / (vel + bias);
				yield return new WaitForSeconds(interval);
			} else {
				yield return 0;
			}
		}
	}	
}
