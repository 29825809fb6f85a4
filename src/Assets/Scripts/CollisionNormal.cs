/*
 * Tracks whether the rigidbody touched something in the current or previous physics step, and
 * keeps the first contact normal as its surface up direction.
 */
using UnityEngine;

public class CollisionNormal : MonoBehaviour {
	[HideInInspector]
	public bool colliding = false;
	[HideInInspector]
	public bool prevColliding = false;

	public Vector3 up = Vector3.up;
	
	public bool LenientColliding {
		get { return colliding || prevColliding; }
	}

	void Awake() {
		Blackboard.collisionNormal = this;
	}

	void FixedUpdate() {
		prevColliding = colliding;
		colliding = false;
	}

	void OnCollisionStay( Collision coll ) {
		up = coll.contacts[0].normal;
		colliding = true;
	}
}
