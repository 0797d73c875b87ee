using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A 2D line segment from P0 to P1, parameterised as P0 + t (P1 - P0).
	/// </summary>
	[Serializable]
	public class Segment2D : ICloneable
	{
		/// <summary>Start point.</summary>
		public Point2D P0;

		/// <summary>End point.</summary>
		public Point2D P1;

		/// <summary>Creates a segment with both ends at the origin.</summary>
		public Segment2D() : this(Point2D.Origin, Point2D.Origin)
		{
		}

		/// <summary>Creates a segment between two points.</summary>
		public Segment2D(Point2D p0, Point2D p1)
		{
			P0 = p0;
			P1 = p1;
		}

		/// <summary>Creates a segment from the coordinates of its ends.</summary>
		public Segment2D(double x0, double y0, double x1, double y1) : this(new Point2D(x0, y0), new Point2D(x1, y1))
		{
		}

		/// <summary>Length of the segment.</summary>
		public double Length => Point2D.Distance(P0, P1);

		/// <summary>Squared length of the segment.</summary>
		public double LengthSquared => Point2D.DistanceSquared(P0, P1);

		/// <summary>The point halfway along the segment.</summary>
		public Point2D MidPoint => Point2D.MidPoint(P0, P1);

		/// <summary>The vector P1 - P0.</summary>
		public Vector2D Direction => new Vector2D(P0, P1);

		/// <summary>The unit vector from P0 towards P1 (zero for a point).</summary>
		public Vector2D Tan()
		{
			Vector2D tangent = Direction;
			tangent.Normalize();
			return tangent;
		}

		/// <summary>The point at parameter t (0 at P0, 1 at P1).</summary>
		public Point2D PointAt(double t)
		{
			return new Point2D(P0.X + t * (P1.X - P0.X), P0.Y + t * (P1.Y - P0.Y));
		}

		/// <summary>The parameter of the projection of a point on the infinite line (0 when the segment is a point).</summary>
		public double Project(Point2D point)
		{
			double len2 = LengthSquared;
			if (len2 == 0)
				return 0;
			return ((point.X - P0.X) * (P1.X - P0.X) + (point.Y - P0.Y) * (P1.Y - P0.Y)) / len2;
		}

		/// <summary>The parameter, in [0, 1], of the point of the segment closest to a point.</summary>
		public double ClosestPointTo(Point2D point)
		{
			return Math.Max(0, Math.Min(1, Project(point)));
		}

		/// <summary>Transforms both ends in place.</summary>
		public void TransformBy(Transformation transformation)
		{
			P0 = transformation * P0;
			P1 = transformation * P1;
		}

		/// <summary>
		/// Parameters of the crossing of the lines through two segments. False when they are parallel
		/// (cross product of the directions within parallelTolerance of the product of the lengths).
		/// </summary>
		private static bool LineParameters(Segment2D a, Segment2D b, double parallelTolerance, out double t, out double u)
		{
			double dx1 = a.P1.X - a.P0.X, dy1 = a.P1.Y - a.P0.Y;
			double dx2 = b.P1.X - b.P0.X, dy2 = b.P1.Y - b.P0.Y;
			double cross = dx1 * dy2 - dy1 * dx2;
			t = u = 0;
			if (Math.Abs(cross) <= parallelTolerance * Math.Sqrt((dx1 * dx1 + dy1 * dy1) * (dx2 * dx2 + dy2 * dy2)))
				return false;
			double rx = b.P0.X - a.P0.X, ry = b.P0.Y - a.P0.Y;
			t = (rx * dy2 - ry * dx2) / cross;
			u = (rx * dy1 - ry * dx1) / cross;
			return true;
		}

		/// <summary>The crossing point of the infinite lines through two segments. False when they are parallel.</summary>
		public static bool IntersectionLine(Segment2D a, Segment2D b, out Point2D intersection)
		{
			intersection = null;
			if (!LineParameters(a, b, 1e-12, out double t, out double _))
				return false;
			intersection = a.PointAt(t);
			return true;
		}

		/// <summary>The common point of two non parallel segments, end points included.</summary>
		public static bool Intersection(Segment2D a, Segment2D b, out Point2D intersection)
		{
			intersection = null;
			if (!LineParameters(a, b, 1e-12, out double t, out double u))
				return false;
			if (t < 0 || t > 1 || u < 0 || u > 1)
				return false;
			intersection = a.PointAt(t);
			return true;
		}

		/// <summary>Same as <see cref="Intersection(Segment2D, Segment2D, out Point2D)"/>: the common point of two non parallel segments, end points included.</summary>
		public static bool IntersectionAndT(Segment2D a, Segment2D b, out Point2D intersection)
		{
			return Intersection(a, b, out intersection);
		}

		/// <summary>
		/// Classifies how two segments meet, with distances compared to tolerance. first gets the
		/// crossing or touching point, or the first end of a collinear overlap, whose other end goes
		/// to second (null otherwise).
		/// </summary>
		public static segmentIntersectionType Intersection(Segment2D a, Segment2D b, out Point2D first, out Point2D second, double tolerance, double parallelTolerance = 1e-9)
		{
			first = second = null;
			double lenA = a.Length, lenB = b.Length;
			if (!LineParameters(a, b, parallelTolerance, out double t, out double u))
			{
				// Parallel: collinear only when both ends of b are on a's line.
				if (lenA == 0 || DistanceToLine(a, b.P0) > tolerance || DistanceToLine(a, b.P1) > tolerance)
					return segmentIntersectionType.Disjoint;
				double t0 = a.Project(b.P0), t1 = a.Project(b.P1);
				double lo = Math.Max(0, Math.Min(t0, t1)), hi = Math.Min(1, Math.Max(t0, t1));
				double gap = (hi - lo) * lenA;
				if (gap < -tolerance)
					return segmentIntersectionType.Disjoint;
				if (gap <= tolerance)
				{
					first = a.PointAt(Math.Max(0, Math.Min(1, (lo + hi) / 2)));
					return segmentIntersectionType.CollinearEndPointTouch;
				}
				first = a.PointAt(lo);
				second = a.PointAt(hi);
				return segmentIntersectionType.OverlapInSegment;
			}
			double tolA = lenA > 0 ? tolerance / lenA : 0, tolB = lenB > 0 ? tolerance / lenB : 0;
			if (t < -tolA || t > 1 + tolA || u < -tolB || u > 1 + tolB)
				return segmentIntersectionType.Disjoint;
			first = a.PointAt(Math.Max(0, Math.Min(1, t)));
			bool endA = t <= tolA || t >= 1 - tolA;
			bool endB = u <= tolB || u >= 1 - tolB;
			if (endA && endB)
				return segmentIntersectionType.EndPointTouch;
			if (endA || endB)
				return segmentIntersectionType.Touch;
			return segmentIntersectionType.Cross;
		}

		private static double DistanceToLine(Segment2D s, Point2D p)
		{
			return Point2D.Distance(s.PointAt(s.Project(p)), p);
		}

		/// <summary>Returns a copy of this segment.</summary>
		public object Clone()
		{
			return new Segment2D(new Point2D(P0), new Point2D(P1));
		}

		/// <summary>The two ends.</summary>
		public override string ToString()
		{
			return P0 + " - " + P1;
		}
	}
}
