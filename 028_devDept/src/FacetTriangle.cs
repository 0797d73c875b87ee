/*
 * A mesh triangle that caches its unit normal and bounding box, both computed from its three
 * corners at construction, and that can be cut by a horizontal plane.
 */
using System.Collections.Generic;
using devDept.Geometry;

internal class FacetTriangle : IndexTriangle
{
	public bool isDegenerate;

	public Coord3 normal = new Coord3();

	public BoundingBox bounds = new BoundingBox();

	public FacetTriangle()
	{
	}

	public FacetTriangle(Coord3 first, Coord3 second, Coord3 third)
	{
		ComputeNormal(first, second, third);
		UpdateBounds(first, second, third);
	}

	public FacetTriangle(int v1, int v2, int v3, IList<Point3D> vertices) : base(v1, v2, v3)
	{
		Point3D p1 = vertices[v1];
		Point3D p2 = vertices[v2];
		Point3D p3 = vertices[v3];
		Coord3 first = new Coord3(p1.X, p1.Y, p1.Z);
		Coord3 second = new Coord3(p2.X, p2.Y, p2.Z);
		Coord3 third = new Coord3(p3.X, p3.Y, p3.Z);
		ComputeNormal(first, second, third);
		UpdateBounds(first, second, third);
	}

	/// <summary>
	/// Returns the segment where plane z crosses the triangle. z must lie strictly inside the
	/// cached Z bounds, so a plane at the lowest or highest Z yields false.
	/// </summary>
	public bool Clip(ref Coord3 start, ref Coord3 end, double z, Point3D[] vertices)
	{
		if (z <= bounds.Min.Z || z >= bounds.Max.Z)
		{
			return false;
		}
		List<Coord3> below = new List<Coord3>();
		List<Coord3> above = new List<Coord3>();
		for (int i = 0; i < 3; i++)
		{
			int index = this[i];
			Coord3 point = new Coord3(vertices[index].X, vertices[index].Y, vertices[index].Z);
			if (point.Z <= z)
			{
				below.Add(point);
			}
			else
			{
				above.Add(point);
			}
		}
		// One vertex above: both endpoints lie on edges from that vertex. For corner heights 0, 0
		// and 2 with z = 1, t1 = (1 - 2) / (0 - 2) = 0.5, which gives the edge midpoints.
		if (below.Count == 2)
		{
			double t1 = (z - above[0].Z) / (below[0].Z - above[0].Z);
			double t2 = (z - above[0].Z) / (below[1].Z - above[0].Z);
			start = above[0] + t1 * (below[0] - above[0]);
			end = above[0] + t2 * (below[1] - above[0]);
			return true;
		}
		// Two vertices above: each endpoint lies on the edge from one upper vertex to the single
		// lower vertex.
		if (below.Count == 1)
		{
			double t1 = (z - above[0].Z) / (below[0].Z - above[0].Z);
			double t2 = (z - above[1].Z) / (below[0].Z - above[1].Z);
			start = above[0] + t1 * (below[0] - above[0]);
			end = above[1] + t2 * (below[0] - above[1]);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Negates the normal when its Z is negative, so the result points toward non-negative Z.
	/// </summary>
	public Coord3 GetFacingNormal()
	{
		return new Coord3(normal.Z < 0d ? -1d * normal : normal);
	}

	protected void ComputeNormal(Coord3 first, Coord3 second, Coord3 third)
	{
		// The sign of the normal follows the corner order, since swapping two corners reverses the
		// cross product.
		Coord3 edge1 = first - second;
		Coord3 edge2 = first - third;
		Coord3 cross = edge1.Cross(edge2);
		cross.Normalize();
		normal = new Coord3(cross.X, cross.Y, cross.Z);
	}

	protected void UpdateBounds(Coord3 first, Coord3 second, Coord3 third)
	{
		bounds.Reset();
		bounds.Include(first, second, third);
	}
}
