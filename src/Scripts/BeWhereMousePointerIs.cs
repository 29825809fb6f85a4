/*
 * Moves this marker to where the mouse ray hits an IceBerg or Target collider and aligns it to the
 * surface. It hides the marker on a miss. While visible, the arrow fades with distance, the quiver
 * wobbles and the arrow bobs.
 */
using UnityEngine;

public class BeWhereMousePointerIs : MonoBehaviour {
	Transform t;
	public Renderer arrow, graphics;
	Color arrowColor, graphicsColor;
	Transform player;
	Transform ct;
	Camera c;
	public Transform quiver;
	Transform arrowT;
	float arrowH;
	Quaternion arrowRot;

	int layerMask;

	void Awake() {
		t = transform;
	}

	// Use this for initialization
	void Start () {
		player = transform.parent;
		c = player.GetComponentInChildren< Camera >();
		ct = c.transform;

		// One bit per named layer, so the raycast ignores every other layer.
		layerMask = (1 << LayerMask.NameToLayer("IceBerg")) | (1 << LayerMask.NameToLayer("Target"));

		arrowColor = arrow.material.GetColor( "_TintColor" );
		graphicsColor = graphics.material.GetColor( "_TintColor" );

		arrowRot = quiver.localRotation;
		arrowT = arrow.transform;
		arrowH = arrowT.localPosition.z;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		RaycastHit rch;
		Ray ray = c.ScreenPointToRay( Input.mousePosition );
		
		if( Physics.Raycast ( ray, out rch, float.PositiveInfinity, layerMask ) ) {
			t.position = rch.point;
			t.rotation = Quaternion.Lerp( t.rotation, Quaternion.LookRotation( rch.normal, (ct.position-t.position) ), 0.3f );
			arrow.enabled = true;
			graphics.enabled = true;

			// Alpha is the fourth power of half the hit's camera distance over the player's camera
			// distance. A hit twice as far as the player gives 1, and one as far gives 0.0625.
			arrowColor.a = Mathf.Pow( (t.position-ct.position).magnitude*0.5f / (player.position-ct.position).magnitude, 4 );
			arrow.material.SetColor( "_TintColor", arrowColor );

			quiver.localRotation = arrowRot * Quaternion.AngleAxis( Mathf.Sin( 2*Time.time ) * 10, Vector3.forward ) * Quaternion.AngleAxis( Mathf.Sin( Time.time ) * 10, Vector3.up ); 

			// Bobs the arrow forward, between its starting offset and one unit past it.
			arrowT.localPosition = (arrowH + Mathf.Abs( Mathf.Sin( 4*Time.time ) ) ) * Vector3.forward;
		} else {
			arrow.enabled = false;
			graphics.enabled = false;
		}
	}
}
