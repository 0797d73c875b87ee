using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// A 2D region bounded by polygons: the outer contour first, then the holes.
	/// </summary>
	[Serializable]
	public class PolyRegion2D
	{
		/// <summary>The contours.</summary>
		public List<Polygon2D> ContourList;

		/// <summary>Creates a region from its contours.</summary>
		public PolyRegion2D(IList<Polygon2D> contours)
		{
			ContourList = new List<Polygon2D>(contours);
		}

		/// <summary>
		/// Creates the region of the contours of a region entity, in its XY: curves are divided
		/// within the tolerance and angle.
		/// </summary>
		public PolyRegion2D(Eyeshot.Entities.Region region, double tolerance, double angle)
		{
			ContourList = new List<Polygon2D>(region.ContourList.Count);
			foreach (Eyeshot.Entities.ICurve c in region.ContourList)
			{
				Eyeshot.Entities.Entity e = (Eyeshot.Entities.Entity)c;
				Point3D[] vertices = e is Eyeshot.Entities.LinearPath ? e.Vertices : null;
				if (vertices == null)
				{
					e = (Eyeshot.Entities.Entity)e.Clone();
					e.Regen(new Eyeshot.RegenParams(tolerance, angle));
					vertices = e.Vertices;
				}
				Point2D[] points = new Point2D[vertices.Length];
				for (int i = 0; i < points.Length; i++)
					points[i] = new Point2D(vertices[i].X, vertices[i].Y);
				ContourList.Add(new Polygon2D(points));
			}
		}

		/// <summary>
		/// A region entity of the contours laid on a plane (their X and Y as plane coordinates).
		/// </summary>
		public Eyeshot.Entities.Region ToRegion(Plane plane)
		{
			List<Eyeshot.Entities.ICurve> curves = new List<Eyeshot.Entities.ICurve>(ContourList.Count);
			foreach (Polygon2D contour in ContourList)
			{
				List<Point2D> points = new List<Point2D>(contour.Points);
				if (points.Count > 0 && points[0].DistanceTo(points[points.Count - 1]) > 1e-12)
					points.Add((Point2D)points[0].Clone());
				curves.Add(new Eyeshot.Entities.LinearPath(plane, points));
			}
			return new Eyeshot.Entities.Region(curves, plane);
		}

		/// <summary>True when the point lies inside an odd number of contours, so a hole inside an outer loop counts as outside.</summary>
		public bool IsPointInside(Point2D point)
		{
			bool inside = false;
			foreach (Polygon2D contour in ContourList)
				if (Utility.PointInPolygon(point, contour.Points))
					inside = !inside;
			return inside;
		}

		/// <summary>
		/// How the box between min and max lies against the region: Over when a contour edge
		/// crosses the box or a contour lies inside it, On when they only touch (within the
		/// tolerance), else In or Out by the box centre.
		/// </summary>
		public polygonStatusType IsBoxInside(Point2D min, Point2D max, double tolerance)
		{
			Polygon2D box = new Polygon2D(new Point2D[] { new Point2D(min.X, min.Y), new Point2D(max.X, min.Y), new Point2D(max.X, max.Y), new Point2D(min.X, max.Y) });
			bool touch = false;
			foreach (Polygon2D contour in ContourList)
			{
				foreach (Segment2D a in box.Edges())
					foreach (Segment2D b in contour.Edges())
					{
						segmentIntersectionType type = Segment2D.Intersection(a, b, out Point2D _, out Point2D _, tolerance);
						if (type == segmentIntersectionType.Cross || type == segmentIntersectionType.OverlapInSegment)
							return polygonStatusType.Over;
						if (type != segmentIntersectionType.Disjoint)
							touch = true;
					}
				foreach (Point2D p in contour.Points)
					if (p.X > min.X && p.X < max.X && p.Y > min.Y && p.Y < max.Y)
						return polygonStatusType.Over;
			}
			if (touch)
				return polygonStatusType.On;
			return Utility.PointInPolygon(Point2D.MidPoint(min, max), ContourList) ? polygonStatusType.In : polygonStatusType.Out;
		}
	}
}
