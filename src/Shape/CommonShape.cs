using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// COMMON SHAPE
/// create a class that inherits from CommonShape and implements two functions. Add the new Test Shape as a GameObject, add an EditorClass for Unity!
/// Have to implement two functions:
/// one to draw a mesh
/// <code>public abstract void GenerateMesh();</code>
/// the other to return a list of control points
/// <code>public abstract List<ControlPoint> GetControlPoints();</code>
/// also the checkbox variable lock xy tells if the shape should be only 2d. 
/// <code>lockXY;</code>
/// </summary>
public abstract class CommonShape : MonoBehaviour {
		[HideInInspector]
		public bool lockXY; //lock the moving to xy-plane
		//lock z is used by child classes only!!
		[HideInInspector]
		public bool lockZ = true; //lock the moving to z-direction --> default for Polygon2d
		/// <summary>
		/// HIDE THE EDITOR 
		/// </summary>
		[HideInInspector]
		public bool hideEditor;
		/// <summary>
		/// DELETION MODE OF NODES
		/// </summary>
		[HideInInspector]
		public bool nodeDeletionMode;
		/// <summary>
		/// ADDITION MODE OF NODES
		/// </summary>
		[HideInInspector]
		public bool nodeAdditionMode;
		/// <summary>
		/// ARE WE DEVELOPING THE SHAPE IN CONSTANT EXTRUSION MODE
		/// </summary>
		[HideInInspector]
		public bool constantExtrusion;
		
		/// <summary>
		/// Unity's null check also catches a destroyed component, which forces a fresh lookup.
		/// </summary>
		ExtrudeVolume _extruder;
		public ExtrudeVolume Extruder { 
			get {
				if (_extruder==null)
					_extruder = gameObject.GetComponent<ExtrudeVolume>();
				return _extruder;
			}
		}
		
		/// <summary>
		/// GENERATE THE MESH TO GIVE A SHAPE TO THIS COMMONSHAPE OBJECT
		/// </summary>
		public abstract void GenerateMesh();
		
		/// <summary>
		/// GET THE CONTROL POINTS TO BE DRAWN AS SPHERES IN THE EDITOR
		/// </summary>
		public abstract List<ControlPoint> GetControlPoints();
		
		/// <summary>
		/// Writes an edited control point back into the shape.
		/// </summary>
		public abstract void SetControlPoint(ControlPoint controlPoint);
		
		/// <summary>
		/// EXTRUDE THE SHAPE
		/// </summary>
		public void Extrude() {
			// ExtrudeVolume reads its MeshFilter in Awake, so this object needs a MeshFilter
			// before extruding.
			if (Extruder == null)
				gameObject.AddComponent<ExtrudeVolume>();
			Extruder.Extrude();
		}
}
