/*
 * A mesh triangle that keeps its vertex indices together with a unit normal, a bounding Range and
 * a mark flag. The point constructors compute the normal and the range up front. ClipByPlane uses
 * the range to reject a plane quickly, then cuts the triangle with a plane of constant third
 * coordinate, uok (filled from Z), to produce a segment.
 */
using System;
using System.Collections.Generic;
using devDept.Geometry;

internal class ShellTriangle : IndexTriangle
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool IsMarked;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Vector3D2 Normal = new Vector3D2();

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ExtentTracker Range = new ExtentTracker();

	public ShellTriangle()
	{
	}

	public ShellTriangle(Vector3D2 p1, Vector3D2 p2, Vector3D2 p3) : this()
	{
		ComputeNormal(p1, p2, p3);

		UpdateRange(p1, p2, p3);
	}

	public ShellTriangle(int v1, int v2, int v3, IList<Point3D> vertices) : base(v1, v2, v3)
	{
		var point3D = vertices[v1];
		var point3D2 = vertices[v2];
		var point3D3 = vertices[v3];
		var p1 = new Vector3D2(point3D.X, point3D.Y, point3D.Z);
		var p2 = new Vector3D2(point3D2.X, point3D2.Y, point3D2.Z);
		var p3 = new Vector3D2(point3D3.X, point3D3.Y, point3D3.Z);
		ComputeNormal(p1, p2, p3);

		UpdateRange(p1, p2, p3);
	}

	public bool ClipByPlane(ref Vector3D2 start, ref Vector3D2 end, double z, Point3D[] vertices)
	{
		// The bounds are strict, so a plane at or outside Range's lowest or highest uok gives no
		// segment.
		if (z <= Range.Min.uok || z >= Range.Max.uok)
		{
			return false;
		}

		var below = new List<Vector3D2>();
		var above = new List<Vector3D2>();
		for (var i = 0; i < 3; i++)
		{
			var index = ToArray()[i];
			var item = new Vector3D2(vertices[index].X, vertices[index].Y, vertices[index].Z);
			// A vertex lying exactly on the plane counts as below.
			if (item.uok <= z)
			{
				below.Add(item);
			}
			else
			{
				above.Add(item);
			}
		}

		if (below.Count == 2)
		{
			// Below vertices have uok <= z and above vertices have uok > z, so no denominator is
			// zero. Example: with the above vertex at z 2, a below vertex at z 0 and a plane at z
			// 1, t is 0.5 and the point is the edge midpoint.
			var t1 = (z - above[0].uok) / (below[0].uok - above[0].uok);
			var t2 = (z - above[0].uok) / (below[1].uok - above[0].uok);
			start = above[0] + (t1 * (below[0] - above[0]));
			end = above[0] + (t2 * (below[1] - above[0]));
			return true;
		}

		// With one vertex below, the segment joins the points where the edges from each of the two
		// above vertices to it meet the plane.
		if (below.Count == 1)
		{
			var t3 = (z - above[0].uok) / (below[0].uok - above[0].uok);
			var t4 = (z - above[1].uok) / (below[0].uok - above[1].uok);
			start = above[0] + (t3 * (below[0] - above[0]));
			end = above[1] + (t4 * (below[0] - above[1]));
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns a new vector, negated when uok is negative, so its uok is never below zero.
	/// </summary>
	public Vector3D2 GetOrientedNormal() => new Vector3D2(Normal.uok < 0.0 ? -1.0 * Normal : Normal);

	protected void ComputeNormal(Vector3D2 p1, Vector3D2 p2, Vector3D2 p3)
	{
		// The normal's direction follows the vertex order, so swapping two vertices flips its
		// sign.
		var cross = (p1 - p2).Cross(p1 - p3);
		cross.Normalize();
		Normal = new Vector3D2(cross.uoi, cross.uoj, cross.uok);
	}

	protected void UpdateRange(Vector3D2 p1, Vector3D2 p2, Vector3D2 p3)
	{
		Range.Reset();
		Range.AddRange(p1, p2, p3);
	}
}
