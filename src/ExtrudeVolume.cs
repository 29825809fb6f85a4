/*
 * Turns the flat mesh on this GameObject into a closed volume by adding an offset copy of every
 * vertex and joining the two layers. Extrude reads the shared mesh through the MeshFilter cached
 * in Awake. It builds new vertex, UV and index arrays, writes them back, then recomputes normals
 * and bounds.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// EXTRUDE A SHAPE TO A VOLUME OBJECT
/// </summary>
[ExecuteInEditMode]
public class ExtrudeVolume : MonoBehaviour {
		public bool inverse = false;
		public Vector3 extrusionDirection = Vector3.forward;
		public List<Vector3> extrusionDirections;
		MeshFilter mf;
	
		void Awake() {
				mf = GetComponent<MeshFilter>();
				// An unset or empty direction list gets a two-entry default, because Extrude sizes
				// its buffers from this list's count.
				if (extrusionDirections == null || extrusionDirections.Count == 0)
						extrusionDirections = new List<Vector3>{Vector3.forward, Vector3.forward+Vector3.up};
		}

		void Start () {
		
		}
	
		/// <summary>
		/// EXTRUDES THE MESH ALONG THE EXTRUSION DIRECTION
		/// THE BUFFERS ARE SIZED BY THE NUMBER OF VECTORS IN THE EXTRUSION DIRECTION LIST
		/// </summary>
		public void Extrude() {
				Mesh m = mf.sharedMesh;
				
				Vector3[] v = new Vector3[m.vertices.Length * (2 + extrusionDirections.Count - 1)];
				Vector2[] uv = new Vector2[v.Length];
				int[] t = new int[m.triangles.Length * 2 + m.vertices.Length * 2 * 3 * extrusionDirections.Count];
		
				for (int i = 0; i < m.vertices.Length; i++) {
						v[i] = m.vertices[i];
						// The second half holds each vertex moved by extrusionDirection, so index
						// i+count is the copy of vertex i.
						v[i+m.vertices.Length] = m.vertices[i] + extrusionDirection;
						uv[i] = uv[i+m.uv.Length] = m.uv[i];
				}
				for (int i = 0; i < m.triangles.Length; i++) {
						t[i] = m.triangles[i];
						// Writes the offset cap with each triangle's corners reversed so it faces
						// the other way: for i = 0, 1, 2 the targets are slots 2, 1, 0 past the
						// original indices.
						t[m.triangles.Length + (1 + i/3)*3 -1 - (i%3)] = m.triangles[i]+m.vertices.Length;
				}
				for (int i = 0; i < m.vertices.Length; i++) {
						// Side quads start after both caps, six indices per source vertex, joining
						// vertex i to i+1 and wrapping the last vertex to 0. With 4 vertices, i =
						// 3 gives 0, 3, 4, 3, 7, 4; inverse swaps the winding.
						int n = i*6+m.triangles.Length*2;
						if (inverse) {
                			t[n+0] = (0+i)%m.vertices.Length;
                			t[n+1] = (1+i)%m.vertices.Length;
                			t[n+2] = (1+i)%m.vertices.Length + m.vertices.Length;
                			t[n+3] = (0+i)%m.vertices.Length;
                			t[n+4] = (1+i)%m.vertices.Length + m.vertices.Length;
                			t[n+5] = (0+i)%m.vertices.Length + m.vertices.Length;
						} else {
                			t[n+0] = (1+i)%m.vertices.Length;
                			t[n+1] = (0+i)%m.vertices.Length;
                			t[n+2] = (1+i)%m.vertices.Length + m.vertices.Length;
                			t[n+3] = (0+i)%m.vertices.Length;
                			t[n+4] = (0+i)%m.vertices.Length + m.vertices.Length;
                			t[n+5] = (1+i)%m.vertices.Length + m.vertices.Length;
						}
				}
				m.vertices = v;
				m.uv = uv;
				m.triangles = t;
				m.RecalculateNormals();
				m.RecalculateBounds();
		}
}
