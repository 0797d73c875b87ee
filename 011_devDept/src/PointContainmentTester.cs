/*
 * Counts how many distinct triangles of a mesh a probe segment crosses. An odd count returns 1, an
 * even count 0, and -1 flags a parallel or edge-touching hit. The visited-vertex and visited-edge
 * sets make a crossing that lands on a vertex or edge shared by several triangles count once.
 * These sets live on the instance and CountCrossings does not clear them, so they carry over
 * between calls on the same object.
 */
using System;
using System.Collections.Generic;

internal class PointContainmentTester
{
	protected System.Collections.Generic.IList<devDept.Geometry.Point3D> Points;

	protected System.Collections.Generic.IList<devDept.Geometry.IndexTriangle> Triangles;

	protected System.Collections.Generic.IList<devDept.Geometry.IndexLine> Lines;

	/// <summary>
	/// Maps the smaller vertex index of each recorded edge to the larger indices paired with it.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> visitedEdges = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();

	/// <summary>
	/// Kept sorted so that the BinarySearch in TryAddVertex gives correct answers.
	/// </summary>
	private System.Collections.Generic.List<int> visitedVertices = new System.Collections.Generic.List<int>();

	public PointContainmentTester(System.Collections.Generic.IList<devDept.Geometry.Point3D> points, System.Collections.Generic.IList<devDept.Geometry.IndexTriangle> triangles, System.Collections.Generic.IList<devDept.Geometry.IndexLine> lines)
	{
		this.Points = points;
		this.Triangles = triangles;
		this.Lines = lines;
	}

	/// <summary>
	/// Returns true and records the vertex the first time it is seen, and false afterwards. Sorting
	/// after each Add keeps the list ready for the next binary search.
	/// </summary>
	protected virtual bool TryAddVertex(int vertex)
	{
		bool result;
		if (this.visitedVertices.BinarySearch(vertex) >= 0)
		{
			result = false;
		}
		else
		{
			this.visitedVertices.Add(vertex);
			this.visitedVertices.Sort();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Stores each edge with the smaller index first, so (5, 2) and (2, 5) are the same edge.
	/// </summary>
	protected virtual bool TryAddEdge(int first, int second)
	{
		int low;
		int high;
		if (first < second)
		{
			low = first;
			high = second;
		}
		else
		{
			low = second;
			high = first;
		}
		bool result;
		if (this.visitedEdges.ContainsKey(low))
		{
			if (this.visitedEdges[low].Contains(high))
			{
				result = false;
				return result;
			}
			this.visitedEdges[low].Add(high);
		}
		else
		{
			System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
			list.Add(high);
			this.visitedEdges.Add(low, list);
		}
		result = true;
		return result;
	}

	/// <summary>
	/// Each triangle passes a cheap range test, then an intersection with the segment. A hit counts
	/// only if IsNewHit accepts it and an equal point is not already in hits.
	/// </summary>
	public int CountCrossings(devDept.Geometry.Segment3D segment, devDept.Geometry.Point3D point, devDept.Geometry.Utility.ProbeMode mode)
	{
		System.Collections.Generic.List<devDept.Geometry.Point3D> hits = new System.Collections.Generic.List<devDept.Geometry.Point3D>();
		double x = point.X;
		double y = point.Y;
		double z = point.Z;
		for (int i = 0; i < this.Triangles.Count; i++)
		{
			devDept.Geometry.IndexTriangle triangle = this.Triangles[i];
			devDept.Geometry.Point3D p1 = this.Points[triangle.V1];
			devDept.Geometry.Point3D p2 = this.Points[triangle.V2];
			devDept.Geometry.Point3D p3 = this.Points[triangle.V3];
			if (this.SpansProbe(p1, p2, p3, x, y, z, mode))
			{
				devDept.Geometry.Point3D hit;
				double u;
				double v;
				if (segment.IntersectWith(p1, p2, p3, true, out hit, out u, out v) && this.IsNewHit(u, v, triangle))
				{
					if (!hits.Contains(hit))
					{
						hits.Add(hit);
						devDept.Geometry.Vector3D normal = new devDept.Geometry.Vector3D(p1, p2, p3);
						// Returns -1 when the product of the segment direction and the triangle
						// normal is below 0.001, that is, when the segment runs nearly along the
						// triangle's plane.
						if (System.Math.Abs(new devDept.Geometry.Vector3D(segment.P0, segment.P1) * normal) < 0.001)
						{
							return -1;
						}
						// A new hit within Utility.alsn of any of the given lines also gives -1.
						if (this.Lines != null)
						{
							foreach (devDept.Geometry.IndexLine line in this.Lines)
							{
								devDept.Geometry.Segment3D edge = new devDept.Geometry.Segment3D(this.Points[line.V1], this.Points[line.V2]);
								double parameter = edge.ClosestPointTo(hit);
								devDept.Geometry.Point3D closest = edge.PointAt(parameter);
								if (hit.DistanceTo(closest) < devDept.Geometry.Utility.alsn)
								{
									return -1;
								}
							}
						}
					}
				}
			}
		}
		int crossings;
		// The result is the parity of the distinct hits: 3 hits give 1, and 2 hits give 0.
		if (hits.Count % 2 != 0)
		{
			crossings = 1;
		}
		else
		{
			crossings = 0;
		}
		return crossings;
	}

	/// <summary>
	/// Skips triangles lying entirely on one side of the probe point across either of the two axes
	/// perpendicular to the probe direction. With no axis (Undefined) every triangle is tested.
	/// </summary>
	private bool SpansProbe(devDept.Geometry.Point3D p1, devDept.Geometry.Point3D p2, devDept.Geometry.Point3D p3, double x, double y, double z, devDept.Geometry.Utility.ProbeMode mode)
	{
		bool outside = false;
		switch (mode)
		{
		case devDept.Geometry.Utility.ProbeMode.X:
			// Comparisons are strict, so a triangle with a vertex exactly at the probe coordinate
			// is still tested.
			outside = ((p1.Z > z && p2.Z > z && p3.Z > z) || (p1.Y > y && p2.Y > y && p3.Y > y) || (p1.Z < z && p2.Z < z && p3.Z < z) || (p1.Y < y && p2.Y < y && p3.Y < y));
			break;
		case devDept.Geometry.Utility.ProbeMode.Y:
			outside = ((p1.Z > z && p2.Z > z && p3.Z > z) || (p1.X > x && p2.X > x && p3.X > x) || (p1.Z < z && p2.Z < z && p3.Z < z) || (p1.X < x && p2.X < x && p3.X < x));
			break;
		case devDept.Geometry.Utility.ProbeMode.Z:
			outside = ((p1.Y > y && p2.Y > y && p3.Y > y) || (p1.X > x && p2.X > x && p3.X > x) || (p1.Y < y && p2.Y < y && p3.Y < y) || (p1.X < x && p2.X < x && p3.X < x));
			break;
		case devDept.Geometry.Utility.ProbeMode.Undefined:
			break;
		}
		bool result;
		if (outside)
		{
			result = false;
			return result;
		}
		result = true;
		return result;
	}

	/// <summary>
	/// Classifies the hit by its triangle parameters u and v, within Utility.also. u≈0 with v≈0 is
	/// V1, u≈0 with v≈1 is V3, and u≈1 with v≈0 is V2. Otherwise u≈0, v≈0 and u+v≈1 mark the edges
	/// V1-V3, V1-V2 and V2-V3. For example, u = 0 and v = 0.4 records edge V1-V3, so a neighbouring
	/// triangle hitting that same edge later gets false.
	/// </summary>
	private bool IsNewHit(double u, double v, devDept.Geometry.IndexTriangle triangle)
	{
		if (System.Math.Abs(u) <= devDept.Geometry.Utility.also)
		{
			if (System.Math.Abs(v) <= devDept.Geometry.Utility.also)
			{
				if (!this.TryAddVertex(triangle.V1))
				{
					return false;
				}
			}
			else if (System.Math.Abs(v - 1.0) <= devDept.Geometry.Utility.also)
			{
				if (!this.TryAddVertex(triangle.V3))
				{
					return false;
				}
			}
			else if (!this.TryAddEdge(triangle.V1, triangle.V3))
			{
				return false;
			}
		}
		else if (System.Math.Abs(u - 1.0) <= devDept.Geometry.Utility.also)
		{
			if (System.Math.Abs(v) <= devDept.Geometry.Utility.also && !this.TryAddVertex(triangle.V2))
			{
				return false;
			}
		}
		else if (System.Math.Abs(v) <= devDept.Geometry.Utility.also)
		{
			if (!this.TryAddEdge(triangle.V1, triangle.V2))
			{
				return false;
			}
		}
		else if (System.Math.Abs(v + u - 1.0) <= devDept.Geometry.Utility.also)
		{
			if (!this.TryAddEdge(triangle.V2, triangle.V3))
			{
				return false;
			}
		}
		return true;
	}
}
