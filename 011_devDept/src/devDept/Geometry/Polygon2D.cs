using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// A closed 2D polygon (the edge from the last point back to the first is implied) with its
	/// bounding rectangle.
	/// </summary>
	[Serializable]
	public class Polygon2D
	{
		/// <summary>Relative tolerance: a point within this fraction of the given size of an edge lies on it.</summary>
		private const double BoundaryTolerance = 1e-9;

		/// <summary>The vertices.</summary>
		public Point2D[] Points;

		/// <summary>Lower corner of the bounding rectangle, set by <see cref="UpdateBoundingRect"/>.</summary>
		public Point2D Min;

		/// <summary>Upper corner of the bounding rectangle, set by <see cref="UpdateBoundingRect"/>.</summary>
		public Point2D Max;

		/// <summary>Creates a polygon of the given number of vertices, all null until set.</summary>
		public Polygon2D(int count)
		{
			Points = new Point2D[count];
		}

		/// <summary>Creates a polygon from its vertices (the list is copied, the points are not).</summary>
		public Polygon2D(IList<Point2D> points)
		{
			Points = new Point2D[points.Count];
			points.CopyTo(Points, 0);
			UpdateBoundingRect();
		}

		/// <summary>Size of the bounding rectangle.</summary>
		public Size2D Size => new Size2D(Min, Max);

		/// <summary>Computes Min and Max from the vertices.</summary>
		public void UpdateBoundingRect()
		{
			Min = Point2D.MaxValue;
			Max = Point2D.MinValue;
			Utility.UpdateMinMax(null, Points, Points.Length, Min, Max);
		}

		internal IEnumerable<Segment2D> Edges()
		{
			for (int i = 0, j = Points.Length - 1; i < Points.Length; j = i++)
				yield return new Segment2D(Points[j], Points[i]);
		}

		/// <summary>
		/// Where a point lies: Onto when it is within 1e-9 times size of an edge, else Inside or
		/// Outside by the even-odd rule.
		/// </summary>
		public pointStatusType IsPointInside(Point2D point, double size)
		{
			double tolerance = BoundaryTolerance * size;
			foreach (Segment2D edge in Edges())
				if (Point2D.Distance(edge.PointAt(edge.ClosestPointTo(point)), point) <= tolerance)
					return pointStatusType.Onto;
			return Utility.PointInPolygon(point, Points) ? pointStatusType.Inside : pointStatusType.Outside;
		}

		/// <summary>
		/// How another polygon lies against this one: Over when their edges cross or this one is
		/// inside it, In when it is inside this one, On when they only touch, else Out.
		/// </summary>
		public polygonStatusType IsPolygonInside(Polygon2D other, double size)
		{
			double tolerance = BoundaryTolerance * size;
			bool touch = false;
			foreach (Segment2D a in Edges())
				foreach (Segment2D b in other.Edges())
				{
					segmentIntersectionType type = Segment2D.Intersection(a, b, out Point2D _, out Point2D _, tolerance);
					if (type == segmentIntersectionType.Cross || type == segmentIntersectionType.OverlapInSegment)
						return polygonStatusType.Over;
					if (type != segmentIntersectionType.Disjoint)
						touch = true;
				}
			foreach (Point2D p in other.Points)
			{
				pointStatusType status = IsPointInside(p, size);
				if (status == pointStatusType.Inside)
					return polygonStatusType.In;
				if (status == pointStatusType.Outside)
					break;
			}
			foreach (Point2D p in Points)
				if (other.IsPointInside(p, size) == pointStatusType.Inside)
					return polygonStatusType.Over;
			return touch ? polygonStatusType.On : polygonStatusType.Out;
		}

		/// <summary>True when the segment crosses or touches an edge.</summary>
		public bool Intersect(Segment2D segment)
		{
			foreach (Segment2D edge in Edges())
				if (Segment2D.Intersection(edge, segment, out Point2D _))
					return true;
			return false;
		}

		/// <summary>The points where the segment crosses or touches an edge, one for each edge it meets.</summary>
		public List<Point2D> IntersecWithCrossAndT(Segment2D segment)
		{
			List<Point2D> points = new List<Point2D>();
			foreach (Segment2D edge in Edges())
				if (Segment2D.IntersectionAndT(edge, segment, out Point2D point))
					points.Add(point);
			return points;
		}
	}
}
