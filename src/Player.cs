/*
 * Drives the player character. Update reads one input per frame into a read-once slot while the
 * player is alive or hurt, and FixedUpdate steps a state machine (idle, starting countdown,
 * running, death) that consumes it. Move turns that input into jumps, slides, hammer swings and
 * special attacks, applies forward speed, tilt steering and gravity through the
 * CharacterController, and kills the player when forward motion is blocked. Trigger contacts
 * collect chests, end the chapter, or hurt and kill the player. Awake fetches the controller
 * before calling Reset, and Begin loads armor stats and the special attack for each run.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : Singleton<Player> {
	[Serializable]
	public class MovementSpeed {
		public float runSpeed = 15;
		public float strafeSpeed = 14;
		public float jumpSpeed = 11;
		public float gravSpeed = 28;
	}

	/// <summary>
	/// How far the actual forward speed may fall below the intended one before Move treats the
	/// player as blocked and dead.
	/// </summary>
	public float deathSpeedMargin = 1f;
	public float runAnimationSpeed = 5f;
	public MovementSpeed movementSpeed;
	public float tiltSens = 10f;

	public HammerCollider hammerCollider;
	public Transform playerHand;
	public SkinnedMeshRenderer skin;
	public ParticleSystem particles;

	private CharacterController controller;

	public CharState charState { get; set; }
	private GameObject startPosition;

	/// <summary>
	/// Seconds of forced forward running in the STARTING state before control is given to the
	/// player.
	/// </summary>
	public float countDownLength = 0.3f;
	private float orgSpeed;
	private float jumpMult; // We don't want both the Armor's jump speed to stack with the guy's jumpspeed, which is why this is special.

	public GameObject shield;
	public Transform specialAttactEffects;
	public ArmoryDbSpecialAttack specialAttack { get; private set; }
	public float camHeight;

	public List<Collider> colliders { get; private set; }
	private bool immune;

	private float countDown;

	private IInputManager inputManager;
	/// <summary>
	/// Seconds a buffered input stays usable after it was registered.
	/// </summary>
	public float bufferedInputLifetime = 1f;
	private InputAction bufferedInput = InputAction.Nothing;
	private float bufferedInputRegistrationTime;
	private InputAction latestInput = InputAction.Nothing;
	/// <summary>
	/// Set by Step and cleared by Move when no action is pending, so each step plays at most one
	/// run sound.
	/// </summary>
	private bool bufferedStep = false;

	private GameObject instantiatedEffect;

	public bool IsSliding { get; private set; }
	public bool IsInAir { get; private set; }
	public bool WasInAirLastFrame { get; private set; }

	/// <summary>
	/// Read-once buffer: reading always clears it and yields the stored action only if it is
	/// younger than bufferedInputLifetime. Example: registered at 10.0 s with lifetime 1, a read at
	/// 10.5 s returns it, while a read at 11.2 s returns Nothing.
	/// </summary>
	private InputAction BufferedInput {
		get {
			InputAction result = bufferedInputRegistrationTime + bufferedInputLifetime > Time.timeSinceLevelLoad ? bufferedInput : InputAction.Nothing;
			bufferedInput = InputAction.Nothing;
			return result;
		}
		set {
			// Writing Nothing is ignored, so an empty frame never wipes a buffered action or
			// resets its timestamp.
			if (value == InputAction.Nothing)
				return;

			bufferedInputRegistrationTime = Time.timeSinceLevelLoad;
			bufferedInput = value;
		}
	}

	/// <summary>
	/// Read-once slot for the newest input; each physics step takes it at most once.
	/// </summary>
	private InputAction LatestInput {
		get {
			InputAction result = latestInput;
			latestInput = InputAction.Nothing;
			return result;
		}
		set {
			// Nothing is ignored, so if several Update frames pass before FixedUpdate, the last
			// real input survives. A new input also drops any buffered one so the older action
			// cannot fire later.
			if (value == InputAction.Nothing)
				return;

			latestInput = value;
			bufferedInput = InputAction.Nothing;
		}
	}

	private void Awake() {
		controller = gameObject.GetComponent<CharacterController>();
		// Captured before SetRunSpeed can change runSpeed, so Reset can restore the starting
		// speed.
		orgSpeed = movementSpeed.runSpeed;

		SetupAnimations();

		// Reset needs the controller fetched above; it also records the start position on this
		// first call.
		Reset();
	}

	private void Update() {
		// Input is only collected while the player can act, so taps in other states are not
		// queued.
		if (charState != CharState.ALIVE && charState != CharState.HURT) return;

		InputAction input = inputManager.GetInput();
		LatestInput       = input;
	}

	private void FixedUpdate() {
		// FixedUpdate has no case for ATTACK or CRASHING, so in those states nothing happens
		// during a physics step.
		switch (charState) {
			case CharState.IDLE:
				Idle();
				break;
			case CharState.STARTING:
				Starting();
				break;
			case CharState.ALIVE:
			case CharState.HURT:
				SetRunAnimationSpeed();
				Move();
				CheckQuest();
				break;
			case CharState.DEAD:
				// Switching to IDLE right after makes the game-over call and death sound happen
				// once, not every physics step.
				animation.CrossFade("Death", 0.1f);
				Singleton<GameplayManager>.Instance.GameOver();
				charState = CharState.IDLE;
				Singleton<SoundManager>.Instance.PlayMovementSound(SoundManager.MovementSoundState.DIE);
				break;
		}
	}

	public void Reset() {
		inputManager = new NewSwipeInputManager();
		bufferedInput = InputAction.Nothing;
		camHeight = 1.9f;
		controller.height = 0.75f;
		controller.center = new Vector3(0, controller.height/2, 0);
		countDown = countDownLength;
		IsSliding = false;

		// The start pose is recorded only once, from where the player stands at the first Reset;
		// later resets teleport back to it.
		if(startPosition == null){
			startPosition = new GameObject("Start position <player>");
			startPosition.transform.position = transform.position;
			startPosition.transform.rotation = transform.rotation;
		}

		transform.position = startPosition.transform.position;
		transform.rotation = startPosition.transform.rotation;

		charState = CharState.IDLE;

		animation.Stop();
		HammerCollider_disabled();
		movementSpeed.runSpeed = orgSpeed;
		immune = false;
	}

	public void Begin() {
		charState = CharState.STARTING;
		immune = false;

		ArmoryDbArmor data = Singleton<ArmoryPrefs>.Instance.GetCurrentArmor();

		// Armor stats grow by 5 per level above 1. Example: health 10 at level 3 gives (10 + 10) *
		// 0.04 = 0.8.
		armorPoints = (data.health + (5 * (data.level - 1)) ) * 0.04f;
		// Example: jump 10 at level 3 gives (10 + 10) * 0.02 = 0.4, added to jumpSpeed when a jump
		// starts.
		jumpMult = ((data.jump + (5 * (data.level - 1))) * 0.02f);

		skin.material = data.material;
		specialAttack = Singleton<ArmoryPrefs>.Instance.GetCurrentAttack();
		SetEffect(specialAttack);
	}

	void OnTriggerEnter(Collider other) {
		switch (other.tag) {
			case "Chest":
				other.gameObject.SetActive(false);
				ChestType cType = ChestType.Normal;
				// The chest type comes from the parent's name before the first " - "; names that
				// match no case stay Normal.
				switch(other.transform.parent.name.Split(new string[] { " - " }, StringSplitOptions.None)[0]){
					case "Rusty Chest":
						cType = ChestType.Rusty;
						break;
					case "Iron Chest":
						cType = ChestType.Iron;
						break;
					case "Normal Chest":
						cType = ChestType.Normal;
						break;
					case "Rare Chest":
						cType = ChestType.Rare;
						break;
				}

				Singleton<GameplayManager>.Instance.AddChest(cType);
				break;
			case "LevelEnd":
				Singleton<GameplayManager>.Instance.ChapterCompleted();
				break;
			case "Water":
				charState = CharState.DEAD;
				break;
			case "CameraTrigger":
				// Crate and barrel hits are ignored while immune; after the early return the fence
				// check below does not run.
				camHeight = -1f;
				break;
			case "Crate":
			case "Barrel":
				Singleton<SpawnManager>.Instance.SpawnWoodBreak(other.transform);
				other.gameObject.SetActive (false);

				if (immune) return;

				// A first hit moves ALIVE to HURT and grants 0.3 s of immunity so the same impact
				// cannot kill at once; a hit while already HURT kills.
				if (charState == CharState.ALIVE) {
					Singleton<GameplayManager>.Instance.ToggleBloodOverlay();
					charState = CharState.HURT;
					
					StartCoroutine(Timer(0.3f, () => immune = true, () => immune = false));
				} else if (charState == CharState.HURT) {
					charState = CharState.DEAD;
				}
				break;
		}
		// Checked after the switch for every trigger, so it runs after a chest, level end, water
		// or camera trigger too; fences get the same hurt-or-kill rule but no immunity window.
		if (other.transform.parent.tag == "Fence") {
			Singleton<SpawnManager>.Instance.SpawnWoodBreak(other.transform);
			other.transform.parent.gameObject.SetActive (false);
			
			if (immune) return;

			if (charState == CharState.ALIVE) {
				Singleton<GameplayManager>.Instance.ToggleBloodOverlay();
				charState = CharState.HURT;
			} else if (charState == CharState.HURT) {
				charState = CharState.DEAD;
			}
		}
	}
	
	/// <summary>
	/// Time.deltaTime inside FixedUpdate is the fixed step, so the countdown advances once per
	/// physics step.
	/// </summary>
	private void Starting() {
		countDown -= Time.deltaTime;
		if (countDown <= 0f) {
			charState = CharState.ALIVE;
		} else {
			// Sideways and vertical motion are discarded so the player runs straight forward at
			// runSpeed, with gravity keeping them on the ground.
			Vector3 velocity = controller.velocity;
			velocity.y = 0;
			velocity.x = 0;
			velocity.z = movementSpeed.runSpeed;
			velocity.y -= movementSpeed.gravSpeed * Time.deltaTime;
			controller.Move(velocity * Time.deltaTime);
			animation.CrossFade("Run", 0);
		}
	}

	private void Idle() {
		animation.CrossFade("Idle", 0.3f);
	}
	
	public void SetRunSpeed() {
		// Between z = 5 and 3500 speed follows a cubic curve flat around z = 9000. Example: z = 5
		// gives (1 - 1800)^3 / 4e8 + 29 ≈ 14.4, and z just under 3500 gives about 25.7. Past 3500
		// each call adds 0.01 until the speed reaches 40.
		if (transform.position.z > 5 && transform.position.z < 3500) {
			movementSpeed.runSpeed = Mathf.Pow((transform.position.z / 5) - 1800, 3) / (4 * Mathf.Pow(10, 8)) + 29;
		} else if (transform.position.z > 3500) {
			if (movementSpeed.runSpeed < 40) {
				movementSpeed.runSpeed += 0.01f;
			}
		}
	}
	
	private void Step() {
		bufferedStep = true;
	}

	private void Move() {
		// A fresh input wins; the buffer is only consulted when nothing new arrived, and
		// fromBuffer records which source was used.
		InputAction action = LatestInput;
		bool fromBuffer = action == InputAction.Nothing;
		if (action == InputAction.Nothing)
			action = BufferedInput;

		// Velocity on z-axis is constant
		// The Input.acceleration is checked in here
		Vector3 velocity = controller.velocity;
		velocity.z = movementSpeed.runSpeed;
		// Steering comes from device tilt. Example: tilt 0.2 with tiltSens 10 and strafeSpeed 14
		// gives 28 units per second sideways.
		velocity.x = HorizontalInput * movementSpeed.strafeSpeed;
		
		SoundManager.MovementSoundState soundState = SoundManager.MovementSoundState.NOTHING;

		switch (action) {
			case InputAction.Nothing:
				// Play running animation if not crossfaded by another
				animation.CrossFade("Run", 0);

				// Make run sound, if it has been buffered
				if (bufferedStep) {
					if (!IsInAir && !IsSliding)
						soundState = SoundManager.MovementSoundState.RUN;
					bufferedStep = false;
				}
				break;
			case InputAction.Jump:
				// A jump only starts on the ground; jumpMult is added so armor bonuses count once.
				if (controller.isGrounded) {
					animation.Stop();
					velocity.y = movementSpeed.jumpSpeed + jumpMult;
					animation.CrossFade("Jump", 0.15f);
					soundState = SoundManager.MovementSoundState.JUMP;
				}
				else {
					// Buffers the jumping input if character is in air; a buffered jump keeps the time it was pressed, so it runs out
					if (fromBuffer)
						bufferedInput = InputAction.Jump;
					else
						BufferedInput = InputAction.Jump;
				}
				break;
			case InputAction.Slide:
				// A repeated slide rewinds the playing clip to 0.29 s instead of starting a new
				// one.
				if (animation.IsPlaying("Slide")) {
					animation["Slide"].time = 0.29f;
				}
				else {
					animation.CrossFade("Slide", 0.2f);
					velocity.y = -movementSpeed.jumpSpeed + jumpMult;
				}
				soundState = SoundManager.MovementSoundState.SLIDE;
				break;
			case InputAction.Hit:
				float percentSlagDone = animation["Slag"].time / animation["Slag"].length;
				// A swing can start when Slag is idle (time 0) or more than half done, so rapid
				// taps cannot restart it from the start.
				if (percentSlagDone == 0 || percentSlagDone > 0.5f) {
					if (IsSliding) {
						animation.Stop();
						animation.CrossFade("Run", 0.3f);
					}
					animation.Play("Slag");
					particles.startSpeed = 0;
					particles.Play();
					soundState = SoundManager.MovementSoundState.HIT;
				}
				break;
			case InputAction.Hit2:
				// During a slide the secondary swing cancels the slide back into running and plays
				// Slag2 at once.
				if (animation.IsPlaying("Slide")) {
					particles.startSpeed = 0;
					particles.Play();

					soundState = SoundManager.MovementSoundState.HIT;

					animation.Stop ();
					animation.CrossFade("Run", 0.3f);
					animation.Play ("Slag2");
				} else {
					// A running special attack blocks the secondary swing; otherwise the swing
					// starts if idle, or restarts from 0 once past halfway.
					if (!animation.IsPlaying ("Special Attack")) {
						float percentSlag2Done = animation ["Slag2"].time / animation ["Slag2"].length;
						if (!animation.IsPlaying("Slag2")) {
							particles.startSpeed = 0;
							particles.Play ();

							soundState = SoundManager.MovementSoundState.HIT;

							animation.CrossFade ("Slag2", 0.15f);
						} else if (percentSlag2Done > 0.5f) {
							particles.startSpeed = 0;
							particles.Play ();

							soundState = SoundManager.MovementSoundState.HIT;

							animation ["Slag2"].time = 0f;
							animation.CrossFade ("Slag2");
						}
					}
				}
				break;
			case InputAction.Attack:
				// CanAttack gates the special attack, and ResetAttack is called before the attack
				// runs.
				if (Singleton<GameplayManager>.Instance.CanAttack) {
					Singleton<GameplayManager>.Instance.ResetAttack();
					Attack();
				}
				break;
		}
		
		// Called even for NOTHING, which still resets the movement source pitch.
		Singleton<SoundManager>.Instance.PlayMovementSound(soundState);

		velocity.y -= movementSpeed.gravSpeed * Time.deltaTime;

		// We apply our velocity to our CharacterController, using the .Move method.
		controller.Move(velocity * Time.deltaTime);
		// If the controller moved forward slower than intended, something blocked it. Example:
		// runSpeed 15 and margin 1 kill the player when actual forward speed is below 14.
		if (controller.velocity.z < velocity.z - deathSpeedMargin) {
			charState = CharState.DEAD;
		}
		
		// For sliding, we need to decrease the CharacterController height.
		bool isSliding = animation.IsPlaying("Slide");
		float percentPlayedOfSlide = PercentPlayedOfAnim("Slide");
		// The collider shrinks to 0.3 only between 10% and 85% of the slide clip, so it is low
		// during the main part of the slide.
		if (isSliding && percentPlayedOfSlide > 0.1f && percentPlayedOfSlide < 0.85f){
			// The 0.5 threshold means height is written only when switching between 0.75 and 0.3,
			// not every step; the center at half height keeps the collider's bottom at the feet.
			if (controller.height > 0.5f) {
				float newHeight = 0.3f;
				controller.height = newHeight;
				controller.center = new Vector3(0, newHeight*0.5f, 0);
			}
		}else{	
			if (controller.height < 0.5f) {
				float newHeight = 0.75f;
				controller.height = newHeight;
				controller.center = new Vector3(0, newHeight*0.5f, 0);
			}
		}
		IsSliding = isSliding;
		WasInAirLastFrame = IsInAir;
		// IsInAir is taken after the move so WasInAirLastFrame holds the previous step's value.
		IsInAir = !controller.isGrounded;
	}

	void Attack () {
		Action before = null, after = null;

		// The attack name selects what happens at the start and end; a name with no case gets no
		// actions but still plays its effect and animation.
		switch (specialAttack.name) {
			case "Shield Wall":
				before = () => {
					immune = true;
					shield.SetActive(true);
				};
				after = () => {
					immune = false;
					shield.SetActive(false);
				};
				break;
			// The sound and the switch back to ALIVE happen at once, before the timer starts.
			case "Healing Potion":
				before = () => {
					Singleton<GameplayManager>.Instance.bloodOverlayTransition.current = 0.1f;
				};
				Singleton<SoundManager>.Instance.PlayMagicSound();
				charState = CharState.ALIVE;
				break;
			case "Focus":
				before = () => {
					Singleton<MainManager>.Instance.SetTimeScale(0.7f);
				};
				after = () => {
					Singleton<MainManager>.Instance.SetTimeScale(1f);
				};
				break;
		}
		
		// Run as a coroutine so Move keeps running while the attack lasts.
		StartCoroutine(SpecialAttackTimer(specialAttack.durationInSeconds, specialAttack.animationName, before, after));
	}

	/// <summary>
	/// Order: start action, show effect, play animation, wait, end action, hide effect, stop
	/// animation.
	/// </summary>
	private IEnumerator SpecialAttackTimer(float time, string animationName, Action before, Action after){
		if (before != null)
			before();

		if (instantiatedEffect != null) {
			instantiatedEffect.SetActive (true);
		}

		if (!String.IsNullOrEmpty(animationName)) {
			animation.CrossFade (animationName, 0.1f);
		}

		// Time.timeScale is read after the start action has run.
		yield return new WaitForSeconds(time * Time.timeScale);

		if (after != null)
			after();

		if (instantiatedEffect != null) {
			instantiatedEffect.SetActive (false);
		}

		if (!String.IsNullOrEmpty(animationName)) {
			animation.Stop (animationName);
		}
	}

	/// <summary>
	/// Runs the first action, waits the given scaled seconds, then runs the second; either action
	/// may be null.
	/// </summary>
	private IEnumerator Timer(float time, Action runBeforeTimer, Action runAfterTimer){
		if (runBeforeTimer != null)
			runBeforeTimer();
		
		yield return new WaitForSeconds(time);
		
		if (runAfterTimer != null)
			runAfterTimer();
	}

	// 0 - 1
	private float PercentPlayedOfAnim(string animName){
		// Example: 0.3 s into a 0.6 s clip gives 0.5.
		float time = animation[animName].time;
		float length = animation[animName].length;
		return time/length;
	}

	private void CheckQuest() {
	}

	/// <summary>
	/// Returns the first collider hit from the player's position along direction within length, or
	/// null when nothing is hit.
	/// </summary>
	private Collider Raycast(Vector3 direction, float length){
		RaycastHit hit;
		if (Physics.Raycast(transform.position, direction, out hit, length)) {
			return hit.collider;
		} else {
			return null;
		}
	}

	private void SetupAnimations(){
		// Slag, Slag2 and RunShield mix only from this spine bone, so the upper body can swing
		// while the legs keep running.
		Transform hamArm = transform.Find("Bip_NPC_Warior/Bip04 Pelvis/Bip04 Spine/Bip04 Spine1");
		
		// Example: runSpeed 15 with runAnimationSpeed 5 gives 15 / 5 + 0.8 = 3.8.
		animation["Run"].speed = movementSpeed.runSpeed/runAnimationSpeed + 0.8f;
		
		// Higher layers take priority, so a swing overrides running and a slide overrides a jump.
		animation["Slag"].layer = 3;
		animation["Slag"].speed = 3;
		animation["Slag"].wrapMode = WrapMode.Once;
		animation["Slag"].AddMixingTransform(hamArm);
		
		animation["Slag2"].layer = 3;
		animation["Slag2"].speed = 2.7f;
		animation["Slag2"].wrapMode = WrapMode.Once;
		animation["Slag2"].AddMixingTransform(hamArm);
		
		animation["Jump"].layer = 2;
		animation["Jump"].speed = (0.9f);
		animation["Jump"].wrapMode = WrapMode.Once;
		
		animation["Slide"].layer = 4;
		animation["Slide"].speed = 0.95f;
		animation["Slide"].wrapMode = WrapMode.Once;
		
		animation["Special Attack"].layer = 5;
		animation["Special Attack"].speed = 1f;
		animation["Special Attack"].wrapMode = WrapMode.Once;
		
		animation["Death"].layer = 5;
		animation["Death"].speed = 1.2f;
		animation["Death"].wrapMode = WrapMode.Once;
		
		animation["RunShield"].layer = 2;
		animation["RunShield"].speed = 1f;
		animation["RunShield"].AddMixingTransform (hamArm);
	}

	private void SetRunAnimationSpeed(){
		// Recomputed each running physics step, so the run cycle follows speed changes from
		// SetRunSpeed. Example: runSpeed 15 gives 15 / 5 * 0.5 + 1.3 = 2.8.
		animation["Run"].speed = movementSpeed.runSpeed/runAnimationSpeed * 0.5f + 1.3f;
	}
	
	public void HammerCollider_enabled() {
		hammerCollider.gameObject.SetActive(true);
	}
	public void HammerCollider_disabled() {
		hammerCollider.gameObject.SetActive(false);
	}
	
	public void SetRange (int range) {
		// Example: range 50 gives 1 + 0.5 * 2 = 2.
		hammerCollider.SetRange(1 + (range*0.01f) * 2);
	}
	
	public void SetWeapon(ArmoryDbWeapon weapon){
		// Children of the hand are removed first so only one weapon model is held.
		foreach(Transform child in playerHand){
			Destroy(child.gameObject);
		}
		GameObject g = Instantiate(weapon.prefab) as GameObject;
		g.transform.parent = playerHand;
		
		// Zeroing the local transform seats the weapon exactly on the hand's pivot.
		g.transform.localPosition = Vector3.zero;
		g.transform.localRotation = Quaternion.Euler(Vector3.zero);
		g.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public void SetEffect(ArmoryDbSpecialAttack attack){
		// Cleared first so an attack without an effect leaves SpecialAttackTimer nothing to
		// toggle.
		instantiatedEffect = null;

		foreach (Transform c in specialAttactEffects) {
			Destroy(c.gameObject);
		}

		if (attack.effect == null) {
			return;
		}

		GameObject g = Instantiate (attack.effect) as GameObject;
		g.transform.parent = specialAttactEffects;
		
		g.transform.localPosition = Vector3.zero;
		g.transform.localRotation = Quaternion.Euler (Vector3.zero);
		g.transform.localScale = new Vector3 (1f, 1f, 1f);

		instantiatedEffect = g;
	}

	public float armorPoints {
		get;
		private set;
	}
	
	public void SetArmor(ArmoryDbArmor armor){
		skin.material = armor.material;
	}
	
	float HorizontalInput {
		get {
			return Input.acceleration.x * tiltSens;
		}
	}

	public enum CharState
	{
		IDLE, STARTING, ALIVE, HURT, DEAD, ATTACK, CRASHING
	}
}
