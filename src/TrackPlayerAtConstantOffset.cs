/*
 * Keeps the object at the offset from the player measured in Start, and does nothing while no
 * player exists.
 */
using UnityEngine;

public class TrackPlayerAtConstantOffset : MonoBehaviour {
	Vector3 offset;
	
	void Start () {
		if (Blackboard.playerCharacter == null) { return; }
		offset = Blackboard.playerCharacter.transform.position - transform.position;
	}

	void Update () {
		if (Blackboard.playerCharacter == null) { return; }
		transform.position = Blackboard.playerCharacter.transform.position - offset;
	}
}
