/*
 * Plays out a target's destruction. Start gives every mesh under the target a Rigidbody and an
 * explosion push and stops its particle emission. During the explosion window, Update spawns
 * enlarged explosions around the target. Once destructionDuration has passed, it destroys both the
 * target and itself. TargetScript instantiates this object and sets target right after
 * instantiating it, which is before Start runs.
 */
using UnityEngine;

public class DestructionScript : MonoBehaviour {
	public GameObject explosionPrefab;
	public GameObject target;
	float startTime;
	int explosionCount;
	float nextExplosionTime = -1;

	void Start () {
		startTime = Time.time;
		MeshFilter[] mfs = target.GetComponentsInChildren<MeshFilter>();
		foreach (MeshFilter mf in mfs) {
			mf.gameObject.AddComponent<Rigidbody>();
			// The push comes from a point up to 5 units off the target's centre on x and z, with
			// radius 100 and an upward modifier of 4, so the pieces scatter unevenly.
			mf.rigidbody.AddExplosionForce(2000, target.transform.position + new Vector3(5 - Random.value * 10, 0, 5 - Random.value * 10), 100, 4);
			mf.rigidbody.angularDrag = 0.3f;
			mf.rigidbody.drag = 0.1f;
		}
		ParticleSystem[] pss = target.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in pss) {
			ps.enableEmission = false;
		}
	}
	
	void Update () {
		if (startTime + Blackboard.settings.destructionDuration <= Time.time) {
			Destroy (target);
			Destroy (gameObject);

		} else if (Time.time < Blackboard.settings.destructionExplosionDuration + startTime) {
			// The first destructionExplosionCount explosions spawn one per frame, whatever the
			// delay. After that, an explosion only spawns when nextExplosionTime has passed.
			if (explosionCount < Blackboard.settings.destructionExplosionCount || nextExplosionTime <= Time.time) {
				explosionCount++;
				// The box spans pos-40 to pos+40 on x and z and pos to pos+40 on y. The widening
				// and the +3 below place explosions between ±42 horizontally and 3 to 43 units
				// above the target.
				Vector3 min = target.transform.position - Vector3.one * 40 + Vector3.up * 40;
				Vector3 max = target.transform.position + Vector3.one * 40;
				Vector3 explosionPos = new Vector3(Random.Range(min.x - 2, max.x + 2), Random.Range(min.y, max.y) + 3, Random.Range(min.z - 2, max.z + 2));
				GameObject newExplosion = (GameObject)Instantiate(explosionPrefab, explosionPos, Quaternion.identity);
				newExplosion.transform.localScale = newExplosion.transform.localScale * 10;
				// The random extra delay grows with the count: at the 20th explosion it adds up to
				// 0.4 s.
				nextExplosionTime = Time.time + Blackboard.settings.destructionExplosionDelay + Random.value*0.02f*explosionCount;
			}
		}
	}
}
