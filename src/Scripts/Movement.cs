/*
 * Moves the object forward along its own z at speed units per second and snaps it back to its
 * starting local position when the countdown runs out. The first cycle lasts time seconds, every
 * later cycle lasts time plus delay, and the object keeps moving throughout.
 */
using UnityEngine;

public class Movement : MonoBehaviour {
	
	public float time = 2.0f;
	public float speed;
	public float delay;
	
	private float timeCountdown;
	private Vector3 startPos;
	
	// Use this for initialization
	void Start () {
		startPos = transform.localPosition;
		timeCountdown = time;
	}
	
	// Update is called once per frame
	void Update () {
		timeCountdown -= Time.deltaTime;
		
		if (timeCountdown < 0) {
			transform.localPosition = startPos;
			
			timeCountdown = time + delay;
		}
		
		transform.Translate(Vector3.forward * speed * Time.deltaTime);
	}
}
