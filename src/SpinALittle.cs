/*
 * Wobbles the local rotation around the up, forward and right axes with sine-cosine products. Each
 * instance has a random phase offset of 0–100 seconds.
 */
using System;
using UnityEngine;

public class SpinALittle : MonoBehaviour {
	Transform t;
	float offset = 100;

	void Awake() {
		t = transform;
		offset *= UnityEngine.Random.value;
	}

	void Update () {
		float multi = Time.time + offset;
		t.localRotation =
			Quaternion.AngleAxis(Mathf.Sin (multi*0.9f) * Mathf.Cos(multi*1.4f) * 50f, t.up )
			* Quaternion.AngleAxis(Mathf.Sin (multi*0.8f) * Mathf.Cos(multi*2.0f) * 20f, t.forward )
			* Quaternion.AngleAxis(Mathf.Sin (multi*0.7f) * Mathf.Cos(multi*1.3f) * 10f + 20f, t.right );
	}
}
