/*
 * Turns the object 2 degrees every frame around an axis whose components drift with time.
 */
using UnityEngine;

public class SpinAllAround : MonoBehaviour {
	Vector3 spinAxis = Vector3.zero;

	void Awake() {
	}

	void Update () {
		spinAxis = new Vector3(Time.time, Time.time*2+120.0f, Time.time*3+240.0f);
		transform.rotation *= Quaternion.AngleAxis(2, spinAxis);
	}
}
