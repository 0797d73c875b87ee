using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Milling
{
	/// <summary>
	/// Drops the cutter onto the part along a slice: each segment is sampled, and every sample
	/// point is raised until the cutter touches the triangles (never below the minimum height).
	/// </summary>
	internal sealed class ContourSolver
	{
		private Geometry3D geometry;

		private BoundingBox3 box;

		private double minimumZ;

		private TriangleHitTester cutter;

		private double sampling;

		private Slice slice;

		private List<Triangle2> triangles;

		private List<List<TrackedPoint>> contours = new List<List<TrackedPoint>>();

		public void Initialize(Geometry3D geometry, BoundingBox3 box)
		{
			this.geometry = geometry;
			this.box = box;
			triangles = null;
		}

		public void SetMinimumZ(double z)
		{
			minimumZ = z;
		}

		public void SetContext(TriangleHitTester cutter)
		{
			this.cutter = cutter;
			triangles = null;
		}

		public void SetSampling(double sampling)
		{
			this.sampling = sampling;
		}

		public void SetSlice(Slice slice)
		{
			this.slice = slice;
		}

		/// <summary>
		/// One contour per segment of the slice: its points no more than the sampling apart, both
		/// ends included, each dropped onto the part.
		/// </summary>
		public void Compute()
		{
			contours = new List<List<TrackedPoint>>();
			if (slice == null)
				return;
			foreach (Segment2D segment in slice.Segments)
			{
				int n = sampling > 0 ? Math.Max(1, (int)Math.Ceiling(segment.Length / sampling)) : 1;
				List<TrackedPoint> points = new List<TrackedPoint>(n + 1);
				for (int i = 0; i <= n; i++)
				{
					Point2D p = segment.PointAt((double)i / n);
					points.Add(new TrackedPoint(p.X, p.Y, minimumZ));
				}
				ProjectPoints(points);
				contours.Add(points);
			}
		}

		public IEnumerable<List<TrackedPoint>> GetContours()
		{
			return contours;
		}

		/// <summary>
		/// Drops each point onto the part: its Z becomes the height where the cutter touches it,
		/// and its normal the contact.
		/// </summary>
		public void ProjectPoints(List<TrackedPoint> points)
		{
			IList<Triangle2> candidates = GetTriangles();
			foreach (TrackedPoint point in points)
			{
				if (point.Z < minimumZ)
					point.Z = minimumZ;
				Machining3D.DropCutter(cutter, candidates, point);
			}
		}

		/// <summary>
		/// The triangles the cutter can touch within the box (grown by the cutter radius).
		/// </summary>
		private IList<Triangle2> GetTriangles()
		{
			if (triangles != null)
				return triangles;
			double r = cutter.GetTolerance();
			triangles = new List<Triangle2>();
			foreach (Triangle2 t in geometry.Triangles)
				if (box == null || !(t.Owner.Max.X < box.Min.X - r || t.Owner.Min.X > box.Max.X + r || t.Owner.Max.Y < box.Min.Y - r || t.Owner.Min.Y > box.Max.Y + r))
					triangles.Add(t);
			return triangles;
		}
	}
}
