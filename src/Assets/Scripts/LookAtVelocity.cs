/*
 * Eases this child's rotation toward the parent rigidbody's direction of motion, optionally around
 * Y only, and keeps the current rotation at low speed.
 */
using UnityEngine;

public class LookAtVelocity : MonoBehaviour {
	Transform t;
	Rigidbody r;
	public bool onlyYaxis = false;
	public float lerpFactor = 0.1f;
	CollisionNormal cn;

	void Start() {
		t = transform;
		r = t.parent.gameObject.GetComponent< Rigidbody >();
		cn = t.parent.gameObject.GetComponent< CollisionNormal >();
	}

	void Update () {
		Quaternion lookTowards;
		
		// Thresholds are on squared speed. Full mode, for example, needs about 2.24 units per
		// second (squared 5).
		if( r.velocity.sqrMagnitude <= 0.1f ) {
			return;
		}
		
		if (onlyYaxis) {
			if (r.velocity.sqrMagnitude < 1.0f || (r.velocity.x == 0.0f && r.velocity.z == 0.0f))
				return;

			lookTowards = Quaternion.LookRotation (new Vector3 (r.velocity.x, 0, r.velocity.z));
		} else {
			if( r.velocity.sqrMagnitude < 5.0f ) {
				return;
			}
			
			// While touching a surface, or one step after, the contact normal from CollisionNormal
			// serves as up.
			if( cn.LenientColliding ) {
				lookTowards = Quaternion.LookRotation( r.velocity, cn.up );
			} else {
				lookTowards = Quaternion.LookRotation( r.velocity, Vector3.zero );
			}
		}

		t.rotation = Quaternion.Lerp( t.rotation, lookTowards, lerpFactor );
	}
}
