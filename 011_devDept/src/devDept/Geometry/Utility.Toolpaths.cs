using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Moves every item one place towards the front, the first one to the back: after k calls
		/// the item that was at k is first.
		/// </summary>
		public static void RotateRight<T>(T[] items)
		{
			if (items.Length < 2)
				return;
			T first = items[0];
			for (int i = 0; i < items.Length - 1; i++)
				items[i] = items[i + 1];
			items[items.Length - 1] = first;
		}

		/// <summary>
		/// True when the point lies in the rectangle between the corners (edges included), in XY.
		/// </summary>
		public static bool PointInRect(Point2D point, Point2D min, Point2D max)
		{
			return point.X >= min.X && point.X <= max.X && point.Y >= min.Y && point.Y <= max.Y;
		}

		/// <summary>
		/// True when a span of the polyline (in XY) crosses the segment or overlaps it; with
		/// includeTouching, also when they only touch.
		/// </summary>
		public static bool Intersection2D(IList<Point3D> polyline, Segment2D segment, bool includeTouching)
		{
			for (int i = 0; i < polyline.Count - 1; i++)
				if (Intersect(new Segment2D(polyline[i], polyline[i + 1]), segment, includeTouching))
					return true;
			return false;
		}

		/// <summary>
		/// True when a span of one polyline (in XY) crosses or overlaps a span of the other; with
		/// includeTouching, also when they only touch.
		/// </summary>
		public static bool Intersection2D(IList<Point3D> first, IList<Point3D> second, bool includeTouching)
		{
			for (int i = 0; i < first.Count - 1; i++)
				if (Intersection2D(second, new Segment2D(first[i], first[i + 1]), includeTouching))
					return true;
			return false;
		}

		/// <summary>
		/// How far a curve leaving p0 along d0 and reaching p1 along d1 strays from the chord
		/// p0-p1, taken as the distance from the chord of the corner where the two tangent lines
		/// (nearly) meet; the parameter is where along the chord (0 to 1) that corner lies. Zero,
		/// at the middle, when the tangents are parallel.
		/// </summary>
		public static double GetDeviation(Point3D p0, Vector3D d0, Point3D p1, Vector3D d1, out double parameter)
		{
			parameter = 0.5;
			Vector3D chord = new Vector3D(p0, p1);
			double length2 = chord.X * chord.X + chord.Y * chord.Y + chord.Z * chord.Z;
			if (length2 == 0)
				return 0;
			if (Intersect3DLines(p0, d0, p1, d1, out double _, out double _, out Point3D corner) != 0 || corner == null)
				return 0;
			double t = ((corner.X - p0.X) * chord.X + (corner.Y - p0.Y) * chord.Y + (corner.Z - p0.Z) * chord.Z) / length2;
			parameter = Math.Max(0, Math.Min(1, t));
			Point3D foot = new Point3D(p0.X + parameter * chord.X, p0.Y + parameter * chord.Y, p0.Z + parameter * chord.Z);
			return Point3D.Distance(corner, foot);
		}

		private static bool Intersect(Segment2D a, Segment2D b, bool includeTouching)
		{
			if (a.LengthSquared == 0 || b.LengthSquared == 0)
				return false;
			segmentIntersectionType type = Segment2D.Intersection(a, b, out Point2D _, out Point2D _, TOL9);
			switch (type)
			{
				case segmentIntersectionType.Disjoint:
					return false;
				case segmentIntersectionType.Cross:
				case segmentIntersectionType.OverlapInSegment:
					return true;
				default:
					return includeTouching;
			}
		}
	}
}
