/*
 * Moves a thrown grenade along a scripted arc and explodes it on request. ThrowTowards records the
 * start and target and sets flying. FixedUpdate moves the grenade from start toward target as time
 * passes, adds the throw curve's height and spins it, then snaps it to the target and plays the
 * landing sound. Detonate shows the explosion created in Start, aligns it with the surface normal,
 * pushes the given body and destroys the grenade.
 */
using UnityEngine;

public class Grenade : MonoBehaviour {
	public GameObject explosionPrefab;

	public float explosionForce;
	public float explosionRadius;

	private Transform _transform;

	private Vector3 startPos;
	private Vector3 targetPos;
	private Vector3 targetNormal;
	private Vector3 flyDirection;
	private float flyStartTime;
	private float flyEndTime;
	private bool flying;

	private Vector3 flightRotationAxis;
	private float flightRotationSpeed;

	private AudioSource audioSource;

	private GameObject explosionObject;

	// Use this for initialization
	void Awake () {
		_transform = transform;
		flying = false;
		audioSource = GetComponent<AudioSource>();
		audioSource.clip = Blackboard.soundBank.GetRandomHitTheGround();
		flightRotationAxis = (new Vector3(Random.value, Random.value, Random.value)).normalized;
		// The spin rate is in turns per second: 20 turns per second times 360 times a 0.02 s step
		// gives 144 degrees per fixed update.
		flightRotationSpeed = Blackboard.settings.grenadeMaxThrowSpinRate * Random.value;
	}
	
	void Start () {
		// The explosion is created now, parented so that it follows the grenade, and kept inactive
		// until Detonate.
		explosionObject = (GameObject)Instantiate(explosionPrefab, transform.position, Quaternion.identity);
		explosionObject.transform.parent = transform;
		explosionObject.SetActive(false);
	}
	
	void Update() {
		Debug.DrawLine(targetPos, targetPos + targetNormal * 2);
	}
	
	void FixedUpdate () {
		if (flying) {
			if (Time.time < flyEndTime) {
				// t runs from 0 to 1 over the flight: 0.4 s into a 0.8 s throw gives t = 0.5,
				// which is halfway along plus curve(0.5) times grenadeMaxThrowHeight.
				float t = (Time.time - flyStartTime)/(flyEndTime - flyStartTime);
				Vector3 height = new Vector3(0, Blackboard.settings.grenadeThrowCurve.Evaluate(t) * Blackboard.settings.grenadeMaxThrowHeight, 0);
				Vector3 currentPos = startPos + flyDirection * t + height;
				transform.position = currentPos;
				 _transform.Rotate(flightRotationAxis, flightRotationSpeed * 360 * Time.fixedDeltaTime);
				Debug.DrawLine(startPos, currentPos);
				Debug.DrawLine(currentPos, targetPos);
				Debug.DrawLine(startPos, targetPos);
			} else {
				HitTheGround();
			}
		}
	}

	void HitTheGround() {
		flying = false;
		// Snaps to the exact target, because the last fixed step lands short of t = 1.
		transform.position = targetPos;
		audioSource.volume = Blackboard.settings.volumeSfx;
		audioSource.pitch = Random.Range (Blackboard.settings.throwPitchMin, Blackboard.settings.throwPitchMax);
		audioSource.Play();
	}

	public void ThrowTowards(Vector3 throwTarget, Vector3 throwTragetNormal) {
		ThrowTowards (throwTarget, throwTragetNormal, Time.time, Blackboard.settings.grenadeThrowDuration);
	}

	public void ThrowTowards(Vector3 throwTarget, Vector3 throwTragetNormal, float flightStart, float flightDuration) {
		startPos = transform.position;
		targetPos = throwTarget;
		targetNormal = throwTragetNormal;
		flyDirection = targetPos - startPos;
		flyStartTime = flightStart;
		flyEndTime = flyStartTime + flightDuration;
		flying = true;
	}

	public bool CanDetonate {
		get {
			return !flying;
		}
	}

	public void Detonate(Rigidbody p) {
		// Take care of the explosion:
		explosionObject.SetActive(true);
		Transform explosionTransform = explosionObject.transform;
		// Unparenting keeps the explosion alive when Destroy removes the grenade, since child
		// objects are destroyed along with their parent.
		explosionTransform.parent = null;
		// Points the explosion's up axis along the surface normal, then adds a random turn around
		// that axis.
		explosionTransform.rotation = Quaternion.FromToRotation(Vector3.up, targetNormal);
		explosionTransform.localRotation *= Quaternion.Euler(0, Random.value * 360, 0);
		if (p != null) {
			p.AddExplosionForce(explosionForce, transform.position, explosionRadius, 2);
		}

		Destroy(gameObject);
	}
}
