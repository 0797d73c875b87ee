using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A rectangle along its own axes: the corner at Origin, the edge lengths along AxisX and AxisY in
	/// Size, placed in the world by the transformation accumulated on it (none: the identity). The
	/// collision checks compare these boxes before they compare the geometry inside them.
	/// </summary>
	public class OrientedBoundingRect : ICloneable
	{
		/// <summary>The corner of the box with the smallest coordinates along its axes.</summary>
		public Point3D Origin;

		public Vector3D AxisX, AxisY;

		/// <summary>The edge lengths along the axes.</summary>
		public Size3D Size;

		/// <summary>True when the box no longer fits the geometry it was made from and must be made again.</summary>
		public bool ShouldComputeBox { get; set; }

		/// <summary>
		/// Gets the transformation that places the box in the world; null when none was accumulated.
		/// </summary>
		public Transformation AccumulatedTransformation { get; private set; }

		protected OrientedBoundingRect()
		{
		}

		/// <summary>
		/// A rectangle from its corner and its sizes along the X and Y axes.
		/// </summary>
		public OrientedBoundingRect(Point2D origin, double width, double height)
		{
			Origin = new Point3D(origin.X, origin.Y, origin is Point3D p ? p.Z : 0);
			AxisX = Vector3D.AxisX;
			AxisY = Vector3D.AxisY;
			Size = new Size3D(width, height, 0);
		}

		/// <summary>
		/// Places the box by <paramref name="transformation"/> after the transformation it already has.
		/// </summary>
		public void AccumulateTransformation(Transformation transformation)
		{
			if (transformation == null)
				return;

			AccumulatedTransformation = AccumulatedTransformation == null ? (Transformation)transformation.Clone() : transformation * AccumulatedTransformation;
		}

		/// <summary>
		/// Follows a transformation of the geometry: a rotation, translation or uniform scale moves the
		/// box with it; any other scale leaves a box that must be made again from the geometry.
		/// </summary>
		public void TransformBy(Transformation transformation)
		{
			if (transformation.IsScaleFactorUniform())
				AccumulateTransformation(transformation);
			else
				ShouldComputeBox = true;
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// The corners of the box placed in the world.
		/// </summary>
		internal virtual Point3D[] GetCorners()
		{
			Point3D[] corners = new Point3D[4];
			for (int i = 0; i < 4; i++)
				corners[i] = Place(Origin + AxisX * (Size.X * (i & 1)) + AxisY * (Size.Y * ((i >> 1) & 1)));
			return corners;
		}

		protected Point3D Place(Point3D p)
		{
			return AccumulatedTransformation == null ? p : AccumulatedTransformation * p;
		}

		/// <summary>
		/// True when the two rectangles share some area in the XY plane.
		/// </summary>
		public static bool DoOverlap(OrientedBoundingRect first, OrientedBoundingRect second)
		{
			return Overlap2D(first.GetCorners(), second.GetCorners(), false);
		}

		/// <summary>
		/// True when the two rectangles share some area or touch along an edge or at a corner.
		/// </summary>
		public static bool DoOverlapOrTouch(OrientedBoundingRect first, OrientedBoundingRect second)
		{
			return Overlap2D(first.GetCorners(), second.GetCorners(), true);
		}

		/// <summary>
		/// Separating axis test of two convex quadrilaterals (corners 0, 1, 3, 2 around) in the XY plane:
		/// the edge normals of both are the axes tried.
		/// </summary>
		private static bool Overlap2D(Point3D[] a, Point3D[] b, bool touch)
		{
			double tol = Tolerance(a, b);
			foreach (Point3D[] corners in new[] { a, b })
			{
				for (int e = 0; e < 2; e++)
				{
					Point3D from = corners[0], to = corners[e == 0 ? 1 : 2];
					double nx = -(to.Y - from.Y), ny = to.X - from.X;
					double length = Math.Sqrt(nx * nx + ny * ny);
					if (length <= tol)
						continue;
					if (Separated(a, b, new Vector3D(nx / length, ny / length, 0), tol, touch))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True when the projections of the two corner sets on <paramref name="axis"/> are apart: by
		/// more than the tolerance, or, when touching does not count, also when they only touch.
		/// </summary>
		protected static bool Separated(Point3D[] a, Point3D[] b, Vector3D axis, double tol, bool touch)
		{
			Project(a, axis, out double minA, out double maxA);
			Project(b, axis, out double minB, out double maxB);
			if (touch)
				return maxA < minB - tol || maxB < minA - tol;
			return maxA <= minB + tol || maxB <= minA + tol;
		}

		private static void Project(Point3D[] corners, Vector3D axis, out double min, out double max)
		{
			min = double.MaxValue;
			max = double.MinValue;
			foreach (Point3D p in corners)
			{
				double t = p.X * axis.X + p.Y * axis.Y + p.Z * axis.Z;
				min = Math.Min(min, t);
				max = Math.Max(max, t);
			}
		}

		/// <summary>
		/// A distance below which the boxes count as touching: a ten-billionth of the span
		/// of both boxes.
		/// </summary>
		protected static double Tolerance(Point3D[] a, Point3D[] b)
		{
			double span = 0;
			foreach (Point3D[] corners in new[] { a, b })
				foreach (Point3D p in corners)
					span = Math.Max(span, Math.Abs(p.X) + Math.Abs(p.Y) + Math.Abs(p.Z));
			return 1e-10 * Math.Max(span, 1);
		}
	}
}
