using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A line segment from P0 to P1, parameterised as P0 + t (P1 - P0).
	/// </summary>
	[Serializable]
	public class Segment3D : ICloneable
	{
		/// <summary>Start point.</summary>
		public Point3D P0;

		/// <summary>End point.</summary>
		public Point3D P1;

		/// <summary>Creates a segment with both ends at the origin.</summary>
		public Segment3D() : this(Point3D.Origin, Point3D.Origin)
		{
		}

		/// <summary>Creates a segment between two points.</summary>
		public Segment3D(Point3D p0, Point3D p1)
		{
			P0 = p0;
			P1 = p1;
		}

		/// <summary>Creates a segment from the coordinates of its ends.</summary>
		public Segment3D(double x0, double y0, double z0, double x1, double y1, double z1) : this(new Point3D(x0, y0, z0), new Point3D(x1, y1, z1))
		{
		}

		/// <summary>Length of the segment.</summary>
		public double Length => Point3D.Distance(P0, P1);

		/// <summary>Squared length of the segment.</summary>
		public double LengthSquared => Point3D.DistanceSquared(P0, P1);

		/// <summary>The vector P1 - P0.</summary>
		public Vector3D Direction => new Vector3D(P0, P1);

		/// <summary>The point halfway along the segment.</summary>
		public Point3D MidPoint => Point3D.MidPoint(P0, P1);

		/// <summary>True when both ends are the same point.</summary>
		public bool IsPoint => P0.X == P1.X && P0.Y == P1.Y && P0.Z == P1.Z;

		/// <summary>The point at parameter t (0 at P0, 1 at P1).</summary>
		public Point3D PointAt(double t)
		{
			return new Point3D(P0.X + t * (P1.X - P0.X), P0.Y + t * (P1.Y - P0.Y), P0.Z + t * (P1.Z - P0.Z));
		}

		/// <summary>The parameter of the projection of a point on the infinite line (0 when the segment is a point).</summary>
		public double Project(Point3D point)
		{
			double len2 = LengthSquared;
			if (len2 == 0)
				return 0;
			return ((point.X - P0.X) * (P1.X - P0.X) + (point.Y - P0.Y) * (P1.Y - P0.Y) + (point.Z - P0.Z) * (P1.Z - P0.Z)) / len2;
		}

		/// <summary>The parameter, in [0, 1], of the point of the segment closest to a point.</summary>
		public double ClosestPointTo(Point3D point)
		{
			return Math.Max(0, Math.Min(1, Project(point)));
		}

		/// <summary>
		/// Intersection with a plane. With extend false the point must lie between the ends.
		/// False when the segment is parallel to the plane.
		/// </summary>
		public bool IntersectWith(Plane plane, bool extend, out Point3D intersection)
		{
			intersection = null;
			double d0 = plane.DistanceTo(P0), d1 = plane.DistanceTo(P1);
			if (d0 == d1)
				return false;
			double t = d0 / (d0 - d1);
			if (!extend && (t < 0 || t > 1))
				return false;
			intersection = PointAt(t);
			return true;
		}

		/// <summary>Intersection with a plane, between the ends.</summary>
		public bool IntersectWith(Plane plane, out Point3D intersection)
		{
			return IntersectWith(plane, false, out intersection);
		}

		/// <summary>
		/// Tells if the ray from P0 (direction given by its per-axis inverse invDir, with sign[i] 1
		/// where that inverse is negative) crosses the box between ray parameters t0 and t1
		/// (slab test).
		/// </summary>
		internal bool IntersectWithInternal(int[] sign, Point3D boxMin, Point3D boxMax, Vector3D invDir, double t0, double t1)
		{
			Point3D[] bounds = { boxMin, boxMax };

			double tmin = (bounds[sign[0]].X - P0.X) * invDir.X;
			double tmax = (bounds[1 - sign[0]].X - P0.X) * invDir.X;
			double tymin = (bounds[sign[1]].Y - P0.Y) * invDir.Y;
			double tymax = (bounds[1 - sign[1]].Y - P0.Y) * invDir.Y;
			if (tmin > tymax || tymin > tmax)
				return false;
			if (tymin > tmin)
				tmin = tymin;
			if (tymax < tmax)
				tmax = tymax;

			double tzmin = (bounds[sign[2]].Z - P0.Z) * invDir.Z;
			double tzmax = (bounds[1 - sign[2]].Z - P0.Z) * invDir.Z;
			if (tmin > tzmax || tzmin > tmax)
				return false;
			if (tzmin > tmin)
				tmin = tzmin;
			if (tzmax < tmax)
				tmax = tzmax;

			return tmin < t1 && tmax > t0;
		}

		/// <summary>
		/// Intersection with the triangle p1 p2 p3, from P0 on: up to P1, or beyond it when extend
		/// is true. u and v are the barycentric weights of p2 and p3 at the hit.
		/// </summary>
		public bool IntersectWith(Point3D p1, Point3D p2, Point3D p3, bool extend, out Point3D intersection, out double u, out double v)
		{
			intersection = null;
			u = v = 0;
			Vector3D dir = Direction, e1 = new Vector3D(p1, p2), e2 = new Vector3D(p1, p3);
			Vector3D h = Vector3D.Cross(dir, e2);
			double a = Vector3D.Dot(e1, h);
			if (Math.Abs(a) <= 1e-14 * dir.Length * e1.Length * e2.Length)
				return false;
			Vector3D r = new Vector3D(p1, P0);
			u = Vector3D.Dot(r, h) / a;
			if (u < 0 || u > 1)
				return false;
			Vector3D q = Vector3D.Cross(r, e1);
			v = Vector3D.Dot(dir, q) / a;
			if (v < 0 || u + v > 1)
				return false;
			double t = Vector3D.Dot(e2, q) / a;
			if (t < 0 || (!extend && t > 1))
				return false;
			intersection = PointAt(t);
			return true;
		}

		/// <summary>Transforms both ends in place.</summary>
		public void TransformBy(Transformation transformation)
		{
			P0 = transformation * P0;
			P1 = transformation * P1;
		}

		/// <summary>
		/// The closest points of the lines through two segments. With extend false both points must
		/// lie within their segments. False when the lines are parallel.
		/// </summary>
		public static bool Intersection(Segment3D s1, Segment3D s2, bool extend, out Point3D p1, out Point3D p2, out double t1, out double t2)
		{
			p1 = p2 = null;
			t1 = t2 = 0;
			Vector3D d1 = s1.Direction, d2 = s2.Direction, r = new Vector3D(s2.P0, s1.P0);
			double a = Vector3D.Dot(d1, d1), b = Vector3D.Dot(d1, d2), c = Vector3D.Dot(d2, d2);
			double d = Vector3D.Dot(d1, r), e = Vector3D.Dot(d2, r);
			double denominator = a * c - b * b;
			if (denominator <= 1e-12 * a * c)
				return false;
			t1 = (b * e - c * d) / denominator;
			t2 = (a * e - b * d) / denominator;
			if (!extend && (t1 < 0 || t1 > 1 || t2 < 0 || t2 > 1))
				return false;
			p1 = s1.PointAt(t1);
			p2 = s2.PointAt(t2);
			return true;
		}

		/// <summary>The closest points of the lines through two segments.</summary>
		public static bool Intersection(Segment3D s1, Segment3D s2, bool extend, out Point3D p1, out Point3D p2)
		{
			return Intersection(s1, s2, extend, out p1, out p2, out double _, out double _);
		}

		/// <summary>True when the two segments lie on the same line (within 1e-9 of its length).</summary>
		public static bool AreCollinear(Segment3D s1, Segment3D s2)
		{
			Vector3D d = s1.Direction;
			double len = d.Length;
			if (len == 0)
				return false;
			double tol = 1e-9 * len;
			return Vector3D.Cross(d, new Vector3D(s1.P0, s2.P0)).Length / len <= tol && Vector3D.Cross(d, new Vector3D(s1.P0, s2.P1)).Length / len <= tol;
		}

		/// <summary>The vector P1 - P0.</summary>
		public static explicit operator Vector3D(Segment3D segment)
		{
			return segment.Direction;
		}

		/// <summary>Returns a copy of this segment.</summary>
		public object Clone()
		{
			return new Segment3D(new Point3D(P0), new Point3D(P1));
		}

		/// <summary>The two ends.</summary>
		public override string ToString()
		{
			return P0 + " - " + P1;
		}
	}
}
