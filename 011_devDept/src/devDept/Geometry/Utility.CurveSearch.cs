using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	/// <summary>
	/// Splitting of NURBS curves and the search for the points where two of them meet.
	/// </summary>
	public partial class Utility
	{
		/// <summary>
		/// Splits the curve at the given parameters (in any order); parameters at the domain ends
		/// or repeated are skipped. The pieces go into pieces in order. False when no parameter
		/// splits the curve.
		/// </summary>
		public static bool Split(Curve curve, IList<double> parameters, List<ICurve> pieces)
		{
			Interval domain = curve.Domain;
			double tol = DomainTolerance * domain.Length;
			List<double> inside = parameters.Where(u => u > domain.Low + tol && u < domain.High - tol).OrderBy(u => u).ToList();

			ICurve rest = curve;
			double last = domain.Low;
			int count = pieces.Count;
			foreach (double u in inside)
			{
				if (u - last <= tol)
					continue;

				if (((Curve)rest).SplitAt(u, out ICurve lower, out ICurve upper))
				{
					pieces.Add(lower);
					rest = upper;
					last = u;
				}
			}

			if (pieces.Count == count)
				return false;

			pieces.Add(rest);
			return true;
		}

		/// <summary>
		/// Splits the curve at the points of it closest to the given points. False, with no
		/// segments, when no point splits it.
		/// </summary>
		internal static bool SplitAtClosestPoints(Curve curve, IList<Point3D> points, out ICurve[] segments)
		{
			List<double> parameters = new List<double>(points.Count);
			foreach (Point3D p in points)
			{
				curve.ClosestPointTo(p, out double u);
				parameters.Add(u);
			}

			List<ICurve> pieces = new List<ICurve>();
			bool split = Split(curve, parameters, pieces);
			segments = pieces.ToArray();
			return split;
		}

		/// <summary>
		/// Intersection search between two NURBS curves, or between their copies offset by offset
		/// in the plane with the given normal (the centres of fillet arcs). Both curves are cut in
		/// short chords, a few per knot span; each pair of chords whose boxes come within reach of
		/// each other starts a Newton search (<see cref="Curve.FindCurveIntersection"/>) from
		/// their closest points. size is the scale of the curves: points closer than a millionth of
		/// it are the same point, and a search that stalls is accepted within that distance. With
		/// projectOnCurves each point's parameters are those of its closest points on the two
		/// curves. The points are InterPoints (u on the first curve, s on the second), in the order
		/// found.
		/// </summary>
		internal static Point3D[] SearchIntersections(Curve first, Curve second, double maxGap, double size, bool projectOnCurves, double offset, Vector3D planeNormal)
		{
			double tol = Math.Max(size * TOL6, ZeroTolerance);
			double[] u1 = SampleParameters(first);
			double[] u2 = SampleParameters(second);
			Point3D[] p1 = SamplePoints(first, u1, offset, planeNormal);
			Point3D[] p2 = SamplePoints(second, u2, offset, planeNormal);

			List<Point3D> result = new List<Point3D>();
			for (int i = 0; i < u1.Length - 1; i++)
			{
				double reach1 = p1[i].DistanceTo(p1[i + 1]);
				for (int j = 0; j < u2.Length - 1; j++)
				{
					// Chords stray from their arcs, so the boxes are grown by half the longer chord.
					double reach = maxGap + tol + 0.5 * Math.Max(reach1, p2[j].DistanceTo(p2[j + 1]));
					if (!ChordBoxesMeet(p1[i], p1[i + 1], p2[j], p2[j + 1], reach))
						continue;

					double a = 0.5, b = 0.5;
					if (Segment3D.Intersection(new Segment3D(p1[i], p1[i + 1]), new Segment3D(p2[j], p2[j + 1]), true, out _, out _, out double ta, out double tb))
					{
						a = Math.Max(0, Math.Min(1, ta));
						b = Math.Max(0, Math.Min(1, tb));
					}

					double u = u1[i] + a * (u1[i + 1] - u1[i]);
					double s = u2[j] + b * (u2[j + 1] - u2[j]);
					if (!Curve.FindCurveIntersection(first, second, u, s, out InterPoint p, maxGap, tol, offset, planeNormal))
						continue;

					if (p.u < first.Domain.Low - tol || p.u > first.Domain.High + tol || p.s < second.Domain.Low - tol || p.s > second.Domain.High + tol)
						continue;

					if (result.Any(q => q.DistanceTo(p) <= Math.Max(maxGap, tol)))
						continue;

					if (projectOnCurves && offset == 0)
					{
						first.ClosestPointTo(p, out double pu);
						second.ClosestPointTo(p, out double ps);
						p.u = pu;
						p.s = ps;
					}

					result.Add(p);
				}
			}

			return result.ToArray();
		}

		/// <summary>Eight parameters per knot span, both domain ends included.</summary>
		private static double[] SampleParameters(Curve curve)
		{
			const int perSpan = 8;
			List<double> breaks = curve.KnotVector.Where(k => k >= curve.Domain.Low && k <= curve.Domain.High).Distinct().OrderBy(k => k).ToList();
			if (breaks.Count < 2)
				breaks = new List<double> { curve.Domain.Low, curve.Domain.High };

			List<double> result = new List<double>();
			for (int i = 0; i < breaks.Count - 1; i++)
				for (int k = 0; k < perSpan; k++)
					result.Add(breaks[i] + (breaks[i + 1] - breaks[i]) * k / perSpan);
			result.Add(breaks[breaks.Count - 1]);
			return result.ToArray();
		}

		/// <summary>The curve points at the parameters, moved by offset across the curve in the plane of the normal.</summary>
		private static Point3D[] SamplePoints(Curve curve, double[] parameters, double offset, Vector3D planeNormal)
		{
			Point3D[] points = new Point3D[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				points[i] = curve.PointAt(parameters[i]);
				if (offset != 0)
				{
					Vector3D side = Vector3D.Cross(planeNormal, curve.TangentAt(parameters[i]));
					side.Normalize();
					points[i] = points[i] + side * offset;
				}
			}
			return points;
		}

		private static bool ChordBoxesMeet(Point3D a0, Point3D a1, Point3D b0, Point3D b1, double reach)
		{
			for (int i = 0; i < 3; i++)
			{
				if (Math.Min(a0[i], a1[i]) - reach > Math.Max(b0[i], b1[i]) || Math.Min(b0[i], b1[i]) - reach > Math.Max(a0[i], a1[i]))
					return false;
			}
			return true;
		}
	}
}
