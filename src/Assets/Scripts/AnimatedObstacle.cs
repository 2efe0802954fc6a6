using UnityEngine;

/// <summary>
/// Makes it an obstacle that will move when the player is about to hit it.
/// </summary>
public class AnimatedObstacle : MonoBehaviour {

	public enum TriggerType
	{
		DISTANCE,
		TRIGGER
	}

	/// <summary>
	/// Name of the clip. Used for Legacy animations
	/// </summary>
	private static string clipName = "clip";
	/// <summary>
	/// The <see cref="UnityEngine.AnimationClip"/> that is played when the player comes to influence range.
	/// </summary>
	public AnimationClip clip;
	/// <summary>
	/// The type of influence the player will have on the animation.
	/// </summary>
	/// <description>
	/// If set to DISTANCE the player will trigger the animation when he gets close enough
	/// based on the distance from the obstacle.
	/// If set to TRIGGER a trigger object must be supplied to the animation which will trigger the animation when the player collides into it.
	/// </description>
	public TriggerType triggerType;
	/// <summary>
	/// The trigger object that the player must hit for the animation to play.
	/// Used only when the <see cref="AnimatedObstacle.triggerType"/> is TRIGGER.
	/// </summary>
	public GameObject trigger;
	/// <summary>
	/// The distance between the player and the obstacle on the z-axis, before the animation starts playing.
	/// </summary>
	public float triggerDistance;

	public TriggerCallback triggerCallback;

	void Awake () {
		if(triggerType == TriggerType.TRIGGER) {
			if(trigger == null) {
				Debug.LogError("You need to assign a trigger to the " + GetType() + "! Deactivated the gameObject just to be safe.");
				this.gameObject.SetActive(false);
			} else {
				// The callback lives on the trigger object, and Update polls its Triggered flag.
				triggerCallback = trigger.AddComponent<TriggerCallback>();
			}
		}
	}

	void OnEnable () {
		if(clip == null) {
			Debug.LogError("You need to add a clip to the " + GetType() + "! Deactivated the gameObject just to be safe.");
			this.gameObject.SetActive(false);
		} else {
			// The Legacy Animation component is added on demand, with autoplay off so only the
			// explicit Play below starts the clip.
			if(animation == null) {
				this.gameObject.AddComponent<Animation>();
				animation.playAutomatically = false;
			}
			// The clip is registered only once under the fixed name, so later enables reuse it.
			if(animation[clipName] == null) {
				animation.AddClip(clip, clipName);
			}
			// The clip is rewound and frozen at speed 0 but still playing, so the obstacle holds
			// its first frame until Update sets speed to 1. Since this runs on every enable, a
			// reused obstacle starts frozen again.
			animation[clipName].time = 0;
			animation[clipName].speed = 0;
			animation.Play(clipName);
		}
	}

	void Update () {
		if(triggerType == TriggerType.DISTANCE) {
			// This is the z gap to the player, positive while the obstacle is still ahead.
			// Playback starts once the gap drops below triggerDistance.
			float angle = this.transform.position.z - Singleton<Player>.Instance.transform.position.z;
			if(angle < triggerDistance) {
				animation[clipName].speed = 1f;
			}
		} else if(triggerCallback.Triggered) {
			animation[clipName].speed = 1f;
		}
	}
}
