/*
 * Bobs the object up and down on a sine wave around its starting position and rocks it slightly,
 * always relative to the pose captured in Start.
 */
using UnityEngine;

public class FloatUpAndDown : MonoBehaviour
{
	Vector3 pos;
	Quaternion rot;
	public float amount = 0.3f;
	public float offset = 3.14f;
	public float speed = 1.5f;

	// Use this for initialization
	void Start ()
	{
		pos = transform.position;
		rot = transform.rotation;
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.position = pos + Vector3.up * Mathf.Sin (Time.time * speed + offset) * amount;
		// The roll swings about 1 degree, and the pitch swings about 2 degrees at 0.9 times the
		// speed and half a cycle out of phase.
		transform.rotation = rot
							* Quaternion.AngleAxis(Mathf.Sin (Time.time * speed + offset), Vector3.forward)
							* Quaternion.AngleAxis(Mathf.Sin (Time.time * speed*0.9f + offset + Mathf.PI) * 2f, Vector3.right);
	}
}
