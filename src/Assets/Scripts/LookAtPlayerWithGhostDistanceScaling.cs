/*
 * Faces the player's camera every frame and grows with distance, so the ghost name stays readable
 * far away.
 */
using UnityEngine;

public class LookAtPlayerWithGhostDistanceScaling : MonoBehaviour {
	Transform t;
	Transform player;
	Vector3 originalScale;
	
	void Start () {
		player = Blackboard.playerCharacter.GetComponentInChildren<Camera> ().transform;
		t = transform;
		originalScale = t.localScale;
	}
	
	void Update () {
		t.LookAt( player, Vector3.up );
		float distance = (t.position - player.position).magnitude;

		if (distance < Blackboard.settings.ghostNameScaleMinDistance) {
			t.localScale = originalScale;
		} else {
			// Grows linearly beyond the minimum distance. With minimum 10, multiplier 0.1 and
			// distance 30, the result is three times the original scale.
			t.localScale = originalScale + (originalScale * ((distance - Blackboard.settings.ghostNameScaleMinDistance) * Blackboard.settings.ghostNameScaleDistanceMultiplier));
		}
	}
}
