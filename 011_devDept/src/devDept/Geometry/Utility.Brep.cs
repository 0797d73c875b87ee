using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>Coarse tolerance of the trim and sweep code, absolute or a factor of a length (the TOL3 beside alsn's TOL6 and also's TOL9).</summary>
		internal const double alsm = 1e-3;

		/// <summary>Tolerance used when the caller gives none: the chaining distance of edges and, times a length, a relative one.</summary>
		internal const double DefaultTolerance = 1e-6;

		/// <summary>True when the two axis aligned boxes overlap or touch.</summary>
		public static bool DoOverlapOrTouch(Point3D min1, Point3D max1, Point3D min2, Point3D max2)
		{
			return DoOverlapOrTouch(min1, max1, min2, max2, 0);
		}

		/// <summary>True when the two axis aligned boxes overlap or are within tolerance of touching.</summary>
		public static bool DoOverlapOrTouch(Point3D min1, Point3D max1, Point3D min2, Point3D max2, double tolerance)
		{
			return DoOverlapOrTouch(min1.X, max1.X, min2.X, max2.X, tolerance) && DoOverlapOrTouch(min1.Y, max1.Y, min2.Y, max2.Y, tolerance) && DoOverlapOrTouch(min1.Z, max1.Z, min2.Z, max2.Z, tolerance);
		}

		/// <summary>True when the two boxes overlap or touch; size is the size of their common box.</summary>
		internal static bool DoOverlapOrTouchWithIntersectionBox(Point3D min1, Point3D max1, Point3D min2, Point3D max2, out Size3D size)
		{
			size = IntersectionBox(min1, max1, min2, max2, out Point3D _, out Point3D _);
			return DoOverlapOrTouch(min1, max1, min2, max2);
		}

		/// <summary>A copy of the array holding a clone of each item (null for null).</summary>
		internal static T[] DeepCopy<T>(T[] items) where T : class, ICloneable
		{
			if (items == null)
				return null;

			T[] copy = new T[items.Length];
			for (int i = 0; i < items.Length; i++)
				copy[i] = items[i] == null ? null : (T)items[i].Clone();
			return copy;
		}

		/// <summary>
		/// Index of the outer loop among loops given as lists of curves: the one whose box has the
		/// longest diagonal, as for UtilityEx.GetOuterIndex.
		/// </summary>
		internal static int GetOuterIndex(IList<ICurve>[] loops)
		{
			int outer = -1;
			double maxDiagonal = -1;
			for (int i = 0; i < loops.Length; i++)
			{
				List<Point3D> corners = new List<Point3D>();
				foreach (ICurve curve in loops[i])
				{
					curve.GetNurbsForm().GetTightBBox(out Point3D min, out Point3D max);
					corners.Add(min);
					corners.Add(max);
				}

				ComputeBoundingBox(corners, out Point3D boxMin, out Point3D boxMax);
				double diagonal = corners.Count == 0 ? 0 : boxMin.DistanceTo(boxMax);
				if (diagonal > maxDiagonal)
				{
					maxDiagonal = diagonal;
					outer = i;
				}
			}
			return outer;
		}

		/// <summary>
		/// True when the loop (or a single curve, closed by its chord) runs clockwise seen from the
		/// side the plane normal points to: each of its curves is sampled at eight steps and the
		/// samples are projected on the plane.
		/// </summary>
		internal static bool IsLoopClockwise(ICurve loop, Plane plane)
		{
			const int steps = 8;
			List<Point2D> polygon = new List<Point2D>();
			foreach (ICurve curve in loop.GetIndividualCurves())
			{
				Interval domain = curve.Domain;
				for (int i = 0; i < steps; i++)
					polygon.Add(plane.Project(curve.PointAt(domain.ParameterAt((double)i / steps))));
			}
			if (!loop.IsClosed)
				polygon.Add(plane.Project(loop.EndPoint));
			return IsOrientedClockwise(polygon.ToArray());
		}

		/// <summary>True for a surface that is flat within a millionth of its control box.</summary>
		internal static bool IsPlanar(Surface surface)
		{
			return surface.IsPlanar(surface.GetControlBoxSize().Diagonal * alsn, out Plane _);
		}

		/// <summary>
		/// Splits the curve at the points (taken at their closest parameters, in curve order).
		/// Points at the ends split nothing. False when the curve was not split.
		/// </summary>
		internal static bool SplitByPoints(ICurve curve, IList<Point3D> points, out ICurve[] segments)
		{
			Interval domain = curve.Domain;
			List<double> parameters = new List<double>(points.Count);
			foreach (Point3D point in points)
			{
				curve.ClosestPointTo(point, out double t);
				if (t > domain.Low + (domain.High - domain.Low) * alsn && t < domain.High - (domain.High - domain.Low) * alsn)
					parameters.Add(t);
			}
			parameters.Sort();

			List<ICurve> pieces = new List<ICurve>(parameters.Count + 1);
			double start = domain.Low;
			foreach (double t in parameters)
			{
				if (t - start <= (domain.High - domain.Low) * alsn)
					continue;
				if (curve.SubCurve(start, t, out ICurve piece))
				{
					pieces.Add(piece);
					start = t;
				}
			}

			if (pieces.Count == 0)
			{
				segments = new ICurve[] { curve };
				return false;
			}

			if (curve.SubCurve(start, domain.High, out ICurve last))
				pieces.Add(last);
			segments = pieces.ToArray();
			return true;
		}
	}
}
