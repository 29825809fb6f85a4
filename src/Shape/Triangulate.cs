using UnityEngine;
using System.Collections.Generic;

public class Triangulate
{
    public Triangulate(){}
	
    // triangulate a contour/polygon, places results in lists
    // as series of triangles.
    static float EPSILON=0.0000000001f;
	
	/// <summary>
	/// This is the shoelace area in the xy plane, ignoring z, and it is positive for
	/// counter-clockwise order. Example: the unit square (0,0),(1,0),(1,1),(0,1) gives 1.
	/// </summary>
	float Area(List<Vector3> contour)
	{
	
		int n = contour.Count;
	
		float A=0.0f;
	
    	for(int p=n-1,q=0; q<n; p=q++)
		{
			A += contour[p].x*contour[q].y - contour[q].x*contour[p].y;
		}
		return A*0.5f;
	}
	
   /*
     InsideTriangle decides if a point P is Inside of the triangle
     defined by A, B, C.
   */
	bool InsideTriangle(float Ax, float Ay,float Bx, float By,float Cx, float Cy,float Px, float Py)
	
	{
		// A point on an edge counts as inside because of >=. The test assumes A, B and C run
		// counter-clockwise.
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;
	
		ax = Cx - Bx;  ay = Cy - By;
		bx = Ax - Cx;  by = Ay - Cy;
		cx = Bx - Ax;  cy = By - Ay;
		apx= Px - Ax;  apy= Py - Ay;
		bpx= Px - Bx;  bpy= Py - By;
		cpx= Px - Cx;  cpy= Py - Cy;
	
		aCROSSbp = ax*bpy - ay*bpx;
		cCROSSap = cx*apy - cy*apx;
		bCROSScp = bx*cpy - by*cpx;
	
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
	
	bool Snip(List<Vector3> contour, int u, int v, int w, int n, int[] V)
	{
		int p;
		float Ax, Ay, Bx, By, Cx, Cy, Px, Py;
	
		Ax = contour[V[u]].x;
      	Ay = contour[V[u]].y;
	
      	Bx = contour[V[v]].x;
      	By = contour[V[v]].y;
	
      	Cx = contour[V[w]].x;
      	Cy = contour[V[w]].y;
	
		// Rejects corners that turn clockwise or are nearly collinear, which cannot be cut as
		// ears.
		if ( EPSILON > (((Bx-Ax)*(Cy-Ay)) - ((By-Ay)*(Cx-Ax))) ) return false;
	
		for (p=0;p<n;p++)
		{
			// Skipping is by slot, so a duplicate of a corner in another slot is still tested.
			if( (p == u) || (p == v) || (p == w) ) continue;
			Px = contour[V[p]].x;
			Py = contour[V[p]].y;
			if (InsideTriangle(Ax,Ay,Bx,By,Cx,Cy,Px,Py)) return false;
		}
	
		return true;
	}
	
	public bool Process(List<Vector3> contour, ref List<Vector3> result, ref List<int> resultTris)
	{
		/* allocate and initialize list of Vertices in polygon */
		int tricount = 0;
		int n = contour.Count;
	
		if ( n < 3 ) return false;
	
		// V maps the shrinking polygon onto contour indices. It is reversed for clockwise input so
		// every ear is counter-clockwise.
		int[] V = new int[n];
	
		/* we want a counter-clockwise polygon in V */
		if ( 0.0f < Area(contour) )
			for (int v=0; v<n; v++) V[v] = v;
		else
			for(int v=0; v<n; v++) V[v] = (n-1)-v;
	
		int nv = n;
	
		/*  remove nv-2 Vertices, creating 1 triangle every time */
		int count = 2*nv;   /* error detection */
	
		// After 2*nv tries without cutting an ear, it returns false. Triangles already added stay
		// in the result lists.
		for(int m=0, v=nv-1; nv>2; )
		{
			/* if we loop, it is probably a non-simple polygon */
			if (0 >= (count--))
			{
				//** Triangulate: ERROR - probable bad polygon!
				return false;
			}
	
			/* three consecutive vertices in current polygon, <u,v,w> */
			int u = v  ; if (nv <= u) u = 0;     /* previous */

			v = u+1; if (nv <= v) v = 0;     /* new v    */
			int w = v+1; if (nv <= w) w = 0;     /* next     */
	
			if ( Snip(contour,u,v,w,nv,V) )
			{
				int a,b,c;
	
				/* true names of the vertices */
				a = V[u]; b = V[v]; c = V[w];
	
				/* output Triangle */
				if (result!=null) {
					result.Add( contour[a] );
					result.Add( contour[b] );
					result.Add( contour[c] );
				}
				if (resultTris!=null) {
					// Indices refer to the original contour and are written in reverse of the ear
					// order.
					resultTris.Add( (c) );
					resultTris.Add( (b) );
					resultTris.Add( (a) );
				}
				
				tricount++;
	
				/* remove v from remaining polygon */
				for(int k = v, d = v+1; d < nv; k++, d++) V[k] = V[d];
				nv--;
	
				/* resest error detection counter */
				count = 2*nv;
			}
		}
	
		return true;
	}
}
