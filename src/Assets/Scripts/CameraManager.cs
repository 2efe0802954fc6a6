/*
 * Follows a target transform in LateUpdate, keeping the camera distance units behind it on z and
 * easing its height. Awake copies the starting pose into a new GameObject so that Reset can
 * restore it. While the player is dead or crashing the camera freezes. While the player is in the
 * air and followInAir is off, lastPos and lastHeight keep their last grounded values, so the
 * camera does not bob with jumps. Each frame also rewrites the target's own y, so the target acts
 * as a smoothed look point shared with the camera.
 */
using UnityEngine;

public class CameraManager : Singleton<CameraManager> {

	private Player Player { get { return Singleton<Player>.Instance; } }
	
	private GameObject startPosition;
	
	public float distance = 4.0f;
	
	public float height = 1.0f;
	
	public float heightDamping = 9.0f;
	public float rotationDamping = 4.0f;
	
	public Transform target;

	public bool followInAir;
	
	public Camera skyboxCamera;

	float lastPos;
	float lookinAt;
	float lastHeight;
	
	private void Awake () {
		startPosition = new GameObject ("Start position <camera>");
		startPosition.transform.position = transform.position;
		startPosition.transform.rotation = transform.rotation;
		if (target != null) lastPos = target.position.y;
	}

	public void Reset ()
	{
		this.transform.position = startPosition.transform.position;
		this.transform.rotation = startPosition.transform.rotation;
	}

	void LateUpdate () {
		if(Player.charState == Player.CharState.DEAD || Player.charState == Player.CharState.CRASHING) {
			return;
		}
		
		if(target == null) {
			return;
		}

		if (followInAir || !Player.WasInAirLastFrame) {
			lastPos = target.position.y;
			lastHeight = Player.transform.position.y + 0.87f;
		}

		float slidingAdjustment = 0.0f;
		float slidingAdjustmentPlayer = 0.0f;
		// Sliding lowers the camera by half of Player.camHeight and the target by 0.55 of it.
		if (Player.IsSliding) {
			slidingAdjustmentPlayer = Player.camHeight * 0.55f;
			slidingAdjustment = Player.camHeight * 0.5f;
		}

		float wantedHeight = lastPos + height - slidingAdjustment;
		float currentHeight = this.transform.position.y;
		
		// Mathf.Lerp clamps t, so with heightDamping 9 at about 60 fps (deltaTime 0.0167) each
		// frame closes about 15% of the gap. A frame long enough to push t past 1 snaps the camera
		// straight to wantedHeight.
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		float currentHeightForTarget = target.position.y;
		float wantedHeightForTarget = lastHeight + height - slidingAdjustmentPlayer;
		currentHeightForTarget = Mathf.Lerp (currentHeightForTarget, wantedHeightForTarget, heightDamping * Time.deltaTime);

		float currentXPos = target.position.x;

		// Only with going in the beginning
		if(Player.charState == Player.CharState.STARTING) {
			// During STARTING the x is eased from the camera's own x, so the camera swings in from
			// its start pose. In any other state it copies target x directly.
			float wantedXPos = target.position.x;
			currentXPos = this.transform.position.x;
			currentXPos = Mathf.Lerp(currentXPos, wantedXPos, heightDamping * Time.deltaTime);
		}
		
		this.transform.position = new Vector3(currentXPos, currentHeight, target.position.z);
		this.transform.position -= new Vector3(0, 0, distance);

		target.position = new Vector3 (target.position.x, currentHeightForTarget, target.position.z);

		this.lookinAt = Mathf.Lerp (this.lookinAt, lastPos, heightDamping * Time.deltaTime);
		Vector3 lookingAtVector = new Vector3 (target.position.x, this.lookinAt, target.position.z);

		this.transform.LookAt (lookingAtVector);
	}
}
