/*
 * Runs the player's sled physics, sound, spray particles and grenades. PlayerInput feeds steer and
 * brake values. FixedUpdate turns them into a sideways force and drag, and Update fades the slide,
 * wind and landing sounds according to contact and speed. ThrowGrenade and DetonateGrenades keep
 * currentGrenades and targetsPrimed parallel, one entry each per grenade in throw order. Awake
 * registers the instance in Blackboard.playerCharacter, which other scripts read in their Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerCharacter : MonoBehaviour {

	/// <summary>
	/// Squared speed of the rigidbody, refreshed each FixedUpdate; sound, particle and throw-range
	/// formulas all scale with this squared value.
	/// </summary>
	public float currentPlayerVelocity { get; private set; }

	public float steerForce;

	// FIRST PERSON PART:
	private Camera playerCamera;
	private Rigidbody playerRigidbody;
	private float lastGrenadeThrowTime;
	private Transform cameraTransform;
	private Transform cameraContainerTransform;
	/// <summary>
	/// Cached transform; Awake also compares it with transform to detect that setup already ran.
	/// </summary>
	internal Transform pt;
	private CollisionNormal collisionNormal;
	/// <summary>
	/// Signed steering input set by Steer; its sign picks the side for force, spray particles and
	/// the animator's raised arm.
	/// </summary>
	[System.NonSerialized, HideInInspector]public float currentSteerAmount;
	
	public CheckPoint currentCheckPoint{
		get {
			return Blackboard.targetScript.CurrentCheckPoint;
		}
	}
	
	/// <summary>
	/// Live grenades in throw order; index i matches targetsPrimed[i].
	/// </summary>
	private List<Grenade> currentGrenades;
	
	public ParticleSystem particlesPassive, particlesLeft, particlesRight, particlesSplash;

	private AudioSource throwAudioSource, slideAudioSource, windAudioSource, landingAudioSource, jingleAudioSource, splashAudioSource;
	/// <summary>
	/// Brake input, never negative because Brake clamps it at 0.
	/// </summary>
	[System.NonSerialized, HideInInspector]public float currentBrakeAmount;

	private float landingVolumeMultiplier = 1.0f;

	/// <summary>
	/// The last two velocity samples taken while falling; landing loudness compares the older one
	/// with the velocity after touchdown.
	/// </summary>
	private Vector3 playerVelocityBeforeTouchDownNew = Vector3.zero;
	private Vector3 playerVelocityBeforeTouchDown = Vector3.zero;

	private bool wasntTouchingGroundBefore = true;
	private bool wasntTouchingGroundBeforeThat = true;
	private bool wasntDeadBefore = true;
	
	/// <summary>
	/// Target object primed by each grenade, or null when the grenade hit ordinary ice.
	/// </summary>
	private List<GameObject> targetsPrimed = new List<GameObject>();
	
	public GhostRecordEvent ghostEvent;

	/// <summary>
	/// Returns early when pt already equals transform, so a second call adds no duplicate audio
	/// sources.
	/// </summary>
	public void Awake(){
		if(pt == transform)
			return;
		
		pt = transform;
		playerCamera = GetComponentInChildren<Camera>();
		cameraTransform = playerCamera.transform;
		playerRigidbody = GetComponentInChildren<Rigidbody>();
		cameraContainerTransform = pt.Find("CameraContainer");
		collisionNormal = GetComponentInChildren<CollisionNormal>();
		
		currentSteerAmount = 0;
		currentGrenades = new List<Grenade>(1);
		// Starting one cooldown in the past lets the first throw pass the cooldown check even at
		// time 0.
		lastGrenadeThrowTime = -Blackboard.settings.grenadeThrowCooldown;
		throwAudioSource = GetComponent<AudioSource>();


		// Looping sources start playing at zero volume; Update only fades their volume in and out.
		slideAudioSource = gameObject.AddComponent<AudioSource>();
		slideAudioSource.loop = true;
		slideAudioSource.playOnAwake = true;
		slideAudioSource.Play();
		slideAudioSource.volume = 0.0f;
		slideAudioSource.clip = Blackboard.soundBank.sliding;
		slideAudioSource.rolloffMode = AudioRolloffMode.Linear;

		windAudioSource = gameObject.AddComponent<AudioSource>();
		windAudioSource.loop = true;
		windAudioSource.playOnAwake = true;
		windAudioSource.Play(); // to avoid issues if the sound is turned up later
		windAudioSource.volume = 0.0f;
		windAudioSource.clip = Blackboard.soundBank.whistlingWind;
		windAudioSource.rolloffMode = AudioRolloffMode.Linear;


		// One-shot sources. The landing and checkpoint clips are picked once here; the splash clip
		// is picked again at each death.
		landingAudioSource = gameObject.AddComponent<AudioSource>();
		landingAudioSource.loop = false;
		landingAudioSource.playOnAwake = false;
		landingAudioSource.Stop();
		landingAudioSource.clip = Blackboard.soundBank.GetRandomLanding();
		landingAudioSource.rolloffMode = AudioRolloffMode.Linear;
		
		jingleAudioSource = gameObject.AddComponent<AudioSource>();
		jingleAudioSource.loop = false;
		jingleAudioSource.playOnAwake = false;
		jingleAudioSource.Stop();
		jingleAudioSource.clip = Blackboard.soundBank.GetRandomCheckpoint();
		jingleAudioSource.rolloffMode = AudioRolloffMode.Linear;
		
		splashAudioSource = gameObject.AddComponent<AudioSource>();
		splashAudioSource.loop = false;
		splashAudioSource.playOnAwake = false;
		splashAudioSource.Stop();
		splashAudioSource.clip = Blackboard.soundBank.GetRandomSplash();
		splashAudioSource.rolloffMode = AudioRolloffMode.Linear;
		
		
		particlesSplash.enableEmission = false;
		// hack, should not be done
		Blackboard.playerCharacter = this;
	}

	void Start(){
	}

	private void FixedUpdate () {
		currentPlayerVelocity = playerRigidbody.velocity.sqrMagnitude;

		// Steering strength ramps with speed: speed 1 gives 0, speed 50 gives 0.49, and any speed
		// from 101 upward gives the full 1.
		float velocityModifier = Mathf.Clamp01(playerRigidbody.velocity.magnitude / 100.0f - 0.01f);

		playerRigidbody.AddForce(steerForce * (currentSteerAmount * cameraTransform.right) * velocityModifier);

		// In contact, drag grows with |steer| plus twice the brake. For example, steer 0.5 with
		// brake 1 gives 2.5 × brakeMultiplier. Without contact only the brake adds drag.
		if (collisionNormal.LenientColliding) {
			playerRigidbody.drag = (Mathf.Abs(currentSteerAmount) + currentBrakeAmount * 2.0f) * Blackboard.settings.brakeMultiplier;
		} else {
			playerRigidbody.drag = Mathf.Abs(currentBrakeAmount) * Blackboard.settings.brakeAirMultiplier;
		}
	}
	
	private void Update () {

		// While dead, the loops decay by 20% per frame. wasntDeadBefore makes the splash play once
		// per death.
		if(Blackboard.deadScreen.isDead){
			particlesLeft.enableEmission = false;
			particlesRight.enableEmission = false;
			particlesPassive.enableEmission = false;
			windAudioSource.volume *= 0.8f;
			slideAudioSource.volume *= 0.8f;
			splashAudioSource.volume = Blackboard.settings.volumeSfx;
			if(wasntDeadBefore){
				wasntDeadBefore = false;
				splashAudioSource.clip = Blackboard.soundBank.GetRandomSplash();
				splashAudioSource.Play();
			}
			return;
		} else if (!slideAudioSource.isPlaying){
			slideAudioSource.Play();
			windAudioSource.Play();
		}
		
		wasntDeadBefore = true;
		
		// Half the squared speed, capped at 50, so any speed from 10 upward gives the maximum
		// rate.
		float value = Mathf.Clamp(currentPlayerVelocity / 2.0f, 0.0f, 50.0f);
		particlesPassive.emissionRate = value;
		particlesRight.emissionRate = particlesLeft.emissionRate = value;

		if(collisionNormal.LenientColliding){
			particlesPassive.enableEmission = true;
		
			// The target is volumeSfx × (squared speed × 0.01)², clamped, so it is full from a
			// squared speed of 100. Volume eases 10% per frame toward it.
			slideAudioSource.volume = Mathf.Lerp(
				slideAudioSource.volume,
				Blackboard.settings.volumeSfx * Mathf.Clamp01(currentPlayerVelocity * 0.01f * currentPlayerVelocity * 0.01f), 
				0.1f);
			windAudioSource.volume = Mathf.Lerp(
				windAudioSource.volume,
				0.0f, 
				0.01f);

			// First grounded frame. Impact is the size of the velocity change times 0.03, clamped,
			// so it passes 0.3 only when the velocity changes by more than 10. If that frame stays
			// silent, the next grounded frame recomputes the impact and plays without the
			// threshold.
			if(wasntTouchingGroundBefore){
				landingVolumeMultiplier = Mathf.Clamp01(
					(playerVelocityBeforeTouchDown - playerRigidbody.velocity).magnitude * 0.03f);
				
				wasntTouchingGroundBefore = false;
				wasntTouchingGroundBeforeThat = true;
				
				if(landingVolumeMultiplier > 0.3){
					landingAudioSource.volume = Blackboard.settings.volumeSfx * landingVolumeMultiplier;
					landingAudioSource.pitch = Mathf.Lerp(
						1.1f, 
						0.9f, 
						landingVolumeMultiplier);
					landingAudioSource.Play();
					wasntTouchingGroundBeforeThat = false;
				}
			} else if (wasntTouchingGroundBeforeThat) {
				landingVolumeMultiplier = Mathf.Clamp01(
					(playerVelocityBeforeTouchDown - playerRigidbody.velocity).magnitude * 0.03f);

				wasntTouchingGroundBeforeThat = false;
				
				landingAudioSource.volume = Blackboard.settings.volumeSfx * landingVolumeMultiplier;
				landingAudioSource.pitch = Mathf.Lerp(
					1.1f, 
					0.9f, 
					landingVolumeMultiplier);
				landingAudioSource.Play();
			}
			
			// Every grounded frame reapplies volume and pitch from the last impact; a harder
			// landing plays lower, 1.1 down to 0.9.
			landingAudioSource.volume = Blackboard.settings.volumeSfx * landingVolumeMultiplier;
			landingAudioSource.pitch = Mathf.Lerp(
				1.1f, 
				0.9f, 
				landingVolumeMultiplier);
			
			
		} else {
			
			// Sampled only while moving downward, so the stored value is the velocity from one
			// falling frame before the latest.
			if(rigidbody.velocity.y < 0.0f){
				playerVelocityBeforeTouchDown = playerVelocityBeforeTouchDownNew;
				playerVelocityBeforeTouchDownNew = rigidbody.velocity;
			}

			if(!windAudioSource.isPlaying)
				windAudioSource.Play();
			
			wasntTouchingGroundBefore = true;
			particlesPassive.enableEmission = false;

			slideAudioSource.volume = Mathf.Lerp(
				slideAudioSource.volume,
				0.0f,
				0.1f);
			// Wind is full from a squared speed of 2000 and eases 1% per frame, so it fades far
			// slower than the slide sound.
			windAudioSource.volume = Mathf.Lerp(
				windAudioSource.volume,
				Blackboard.settings.volumeSfx * Mathf.Clamp01(currentPlayerVelocity * 0.0005f),
				0.01f);
		}

		// Spray is off in the air and when idle, on both sides while braking, and otherwise only
		// on the side matching the steer sign.
		if((!collisionNormal.LenientColliding) || (currentSteerAmount == 0.0f && currentBrakeAmount == 0)){
			particlesRight.enableEmission = false;
			particlesLeft.enableEmission = false;
		} else if (currentBrakeAmount >= 0.01f) {
			particlesRight.enableEmission = true;
			particlesLeft.enableEmission = true;
		} else if (currentSteerAmount < 0.0f){
			particlesRight.enableEmission = false;
			particlesLeft.enableEmission = true;
		} else {
			particlesRight.enableEmission = true;
			particlesLeft.enableEmission = false;
		}
	}

	private Ray GetScreenRay(Vector3 pos)
	{
		return playerCamera.ScreenPointToRay(pos);
	}

	private Rigidbody GetExplosionTargetRigidBody(){
		return playerRigidbody;
	}

	public void Steer(float steer){
		currentSteerAmount = steer;
	}

	/// <summary>
	/// Negative brake input is clamped to 0.
	/// </summary>
	public void Brake(float brake){
		currentBrakeAmount = Mathf.Max(0.0f, brake);
	}

	public void ThrowGrenade(Vector3 screenPos){
		
		// Refuses while at the grenade cap or until a full cooldown has passed since the last
		// throw.
		if(currentGrenades.Count >= Blackboard.settings.grenadesMaxAmount || lastGrenadeThrowTime > Time.time - Blackboard.settings.grenadeThrowCooldown){
			return;
		}
		
		Ray ray = GetScreenRay(screenPos);
		
		RaycastHit hitInfo;
		
		// The ray runs without a length limit but hits only the IceBerg and Target layers.
		if(Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, (1<<(LayerMask.NameToLayer("IceBerg"))) | (1<<(LayerMask.NameToLayer("Target")))))
		{
			
			// Offset along the surface normal so the grenade lands slightly off the surface.
			Vector3 point = hitInfo.point + hitInfo.normal * Blackboard.settings.grenadeSurfaceContactOffset;
			// Range grows with squared speed: range × (1 + squared speed / modifier). For example,
			// a range of 50 with modifier 1000 at squared speed 500 gives 75.
			float distance = Blackboard.settings.grenadeMaxThrowDistance + 
					         Blackboard.settings.grenadeMaxThrowDistance * 
					             (currentPlayerVelocity / Blackboard.settings.grenadeMaxThrowDistanceVelocityModifier);

			if((point - pt.position).magnitude < distance){
				// If you're close enough to the target, you just have to release grenade near target to destroy target 
				if(hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("Target")){
					// The aim snaps to the target's centre, and the target is recorded as primed
					// for this grenade.
					point = hitInfo.collider.transform.position;
					targetsPrimed.Add(hitInfo.collider.gameObject);
				} else {
					// A null entry keeps targetsPrimed aligned with currentGrenades.
					targetsPrimed.Add(null);
				}
				
				Grenade instance = (Grenade) Instantiate(Blackboard.settings.grenadePrefab);
				currentGrenades.Add(instance);
				instance.transform.position = transform.position;
				instance.ThrowTowards(point, hitInfo.normal);
				
				lastGrenadeThrowTime = Time.time;
				
				throwAudioSource.volume =  Blackboard.settings.volumeSfx;
				throwAudioSource.pitch =  Blackboard.settings.GetRandomSfxPitch();
				throwAudioSource.Play();

				// Lets a ghost recorder log the throw's start, aim point, normal, time and
				// duration.
				if(ghostEvent != null){
					ghostEvent(new GrenadeInfo(pt.position, point, hitInfo.normal, Time.time, Blackboard.settings.grenadeThrowDuration));
				}

			} else {
				Blackboard.messageHud.SetHudText("Can't throw that far.");
				Blackboard.messageHud.ShowHud();
			}
		}
	}

	/// <summary>
	/// Detonates grenades from the front while each is ready and stops at the first that is not,
	/// leaving it and later ones armed. A front grenade with a primed target destroys that target
	/// and also detonates every other grenade primed on it, ready or not. Only front grenades are
	/// counted.
	/// </summary>
	public void DetonateGrenades(){
		int grenadesDetonated = 0;
		while(currentGrenades.Count > 0){			
			int index;
			if(currentGrenades[0].CanDetonate){
				grenadesDetonated++;
				currentGrenades[0].Detonate(GetExplosionTargetRigidBody());
				currentGrenades.RemoveAt(0);
				GameObject target = null;
				if(targetsPrimed[0] != null){
					target = targetsPrimed[0];
					Blackboard.targetScript.DestroyTarget(target);
				}
				targetsPrimed.RemoveAt(0);
				
				if(target != null){
					// if the collider we hit is a target, then detonate all grenades that targeted the same target (only problem is 
					// if we make chain reactions possible for targets, in which case the chain reactions will get naggy...				
					while(targetsPrimed.Contains(target)){
						// The same index is valid in currentGrenades because the two lists stay
						// parallel.
						index = targetsPrimed.FindIndex((GameObject a) => { return a == target;});
						targetsPrimed.RemoveAt(index);
						currentGrenades[index].Detonate(GetExplosionTargetRigidBody());
						currentGrenades.RemoveAt(index);
					}
					
				}
			} else {
				break;
			}
		}
		
		if(grenadesDetonated > 0 && ghostEvent != null){
			ghostEvent(new GrenadeInfo(
				true,
				grenadesDetonated,
				Time.time
			));

			// Once every target is done during a recording, it stops; it saves only when a player
			// name is set.
			if(Blackboard.targetScript.Success && Blackboard.ghostManager.currentlyRecording){
				Blackboard.ghostManager.StopRecording();

				if(Blackboard.settings.ghostRecord.playerName != null && Blackboard.settings.ghostRecord.playerName.Length > 0){
					Blackboard.ghostManager.SaveRecording();
				}
			}
		}

	}

	/// <summary>
	/// Destroys every live grenade and empties both parallel lists together, then reports the clear
	/// to the ghost recorder.
	/// </summary>
	private void DisposeOfGrenades(){
		while(currentGrenades.Count > 0){
			Destroy(currentGrenades[0].gameObject);
			targetsPrimed.RemoveAt(0);
			currentGrenades.RemoveAt(0);
		}
		
		if(ghostEvent != null){
			ghostEvent(new GrenadeInfo(
				false,
				-1,
				Time.time
			));
		}
	}

	private void OnTriggerEnter(Collider col){
		if(col.gameObject.layer == LayerMask.NameToLayer("HazardTrigger")){
			Die();
			Splash();
		}
	}

	private void Splash(){
		particlesSplash.Emit(500);
	}

	/// <summary>
	/// Detaching the camera container leaves the camera where the player died. isDead is read by
	/// Update and PlayerInput.
	/// </summary>
	private void Die(){
		cameraContainerTransform.parent = null;
		cameraContainerTransform.GetComponent<LookAtVelocity>().enabled = false;
		Blackboard.deadScreen.isDead = true;
	}

	/// <summary>
	/// Tells the ghost listener with null before and after the reset. It clears grenades and
	/// restores position, rotation and velocity from the current checkpoint.
	/// </summary>
	internal void ReturnToCheckPoint(){
		
		if(ghostEvent != null){
			ghostEvent(null);
		}

		DisposeOfGrenades();

		pt.position = currentCheckPoint.StartPosition;
		pt.rotation = currentCheckPoint.StartRotation;
		
		playerRigidbody.velocity = currentCheckPoint.StartVelocity;
		
		// Reparenting comes before zeroing localPosition so the camera lands exactly on the
		// player.
		cameraContainerTransform.parent = pt;
		cameraContainerTransform.GetComponent<LookAtVelocity>().enabled = true;
		cameraContainerTransform.localPosition = Vector3.zero;
		cameraContainerTransform.rotation = pt.rotation;


		Blackboard.deadScreen.isDead = false;
		
		if(ghostEvent != null){
			ghostEvent(null);
		}
	}

	internal void RestartLevel(){
		// While NotSingleTargetDestroyed holds, the ghost replay and recording restart and the
		// player returns to the checkpoint; otherwise the whole scene reloads.
		if(Blackboard.targetScript.NotSingleTargetDestroyed){
			Blackboard.ghostManager.RestartReplay();
			Blackboard.ghostManager.RestartRecording();
			ReturnToCheckPoint();
		} else {
			Application.LoadLevel(Application.loadedLevel);
		}
	}


}
