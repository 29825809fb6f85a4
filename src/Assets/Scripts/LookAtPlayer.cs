/*
 * Turns this object every frame to face the player's camera, keeping world up.
 */
using UnityEngine;

public class LookAtPlayer : MonoBehaviour {
	Transform t;
	Transform player;
	
	void Start () {
		player = Blackboard.playerCharacter.GetComponentInChildren<Camera> ().transform;
		t = transform;
	}
	
	void Update () {
		t.LookAt( player, Vector3.up );
	}
}
