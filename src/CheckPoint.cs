/*
 * Marks a spawn point whose number orders it among the level's checkpoints, with 0 as the start.
 * It exposes its transform's pose and a start velocity given in its local axes.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour {
	private Transform startPoint;
	public Vector3 _startVelocity = Vector3.zero;
	public int checkPointNumber;
	
	public Vector3 StartPosition {
		get { return startPoint.position; }
	}
	public Quaternion StartRotation {
		get { return startPoint.rotation; }
	}
	public Vector3 StartVelocity {
		// The velocity is given in the checkpoint's local axes: (0, 0, 5) gives 5 units per second
		// along its forward direction.
		get { return startPoint.right * _startVelocity.x + startPoint.up * _startVelocity.y + startPoint.forward * _startVelocity.z; }
	}

	// Use this for initialization
	void Awake () {
		startPoint = transform;
	}
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
