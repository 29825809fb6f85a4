using UnityEngine;

/// <summary>
/// This is the editor action a control point stands for.
/// </summary>
public enum ControlPointType { move, delete, add, select };

public delegate void SetControlPoint(ControlPoint cp);

public class ControlPoint {

	/// <summary>
	/// AN ID NOT DEPENDENT ON ARRAY INDEX BUT ANY INFORMATION REGARDING CONTROLPOINTS
	/// </summary>
	public int id;
	/// <summary>
	/// POSITION IN THE PARENT OBJECT'S COORDINATES!!
	/// </summary>
	public Vector3 position;
	/// <summary>
	/// HELPER TO SET THE CONTROL POINT SOMEWHAT RELATIVE TO THE MOUSE LOCATION
	/// </summary>
	public Vector3 changedPosition;
	public bool triggered; // tells if the control point has been used, and the generic shape has been regenerated
	public ControlPointType type;
	
	public Transform parent;
	public bool selected;
	
	/// <summary>
	/// changedPosition starts equal to position, so an untouched point shows no pending move.
	/// </summary>
	public ControlPoint(int id, Vector3 localPosition, Transform parent, ControlPointType type) {
		this.id = id;
		position = localPosition;
		this.type = type;
		changedPosition = position;
		triggered= false;
		this.parent = parent;
	}
	
	/// <summary>
	/// CALCULATES THE POSITION IN WORLD COORDINATES --> READ-WRITE
	/// </summary>
	/// <value>The world position.</value>
	public Vector3 WorldPosition {
		// Vector3 becomes a Vector4 with w = 0, so the matrix applies only rotation and scale.
		// Adding parent.position supplies the translation, and parent must not be null.
		get { return (Vector3)(parent.localToWorldMatrix * position) +parent.position; }
		set { position = parent.worldToLocalMatrix * (value - parent.position); }
	}
	
	/// <summary>
	/// CALCULATES THE CHANGED POSITION IN WORLD COORDINATES --> READ-WRITE
	/// </summary>
	/// <value>The world position.</value>
	public Vector3 ChangedWorldPosition {
		get { return (Vector3)(parent.localToWorldMatrix * changedPosition) +parent.position; }
		// This is the inverse of the getter, with the same w = 0 handling.
		set { changedPosition = parent.worldToLocalMatrix * (value - parent.position); }
	}
	
	public void Trigger() {
		triggered = true;
	}
	
	/// <summary>
	/// Only the pending position changes; position itself is left as it is.
	/// </summary>
	public void MoveTo(Vector3 position) {
		changedPosition = position;
	}
}
