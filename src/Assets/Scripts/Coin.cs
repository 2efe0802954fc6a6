/*
 * Animates a coin from spawn to pickup. OnEnable zeroes the velocity and kicks the coin with a
 * random upward and forward force. For the first delay seconds Update adds extra downward force.
 * After that it flies the coin with growing speed toward a point one unit above the player. Within
 * one unit it spawns a pickup effect, credits coinValue and deactivates. After timeAlive seconds
 * an uncollected coin deactivates. All state is reset in OnEnable, so a deactivated coin can be
 * enabled again.
 */
using UnityEngine;

public class Coin : MonoBehaviour {

	public float coinExplosionForwardExtraSpeed = 300;
	public float coinExplosionSpread = 100;
	public float coinExplosionUp = 300;
	
	public float gravity = 20;
	public float moveTowardsPlayerSpeed = 1;
	public float rotationSpeed = 400;

	public float delay = 0.4f;
	public float timeAlive = 3;

	public int coinValue = 1;

	private float timer;
	private Vector3 rotationVector;
	private float acc;

	private float runSpeedBonus;
	
	void OnEnable() {
		acc = 0;
		rigidbody.velocity = Vector3.zero;
		rotationVector = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));

		rigidbody.AddForce(new Vector3(
			UnityEngine.Random.Range(-coinExplosionSpread, coinExplosionSpread), 
			coinExplosionUp,
			UnityEngine.Random.Range(-coinExplosionSpread, coinExplosionSpread) + coinExplosionForwardExtraSpeed));

		// At a runSpeed of 15 the bonus is 1. A faster run gives a larger bonus, so the coin homes
		// faster and still catches the player.
		runSpeedBonus = Singleton<Player>.Instance.movementSpeed.runSpeed / 15f;

		timer = 0;
	}

	void Update() {
		this.transform.Rotate(rotationVector * rotationSpeed * UnityEngine.Time.deltaTime);

		if(timer < delay) {
			rigidbody.AddForce(Vector3.down * gravity);
			
		} else if (timer > timeAlive) {
			this.gameObject.SetActive(false);
		} else {
			// Time.deltaTime / 0.0167 scales per-frame steps to a 60 fps baseline. At 30 fps the
			// factor is about 2, so acc grows by the same amount per second.
			acc += 0.01f * (Time.deltaTime / 0.0167f) * runSpeedBonus;
			
			float dist = Vector3.Distance(transform.position, Singleton<Player>.Instance.transform.position + new Vector3(0, 1, 0));
			if(dist > 1) {
				transform.position = Vector3.MoveTowards(transform.position, Singleton<Player>.Instance.transform.position + new Vector3(0, 1, 0), (0.1f + acc * moveTowardsPlayerSpeed) * (Time.deltaTime / 0.0167f) * runSpeedBonus);
			} else {
				var starPickup = Singleton<SpawnManager>.Instance.etcDb.GetEtc("CFXM2_PickupStar");
				var go = starPickup.GetGameObject();
				SpawnUtils.SetPosition(go, transform.position + new Vector3(0, 0, 3));

				Singleton<GameplayManager>.Instance.AddCoin(coinValue);
				this.gameObject.SetActive(false);
			}
			
		}
		timer += Time.deltaTime;
		
	}
}
