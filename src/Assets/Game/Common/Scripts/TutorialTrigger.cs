/*
 * On any trigger entry, enables the arrows object, plays the named animation forward and disables
 * it when done. With slowMo set, time scale drops to 0.63 until something sets it back.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
	public GameObject arrows;
	public string animationName;
	public bool slowMo = true;
	// Use this for initialization
	private void Start ()
	{
	}
	
	private void OnTriggerEnter(Collider other)
	{
		ActiveAnimation.Play(arrows.animation,
		                     animationName,
		                     AnimationOrTween.Direction.Forward,
		                     AnimationOrTween.EnableCondition.EnableThenPlay,
		                     AnimationOrTween.DisableCondition.DisableAfterForward);
		if (slowMo)
		{
			Singleton<MainManager>.Instance.SetTimeScale(0.63f);
		}
	}
}
