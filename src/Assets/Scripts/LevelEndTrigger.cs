/*
 * Calls ChapterCompleted once the player comes within triggerDistance on z of this object, at most
 * once per enable.
 */
using UnityEngine;

public class LevelEndTrigger : MonoBehaviour {
	public float triggerDistance = 10;
	private bool hasTriggered;

	private void OnEnable() {
		hasTriggered = false;
	}

	void Update() {
		if(!hasTriggered) {
			if (Singleton<Player>.Instance.transform.position.z + triggerDistance > transform.position.z) {
				Singleton<GameplayManager>.Instance.ChapterCompleted();
				hasTriggered = true;
			}	
		}
	}
}
