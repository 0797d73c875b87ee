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
