/*
 * Computes axis-aligned extents and projected ranges of a NURBS curve, tests whether its control
 * polygon turns in one rotational sense within a plane, and reparametrizes curves through a
 * mapping curve. The closed-form boxes treat the first three or four acdr entries as quadratic or
 * cubic Bézier control points; the cubic case falls back to the sampling path when a computed
 * extreme is NaN. The sampling path splits the domain into degree+3 intervals and collects
 * candidate values from the endpoints, from AngleMinimizer or ProjectParameterNewton starts, and
 * from a bracketed FindTangentRoot search, then keeps the smallest and largest. RemapCurve builds
 * an exact composition by Bézier decomposition and knot removal, while RemapCurveByPoints samples
 * the curve and reinterpolates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Defines a nurbs.
	/// </summary>
	public partial class Curve : NurbsBase, ICurve, ICloneable
	{
		#region Methods

		#region BoundingBox

		/// <summary>
		/// Bounds the cubic Bézier given by acdr[0..3]. It starts from the endpoint box and widens
		/// each axis by the curve's value at the roots of that axis's derivative. The derivative
		/// divided by 3 is thirdDiff·t² + 2·secondDiff·t + firstDiff, so its roots are (−secondDiff
		/// ± √(secondDiff² − thirdDiff·firstDiff)) / thirdDiff. Worked X example: p0=0, p1=3,
		/// p2=−3, p3=0 gives the roots 0.2113 and 0.7887, with values 0.866 and −0.866. The box
		/// therefore spans −0.866..0.866, although both endpoints are 0.
		/// </summary>
		private void ComputeCubicBox(out devDept.Geometry.Point3D min, out devDept.Geometry.Point3D max)
		{
			devDept.Geometry.Point3D p0 = acdr[0];
			devDept.Geometry.Point3D p1 = acdr[1];
			devDept.Geometry.Point3D p2 = acdr[2];
			devDept.Geometry.Point3D p3 = acdr[3];

			// The endpoints always lie on the curve, so their box is the starting bound. Interior
			// extremes can only widen it.
			min = new devDept.Geometry.Point3D(Math.Min(p0.X, p3.X), Math.Min(p0.Y, p3.Y), Math.Min(p0.Z, p3.Z));
			max = new devDept.Geometry.Point3D(Math.Max(p0.X, p3.X), Math.Max(p0.Y, p3.Y), Math.Max(p0.Z, p3.Z));

			devDept.Geometry.Point3D firstDiff = p1 - p0;
			devDept.Geometry.Point3D secondDiff = p0 - 2.0 * p1 + p2;
			devDept.Geometry.Point3D thirdDiff = 3.0 * p1 - 3.0 * p2 + p3 - p0;
			// This is the per-axis discriminant secondDiff² − thirdDiff·firstDiff. An axis with a
			// positive discriminant has two real stationary parameters.
			devDept.Geometry.Point3D discriminant = new devDept.Geometry.Point3D(secondDiff.X * secondDiff.X, secondDiff.Y * secondDiff.Y, secondDiff.Z * secondDiff.Z) - new devDept.Geometry.Point3D(thirdDiff.X * firstDiff.X, thirdDiff.Y * firstDiff.Y, thirdDiff.Z * firstDiff.Z);

			if (discriminant.X > 0 || discriminant.Y > 0 || discriminant.Z > 0)
			{
				// The absolute value keeps Math.Sqrt defined on axes with a negative discriminant.
				// Those axes are skipped below, so their roots are never used.
				devDept.Geometry.Point3D root = new devDept.Geometry.Point3D(Math.Sqrt(Math.Abs(discriminant.X)), Math.Sqrt(Math.Abs(discriminant.Y)), Math.Sqrt(Math.Abs(discriminant.Z)));

				// Both roots are clamped into [0,1], so a stationary point outside the segment is
				// evaluated at an endpoint instead. That value is already inside the box.
				devDept.Geometry.Point3D t1 = new devDept.Geometry.Point3D(
					devDept.Geometry.Utility.Clamp((-secondDiff.X - root.X) / thirdDiff.X, 0.0, 1.0),
					devDept.Geometry.Utility.Clamp((-secondDiff.Y - root.Y) / thirdDiff.Y, 0.0, 1.0),
					devDept.Geometry.Utility.Clamp((-secondDiff.Z - root.Z) / thirdDiff.Z, 0.0, 1.0));
				devDept.Geometry.Point3D s1 = new devDept.Geometry.Point3D(1.0 - t1.X, 1.0 - t1.Y, 1.0 - t1.Z);

				devDept.Geometry.Point3D t2 = new devDept.Geometry.Point3D(
					devDept.Geometry.Utility.Clamp((-secondDiff.X + root.X) / thirdDiff.X, 0.0, 1.0),
					devDept.Geometry.Utility.Clamp((-secondDiff.Y + root.Y) / thirdDiff.Y, 0.0, 1.0),
					devDept.Geometry.Utility.Clamp((-secondDiff.Z + root.Z) / thirdDiff.Z, 0.0, 1.0));
				devDept.Geometry.Point3D s2 = new devDept.Geometry.Point3D(1.0 - t2.X, 1.0 - t2.Y, 1.0 - t2.Z);

				// These are the Bernstein terms of the cubic at t1, evaluated independently per
				// axis because each axis has its own root.
				devDept.Geometry.Point3D term0 = new devDept.Geometry.Point3D(s1.X * s1.X * s1.X * p0.X, s1.Y * s1.Y * s1.Y * p0.Y, s1.Z * s1.Z * s1.Z * p0.Z);
				devDept.Geometry.Point3D term1 = new devDept.Geometry.Point3D(s1.X * s1.X * t1.X * p1.X, s1.Y * s1.Y * t1.Y * p1.Y, s1.Z * s1.Z * t1.Z * p1.Z);
				devDept.Geometry.Point3D term2 = new devDept.Geometry.Point3D(s1.X * t1.X * t1.X * p2.X, s1.Y * t1.Y * t1.Y * p2.Y, s1.Z * t1.Z * t1.Z * p2.Z);
				devDept.Geometry.Point3D term3 = new devDept.Geometry.Point3D(t1.X * t1.X * t1.X * p3.X, t1.Y * t1.Y * t1.Y * p3.Y, t1.Z * t1.Z * t1.Z * p3.Z);
				devDept.Geometry.Point3D firstExtreme = term0 + 3.0 * term1 + 3.0 * term2 + term3;

				term0 = new devDept.Geometry.Point3D(s2.X * s2.X * s2.X * p0.X, s2.Y * s2.Y * s2.Y * p0.Y, s2.Z * s2.Z * s2.Z * p0.Z);
				term1 = new devDept.Geometry.Point3D(s2.X * s2.X * t2.X * p1.X, s2.Y * s2.Y * t2.Y * p1.Y, s2.Z * s2.Z * t2.Z * p1.Z);
				term2 = new devDept.Geometry.Point3D(s2.X * t2.X * t2.X * p2.X, s2.Y * t2.Y * t2.Y * p2.Y, s2.Z * t2.Z * t2.Z * p2.Z);
				term3 = new devDept.Geometry.Point3D(t2.X * t2.X * t2.X * p3.X, t2.Y * t2.Y * t2.Y * p3.Y, t2.Z * t2.Z * t2.Z * p3.Z);
				devDept.Geometry.Point3D secondExtreme = term0 + 3.0 * term1 + 3.0 * term2 + term3;

				// A NaN extreme (for example, from 0/0 when thirdDiff and the numerator both
				// vanish on an axis) discards the closed form. The extents are then recomputed by
				// the sampling path for all axes.
				if (double.IsNaN(firstExtreme.X) || double.IsNaN(firstExtreme.Y) || double.IsNaN(firstExtreme.Z) ||
					double.IsNaN(secondExtreme.X) || double.IsNaN(secondExtreme.Y) || double.IsNaN(secondExtreme.Z))
				{
					ComputeExtents(out min, out max);
					return;
				}

				// Only axes with a positive discriminant are widened. The other axes keep the
				// endpoint bounds.
				if (discriminant.X > 0)
				{
					min.X = Math.Min(min.X, Math.Min(firstExtreme.X, secondExtreme.X));
					max.X = Math.Max(max.X, Math.Max(firstExtreme.X, secondExtreme.X));
				}

				if (discriminant.Y > 0)
				{
					min.Y = Math.Min(min.Y, Math.Min(firstExtreme.Y, secondExtreme.Y));
					max.Y = Math.Max(max.Y, Math.Max(firstExtreme.Y, secondExtreme.Y));
				}

				if (discriminant.Z > 0)
				{
					min.Z = Math.Min(min.Z, Math.Min(firstExtreme.Z, secondExtreme.Z));
					max.Z = Math.Max(max.Z, Math.Max(firstExtreme.Z, secondExtreme.Z));
				}
			}
		}

		/// <summary>
		/// Bounds the quadratic Bézier given by acdr[0..2]. The derivative of the quadratic
		/// vanishes at t = (start − control) / (start − 2·control + end), per axis. Example on one
		/// axis: start 0, control 2, end 0 gives t = −2/−4 = 0.5. The value there is 0.25·0 +
		/// 2·0.25·2 + 0 = 1, which raises the maximum from 0 to 1.
		/// </summary>
		private void ComputeQuadraticBox(out devDept.Geometry.Point3D min, out devDept.Geometry.Point3D max)
		{
			devDept.Geometry.Point3D start = acdr[0];
			devDept.Geometry.Point3D tValues;
			devDept.Geometry.Point3D control = acdr[1];
			devDept.Geometry.Point3D end = acdr[2];
			min = new devDept.Geometry.Point3D(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Min(start.Z, end.Z));
			max = new devDept.Geometry.Point3D(Math.Max(start.X, end.X), Math.Max(start.Y, end.Y), Math.Max(start.Z, end.Z));
			// The curve lies in the convex hull of its control points. If the control point is
			// inside the endpoint box, that box is already exact and nothing else is computed.
			if (!(control.X < min.X) && !(control.Y < min.Y) && !(control.Z < min.Z) && !(control.X > max.X) && !(control.Y > max.Y) && !(control.Z > max.Z))
				return;
			devDept.Geometry.Point3D secondDiff = start - 2.0 * control + end;
			double tx = devDept.Geometry.Utility.Clamp((start.X - control.X) / secondDiff.X, 0.0, 1.0);
			double ty = devDept.Geometry.Utility.Clamp((start.Y - control.Y) / secondDiff.Y, 0.0, 1.0);
			double tz = devDept.Geometry.Utility.Clamp((start.Z - control.Z) / secondDiff.Z, 0.0, 1.0);
			tValues = new devDept.Geometry.Point3D(tx, ty, tz);
			// The curve value is evaluated in Bernstein form, s²·start + 2·s·t·control + t²·end,
			// with s = 1 − t per axis.
			devDept.Geometry.Point3D sValues = new devDept.Geometry.Point3D(1 - tValues.X, 1 - tValues.Y, 1 - tValues.Z);
			devDept.Geometry.Point3D term0 = new devDept.Geometry.Point3D(sValues.X * sValues.X * start.X, sValues.Y * sValues.Y * start.Y, sValues.Z * sValues.Z * start.Z);
			devDept.Geometry.Point3D term1 = new devDept.Geometry.Point3D(sValues.X * tValues.X * control.X, sValues.Y * tValues.Y * control.Y, sValues.Z * tValues.Z * control.Z);
			devDept.Geometry.Point3D term2 = new devDept.Geometry.Point3D(tValues.X * tValues.X * end.X, tValues.Y * tValues.Y * end.Y, tValues.Z * tValues.Z * end.Z);
			devDept.Geometry.Point3D extreme = term0 + 2 * term1 + term2;
			devDept.Geometry.Utility.UpdateMinMaxQuick(extreme, min, max);
			devDept.Geometry.Utility.UpdateMinMaxQuick(extreme, min, max);
		}

		/// <summary>
		/// Fills both corners for all three axes through the sampling path, starting from default
		/// points.
		/// </summary>
		private void ComputeExtents(out devDept.Geometry.Point3D min, out devDept.Geometry.Point3D max)
		{
			min = new devDept.Geometry.Point3D();
			max = new devDept.Geometry.Point3D();
			ComputeExtents(true, true, true, ref min, ref max);
		}

		/// <summary>
		/// Each flagged axis is solved independently by ComputeAxisExtent, which overwrites that
		/// axis of min and max. Unflagged axes keep whatever the caller passed in.
		/// </summary>
		private void ComputeExtents(bool alongX, bool alongY, bool alongZ, ref devDept.Geometry.Point3D min, ref devDept.Geometry.Point3D max)
		{
			if (alongX)
				ComputeAxisExtent(this, devDept.Geometry.Utility.ProbeMode.X, out min.X, out max.X);
			if (alongY)
				ComputeAxisExtent(this, devDept.Geometry.Utility.ProbeMode.Y, out min.Y, out max.Y);
			if (alongZ)
				ComputeAxisExtent(this, devDept.Geometry.Utility.ProbeMode.Z, out min.Z, out max.Z);
		}

		/// <summary>
		/// Finds the minimum and maximum of one coordinate over the curve. Endpoint coordinates are
		/// read from curve, while every evaluation and search runs on this instance. Interior
		/// candidates are parameters where the tangent is perpendicular to the axis. The candidate
		/// list is sorted, and its first and last entries are returned.
		/// </summary>
		private void ComputeAxisExtent(Curve curve, devDept.Geometry.Utility.ProbeMode mode, out double min, out double max)
		{
			double t;
			List<double> allCoordinates;
			int j;
			devDept.Geometry.Vector3D axis;
			// An unknown mode probes X. GetAxisValue returns 0 for such a mode, however.
			switch (mode)
			{
				case devDept.Geometry.Utility.ProbeMode.X:
					axis = new devDept.Geometry.Vector3D(1, 0, 0);
					break;
				case devDept.Geometry.Utility.ProbeMode.Y:
					axis = new devDept.Geometry.Vector3D(0, 1, 0);
					break;
				case devDept.Geometry.Utility.ProbeMode.Z:
					axis = new devDept.Geometry.Vector3D(0, 0, 1);
					break;
				default:
					axis = new devDept.Geometry.Vector3D(1, 0, 0);
					break;
			}

			allCoordinates = new List<double>();
			allCoordinates.Add(GetAxisValue(mode, curve.StartPoint));
			allCoordinates.Add(GetAxisValue(mode, curve.EndPoint));

			devDept.Geometry.Point3D pointAtMin = new devDept.Geometry.Point3D();

			// This is the number of minimizations we will do.
			int numberOfMinimizations = degree + 3;
			// Example: degree 3 gives 6 sub-intervals. On a domain of 0..1, each is 1/6 wide.
			double rangeGap = this.Domain.Length / (double)numberOfMinimizations;

			// The loop runs one step more than there are sub-intervals. The final start is
			// Domain.High, which gets a minimizer attempt but no bracketed search.
			for (j = 0; j < numberOfMinimizations + 1; j++)
			{
				t = Domain.Low + j * rangeGap;
				var previousT = t;
				var nexT = Domain.Low + (j + 1) * rangeGap;

				bool hitOneInBetween = false;

				// AngleMinimizer refines t in place from the left end of the sub-interval. A
				// result equal to either domain end is ignored, because the endpoints are already
				// in the list.
				bool value = devDept.Geometry.Utility.AngleMinimizer(this, axis, 10, 1e-6, ref t);

				if (value && t != Domain.Low && t != Domain.High)
				{
					pointAtMin = Evaluate(t);
					allCoordinates.Add(GetAxisValue(mode, pointAtMin));

					// A hit strictly inside the current bracket counts as that sub-interval's
					// stationary point. Only otherwise is the bracketed search below run.
					if (t > previousT && t < nexT)
					{
						hitOneInBetween = true;
					}
				}

				if (j < numberOfMinimizations && !hitOneInBetween)
				{
					// This is the fallback when the minimizer failed or left the bracket. It looks
					// for a sign change of tangent·axis between previousT and nexT, with a
					// tolerance of one millionth of the domain length. NaN means no bracket was
					// found.
					t = FindTangentRoot(axis, this, previousT, nexT, this.Domain.Length * 1e-6);
					if (!double.IsNaN(t))
					{
						pointAtMin = Evaluate(t);
						allCoordinates.Add(GetAxisValue(mode, pointAtMin));
					}
				}
			}

			// The list always holds at least the two endpoint values, so the first and last
			// entries exist.
			allCoordinates.Sort();

			min = allCoordinates[0];
			max = allCoordinates[allCoordinates.Count - 1];
		}

		/// <summary>
		/// Picks the coordinate that matches the probe mode. Any other mode yields 0.
		/// </summary>
		private static double GetAxisValue(devDept.Geometry.Utility.ProbeMode mode, devDept.Geometry.Point3D point)
		{
			double value = 0;

			switch (mode)
			{
				case devDept.Geometry.Utility.ProbeMode.X:
					value = point.X;
					break;
				case devDept.Geometry.Utility.ProbeMode.Y:
					value = point.Y;

					break;
				case devDept.Geometry.Utility.ProbeMode.Z:
					value = point.Z;
					break;
			}
			return value;
		}

		/// <summary>
		/// Gives the range of values that lineSegment.Project returns over the whole curve. The
		/// curve's endpoints are included, and so are the points where the curve's tangent is
		/// perpendicular to the line. The domain split and the candidate logic mirror
		/// ComputeAxisExtent. Newton from ProjectParameterNewton replaces AngleMinimizer, and the
		/// unit line direction is the search direction.
		/// </summary>
		private void ComputeProjectedRange(Curve curve, Line line, out double min, out double max)
		{
			Curve curveToFindClosest = this;

			const int iterationToPerform = 30;
			const double conditionMinimizer = 1e-9;

			devDept.Geometry.Vector3D lineDirection = line.Direction;
			var lengthOfLineSegment = lineDirection.Length;
			// The direction is cloned before it is normalized, so line.Direction itself is not
			// rescaled. The unnormalized vector is still used for the Newton step.
			var lineUnitVector = (devDept.Geometry.Vector3D)lineDirection.Clone();
			lineUnitVector.Normalize();

			devDept.Geometry.Segment3D lineSegment = new devDept.Geometry.Segment3D(line.StartPoint, line.EndPoint);

			List<double> allClosestPoints = new List<double>();
			allClosestPoints.Add(lineSegment.Project(curve.StartPoint));
			allClosestPoints.Add(lineSegment.Project(curve.EndPoint));

			devDept.Geometry.Point3D pointAtMin = new devDept.Geometry.Point3D();

			// This is the number of minimizations we will do.
			int numberOfMinimizations = degree + 3;
			double rangeGap = curveToFindClosest.Domain.Length / (double)numberOfMinimizations;

			for (int j = 0; j < numberOfMinimizations + 1; j++)
			{
				var initialGuessOfClosestPoint = curveToFindClosest.Domain.Low + j * rangeGap;

				var previousT = initialGuessOfClosestPoint;
				var nexT = curveToFindClosest.Domain.Low + (j + 1) * rangeGap;

				bool hitOneInBetween = false;

				// initialGuessOfClosestPoint is overwritten by the Newton result. previousT and
				// nexT keep the original bracket for the check below.
				bool value = ProjectParameterNewton(lineDirection, lengthOfLineSegment, ref initialGuessOfClosestPoint, iterationToPerform, conditionMinimizer, curveToFindClosest);

				if (value)
				{
					if (initialGuessOfClosestPoint != curveToFindClosest.Domain.Low && initialGuessOfClosestPoint != curveToFindClosest.Domain.High)
					{
						pointAtMin = curveToFindClosest.Evaluate(initialGuessOfClosestPoint);
						double pointInThisLine = lineSegment.Project(pointAtMin);
						allClosestPoints.Add(pointInThisLine);

						if (initialGuessOfClosestPoint > previousT && initialGuessOfClosestPoint < nexT)
						{
							hitOneInBetween = true;
						}
					}
				}

				if (j < numberOfMinimizations && !hitOneInBetween)
				{
					initialGuessOfClosestPoint = FindTangentRoot(lineUnitVector, curveToFindClosest, previousT, nexT, curveToFindClosest.Domain.Length * 1e-6);

					if (!double.IsNaN(initialGuessOfClosestPoint))
					{
						pointAtMin = curveToFindClosest.Evaluate(initialGuessOfClosestPoint);
						double pointInThisLine = lineSegment.Project(pointAtMin);
						allClosestPoints.Add(pointInThisLine);
					}
				}
			}

			// Sorting puts the smallest and largest projected values at the ends. The two endpoint
			// projections guarantee that the list is not empty.
			allClosestPoints.Sort();
			min = allClosestPoints[0];
			max = allClosestPoints[allClosestPoints.Count - 1];
		}

		/// <summary>
		/// Newton iteration on f(t) = C′(t)·d, where d is lineDirection, seeking a parameter where
		/// the tangent is perpendicular to the line. It runs at most 10 steps. It succeeds when
		/// |C′·d| / (|C′|·|d|), the cosine of the angle between the tangent and the line, drops
		/// below 1e-6. It returns false when a clamped step stops moving or when the steps run out.
		/// t is left at its last value in either case.
		/// </summary>
		internal bool ProjectParameterNewton(devDept.Geometry.Vector3D lineDirection, double lengthOfLineSegment, ref double t, int iterations, double tolerance, Curve curveToTestWith)
		{
			double next;
			devDept.Geometry.Vector3D tangentAt;
			int j;
			double tol, lowestT, highestT;

			int maxIterations = 10;

			lowestT = curveToTestWith.Domain.t0;
			highestT = curveToTestWith.Domain.t1;

			for (j = 0; j < maxIterations; j++)
			{
				var curvePointData = curveToTestWith.Evaluate(t, 2);
				_ = curvePointData[0];
				tangentAt = curvePointData[1];
				devDept.Geometry.Vector3D pointAtCurveSecondDerivative = curvePointData[2];

				tol = 0;
				// With a zero-length line, tol stays 0. The method then reports success at once
				// with t unchanged.
				if (lengthOfLineSegment != 0) tol = Math.Abs((tangentAt * lineDirection)) / (tangentAt.Length * lengthOfLineSegment);
				if (tol < 1e-6) { return true; }

				double dot00 = (tangentAt * lineDirection);
				// The step divisor is C″·d plus |C′|², both taken from the same Evaluate call.
				double dot11 = (pointAtCurveSecondDerivative * lineDirection) + (tangentAt * tangentAt);
				next = t - dot00 / dot11;
				// Steps are clamped to the curve's domain. A step that clamps onto the current t
				// ends the search with false.
				if (next < lowestT) next = lowestT;
				if (next > highestT) next = highestT;
				if (next - t == 0)
				{ return false; }
				t = next;
			}
			return false;
		}

		/// <summary>
		/// Finds a parameter in [low, high] where tangent·direction changes sign, or returns NaN if
		/// no bracket can be formed. It uses a safeguarded Newton iteration that falls back to
		/// bisection.
		/// </summary>
		private double FindTangentRoot(devDept.Geometry.Vector3D direction, Curve curve, double low, double high, double tolerance)
		{
			double t;
			double step;
			double lowDot = devDept.Geometry.Vector3D.Dot(curve.TangentAt(low), direction);
			double dot;

			double highDot = devDept.Geometry.Vector3D.Dot(curve.TangentAt(high), direction);

			// Both ends have the same sign, so there is no bracket. A near-zero end (below also)
			// at the very start or end of the domain is nudged one hundredth of the way inward, in
			// the hope of a sign change. If neither end is near zero, the method gives up with
			// NaN.
			if ((lowDot > 0 && highDot > 0) || (lowDot < 0 && highDot < 0))
			{
				if (Math.Abs(lowDot) < devDept.Geometry.Utility.also)
				{
					if (low == curve.Domain.Low)
						TryStepTowardEnd(curve, high, direction, highDot, ref low, ref lowDot);
				}
				else if (Math.Abs(highDot) < devDept.Geometry.Utility.also)
				{
					if (high == curve.Domain.High)
						TryStepTowardStart(curve, low, direction, lowDot, ref high, ref highDot);
				}
				else
					return double.NaN;
			}

			// A zero exactly at an interior bracket end is returned directly. At the domain start,
			// an inward step is tried first, to find a root away from the endpoint. The endpoint
			// itself is returned only if that step fails.
			if (Math.Abs(lowDot) < 1e-12)
			{
				if (low == curve.Domain.Low)
				{
					if (!TryStepTowardEnd(curve, high, direction, highDot, ref low, ref lowDot))
						return low;
				}
				else
					return low;
			}

			if (Math.Abs(highDot) < 1e-12)
			{
				if (high == curve.Domain.High)
				{
					if (!TryStepTowardStart(curve, low, direction, lowDot, ref high, ref highDot))
						return high;
				}
				else
					return high;
			}
			double negativeEnd;
			devDept.Geometry.Vector3D derivative;
			double slope;
			double positiveEnd;

			// The bracket is kept as one end with negative dot and one with positive dot,
			// whichever order low and high have.
			if (lowDot < 0)
			{
				negativeEnd = low;
				positiveEnd = high;
			}
			else
			{
				positiveEnd = low;
				negativeEnd = high;
			}

			t = 0.5 * (low + high);
			double previousStep = Math.Abs(high - low);

			step = previousStep;
			dot = devDept.Geometry.Vector3D.Dot(curve.TangentAt(t), direction);

			var pointData = curve.Evaluate(t, 2);
			derivative = pointData[1];
			// The Newton slope is C″·direction + |C′|², the same form as in
			// ProjectParameterNewton.
			slope = pointData[2] * direction + derivative * derivative;
			for (int iteration = 1; iteration <= 100; iteration++)
			{
				// Bisect when the Newton step would leave the bracket, when it would not shrink
				// faster than half the step before last, or when |dot| is below 0.12. Otherwise,
				// take the Newton step.
				if ((((t - positiveEnd) * slope - dot) * ((t - negativeEnd) * slope - dot) >= 0.0) || (Math.Abs(2.0 * dot) > Math.Abs(previousStep * slope)) || Math.Abs(dot) < 0.12)
				{
					previousStep = step;
					step = 0.5 * (positiveEnd - negativeEnd);
					t = negativeEnd + step;
					// When t no longer changes, the result is returned. This holds in both
					// branches, and it happens when a step falls below floating-point resolution.
					if (negativeEnd == t)
						return t;
				}
				else
				{
					previousStep = step;
					step = dot / slope;
					double previousT = t;
					t -= step;
					if (previousT == t)
						return t;
				}
				// The stopping test compares the size of the last step with the caller's
				// tolerance, not the size of dot.
				if (Math.Abs(step) < tolerance)
					return t;

				dot = devDept.Geometry.Vector3D.Dot(curve.TangentAt(t), direction);
				var pointData2 = curve.Evaluate(t, 2);
				derivative = pointData2[1];
				slope = pointData2[2] * direction + derivative * derivative;
				// The new point replaces the bracket end whose dot has the same sign, so the sign
				// change stays bracketed.
				if (dot < 0)
					negativeEnd = t;
				else
					positiveEnd = t;
			}
			// The loop stops after 100 iterations without converging, and 0 is returned.
			return 0;
		}

		/// <summary>
		/// Moves t one hundredth of the way toward target. Example: t = 1, target = 0.8 gives
		/// 0.998. The move is kept only if the new dot has the opposite sign to otherDot, so that a
		/// bracket exists.
		/// </summary>
		private static bool TryStepTowardStart(Curve curve, double target, devDept.Geometry.Vector3D direction, double otherDot, ref double t, ref double dot)
		{
			double candidate = t - (t - target) / 100;
			double candidateDot = devDept.Geometry.Vector3D.Dot(curve.TangentAt(candidate), direction);
			if (candidateDot * otherDot < 0)
			{
				t = candidate;
				dot = candidateDot;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves t one hundredth of the way toward target. Example: t = 0, target = 0.25 gives
		/// 0.0025. t and dot are updated only when the new dot's sign is opposite to otherDot.
		/// </summary>
		private static bool TryStepTowardEnd(Curve curve, double target, devDept.Geometry.Vector3D direction, double otherDot, ref double t, ref double dot)
		{
			double candidate = t + (target - t) / 100;
			double candidateDot = devDept.Geometry.Vector3D.Dot(curve.TangentAt(candidate), direction);
			if (candidateDot * otherDot < 0)
			{
				t = candidate;
				dot = candidateDot;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true if the test passes in the plane through the origin with the given normal or
		/// with the reversed normal. The second plane has the opposite orientation, so angle signs
		/// flip in it.
		/// </summary>
		internal bool IsMonotoneAlongNormal(devDept.Geometry.Vector3D normal)
		{
			devDept.Geometry.Plane plane = new devDept.Geometry.Plane(devDept.Geometry.Point3D.Origin, normal);

			if (IsMonotoneInPlane(plane))
				return true;

			devDept.Geometry.Plane oppositePlane = new devDept.Geometry.Plane(devDept.Geometry.Point3D.Origin, new devDept.Geometry.Vector3D(-normal.X, -normal.Y, -normal.Z));

			if (IsMonotoneInPlane(oppositePlane))
				return true;

			return false;
		}

		private bool IsMonotoneInPlane(devDept.Geometry.Plane plane)
		{
			int i;
			List<Vector2D>[] quadrantLists;
			int lastQuadrant;
			double absAngle;
			// There is one unit direction per leg of the control polygon. One control point gives
			// no legs and a false result.
			Vector2D[] unitVectors = new Vector2D[this.ControlPointCount() - 1];
			int j;
			double angle;
			Vector2D pointA;
			Vector3D vectorBetween;
			double angleToFind;

			// Each leg is mapped by an Align3D from the plane to Plane.XY. Only the X and Y of the
			// result are used as the in-plane direction.
			Align3D alignXY_DirPlane = new Align3D(plane, devDept.Geometry.Plane.XY);

			for (j = 0; j < this.ControlPointCount() - 1; j++)
			{
				vectorBetween = Vector3D.Subtract(this.acdr[j + 1].Euclid, this.acdr[j].Euclid);
				vectorBetween.TransformBy(alignXY_DirPlane);
				vectorBetween.Normalize();
				unitVectors[j] = vectorBetween;
			}

			quadrantLists = new List<Vector2D>[4];

			quadrantLists[0] = new List<Vector2D>();
			quadrantLists[1] = new List<Vector2D>();
			quadrantLists[2] = new List<Vector2D>();
			quadrantLists[3] = new List<Vector2D>();
			lastQuadrant = -1;
			angleToFind = 0;
			// Every angle is measured relative to the first leg, whose own angle stays 0. That 0
			// falls in the band around zero, so the first leg is never placed in a bin.
			for (i = 0; i < this.ControlPointCount() - 1; i++)
			{
				pointA = unitVectors[i];
				angle = 0;

				if (i == 0)
				{
					angleToFind = devDept.Geometry.Utility.ArcTanProblem(pointA.X, pointA.Y);
				}
				else
				{
					angle = devDept.Geometry.Utility.ArcTanProblem(pointA.X, pointA.Y) - angleToFind;
				}

				absAngle = Math.Abs(angle);

				// A leg is binned only if its absolute relative angle lies outside a band of width
				// 0.17453292519943295 around each listed reference angle. Legs inside any band are
				// skipped and do not change lastQuadrant.
				if (!(absAngle - 0.17453292519943295 < 0) || !(absAngle + 0.17453292519943295 > 0))
				{
					if (!(absAngle - 0.17453292519943295 < 1.5707963267948966) || !(absAngle + 0.17453292519943295 > 1.5707963267948966))
					{
						if (!(absAngle - 0.17453292519943295 < Math.PI) || !(absAngle + 0.17453292519943295 > Math.PI))
						{
							if (!(absAngle - 0.17453292519943295 < 2.356194490192345) || !(absAngle + 0.17453292519943295 > 2.356194490192345))
							{
								// Binning uses the signed angle: above 4.71238898038469 goes to
								// bin 3, above π to bin 2, above 1.5707963267948966 to bin 1, and
								// above 0 to bin 0. Negative angles fall into no bin.
								if (angle > 4.71238898038469)
								{
									// The method reports true when a leg returns to a bin that
									// already holds an earlier leg but is not the previous leg's
									// bin. Example: relative angles 0.5, 2.0, 0.6 fill bins 0 and
									// 1, then revisit bin 0, so the result is true.
									if (i > 0 && lastQuadrant != 3 && quadrantLists[3].Count > 0)
										return true;

									quadrantLists[3].Add(unitVectors[i]);
									lastQuadrant = 3;
								}
								else
								{
									if (angle > Math.PI)
									{
										if (i > 0 && lastQuadrant != 2 && quadrantLists[2].Count > 0)
											return true;

										quadrantLists[2].Add(unitVectors[i]);
										lastQuadrant = 2;
									}
									else
									{
										if (angle > 1.5707963267948966)
										{
											if (i > 0 && lastQuadrant != 1 && quadrantLists[1].Count > 0)
												return true;

											quadrantLists[1].Add(unitVectors[i]);
											lastQuadrant = 1;
										}
										else
										{
											if (angle > 0)
											{
												if (i > 0 && lastQuadrant != 0 && quadrantLists[0].Count > 0)
													return true;

												quadrantLists[0].Add(unitVectors[i]);
												lastQuadrant = 0;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// No revisit was found among the legs.
			return false;
		}

		/// <summary>
		/// True only when all four bins hold at least one direction.
		/// </summary>
		private bool HasAllQuadrants(List<Vector2D>[] quadrantList)
		{
			return quadrantList[0].Count > 0 && quadrantList[1].Count > 0 && quadrantList[2].Count > 0 && quadrantList[3].Count > 0;
		}

		#endregion BoundingBox

		/// <summary>
		/// Combines two resource strings with the degree and the control point count.
		/// </summary>
		public override string ToString()
		{
			return $"{StringResources.GetString(923173823)}{degree}{StringResources.GetString(923163397)}{ControlPointCount()}";
		}

		/// <summary>
		/// Reparametrizes a copy of curve so that newParameters[i] maps to parameters[i]. With two
		/// pairs, the knots are only shifted and scaled. Otherwise, the curve is composed with an
		/// interpolating mapping curve, giving degree curveDegree·mappingDegree. The arrays must
		/// have equal length, with at least two entries.
		/// </summary>
		internal static Curve RemapCurve(Curve curve, double[] parameters, double[] newParameters, int mappingDegree)
		{
			int curveDegree;
			double previous;
			Curve result = (Curve)curve.Clone();

			double[] knots = result.KnotVector;
			curveDegree = result.Degree;

			if (parameters.Length != newParameters.Length)
				throw new EyeshotException(StringResources.GetString(923173810));
			if (parameters.Length < 2)
				throw new EyeshotException(StringResources.GetString(923173754));
			if (parameters.Length == 2)
			{
				// Linear case. Shift by Left so the knots start at 0, scale by the ratio of the
				// new span to the old span, then shift to newParameters[0]. Example: if Left gives
				// 2, and parameters are 2..4 mapped to 0..10, the knots shift by −2 and scale by
				// 5.
				if (KnotVectorExtender.Left(knots) != 0)
					KnotVectorExtender.Offset(knots, -KnotVectorExtender.Left(knots));
				KnotVectorExtender.Scale(knots, (newParameters[1] - newParameters[0]) / (parameters[1] - parameters[0]));
				if (newParameters[0] != 0)
					KnotVectorExtender.Offset(knots, newParameters[0]);
				return result;
			}

			var list = new List<Point3D>();
			for (int u = 0; u < parameters.Length; u++)
				list.Add(new Point3D(parameters[u], 0, 0));

			// The mapping interpolates the points (parameters[u], 0, 0) at the parameter values
			// newParameters. Its X coordinate therefore turns a new parameter into an old one.
			Curve mapping = InterpolateWithKnotVector(list, newParameters, mappingDegree);

			double[] mappingKnots = mapping.KnotVector;

			var mappingBreaks = new List<double>();
			var mappedBreaks = new List<double>();
			previous = double.MaxValue;
			// This collects the distinct interior knots of the mapping, together with the
			// old-parameter value at each. Those old-parameter values are breakpoints that the
			// curve must be split at.
			for (int p = mappingDegree + 1; p < mappingKnots.Length - mappingDegree - 1; p++)
			{
				if (Math.Abs(previous - mappingKnots[p]) > devDept.Geometry.Utility.also)
				{
					mappingBreaks.Add(mappingKnots[p]);
					previous = mappingBreaks.Last();
					mappedBreaks.Add(mapping.PointAt(previous).X);
				}
			}

			var mSimple = new List<double>();
			previous = double.MaxValue;
			for (int q = curveDegree + 1; q < knots.Length - curveDegree - 1; q++)
			{
				if (Math.Abs(previous - knots[q]) > devDept.Geometry.Utility.also)
				{
					mSimple.Add(knots[q]);
					previous = mSimple.Last();
				}
			}

			// Interior knots are raised to multiplicity curveDegree, and mapped breaks not yet in
			// the knots are inserted curveDegree times. This splits the result into Bézier
			// segments whose joints include every mapping break.
			var refinements = new List<double>();
			foreach (double rep in mSimple)
				refinements.AddRange((Enumerable.Repeat(rep, curveDegree - Multiplicity(knots, rep))).ToArray());
			foreach (double rep in mappedBreaks)
				if (Multiplicity(knots, rep) == 0)
					refinements.AddRange((Enumerable.Repeat(rep, curveDegree)).ToArray());
			if (refinements.Count > 0)
			{
				refinements.Sort();
				result.RefineKnotVector(refinements.ToArray());
			}

			double[] refinedKnots = result.KnotVector;
			var breaks = new List<double>();

			previous = double.MaxValue;
			// These are the distinct knots of the refined curve, including both ends, so breaks
			// has one more entry than the number of segments.
			for (int q = 0; q < refinedKnots.Length; q++)
				if (Math.Abs(previous - refinedKnots[q]) > devDept.Geometry.Utility.also)
				{
					breaks.Add(refinedKnots[q]);
					previous = breaks.Last();
				}

			var tBreaks = new List<double>();
			for (int j = 0; j < breaks.Count; j++)
			{
				// ProjectPointFast finds the mapping parameter tPos whose X equals the break
				// value.
				mapping.ProjectPointFast(new Point3D(breaks[j], 0, 0), false, out double tPos);

				if (j == 0 || j == breaks.Count - 1)
					tBreaks.Add(tPos);
				// Each break gets curveDegree·mappingDegree copies, and the two ends get one
				// extra. This gives a clamped knot vector for the composite degree.
				tBreaks.AddRange(Enumerable.Repeat(tPos, curveDegree * mappingDegree));
			}

			var fullTBreaks = new List<double>();
			previous = double.MaxValue;
			for (int q = 0; q < tBreaks.Count; q++)
				if (previous != tBreaks[q])
				{
					fullTBreaks.Add(tBreaks[q]);
					previous = fullTBreaks.Last();
				}

			var cp = new List<Point4D>();

			// Derivatives are evaluated one thousandth of the domain length inside each segment.
			// That keeps them on the segment's own polynomial piece, not at the joint.
			double eps = result.Domain.Length / 1E3;
			double epsB = mapping.Domain.Length / 1E3;
			// Example: curveDegree 3 and mappingDegree 2 give degree 6, kt = 3 and kb = 2. The two
			// segment endpoints plus 3 + 2 derivatives supply the 7 control points of a degree-6
			// segment.
			int kt = (curveDegree * mappingDegree + 1) / 2;
			int kb = curveDegree * mappingDegree - (curveDegree * mappingDegree + 1) / 2 - 1;
			double param;

			for (int j = 0; j < breaks.Count - 1; j++)
			{
				param = breaks[j];
				double param2 = breaks[j + 1];
				double tParam = fullTBreaks[j];
				double tParam2 = fullTBreaks[j + 1];

				Point4D[] stCP = result.EvaluateHomogeneous(param + eps, kt);
				Point4D[] enCP = result.EvaluateHomogeneous(param2 - eps, kb);
				Point4D[] stCPB = mapping.EvaluateHomogeneous(tParam + epsB, kt);
				Point4D[] enCPB = mapping.EvaluateHomogeneous(tParam2 - epsB, kb);

				// The segment's endpoints are the refined control points curveDegree·j and
				// curveDegree·j + curveDegree, which are the joints of Bézier segment j.
				Point4D[] seg = ComputeRationalDerivatives(new[] { result.ControlPoints[curveDegree * j], result.ControlPoints[curveDegree * j + curveDegree] }, curveDegree * mappingDegree, tParam2 - tParam, stCP, enCP, stCPB, enCPB, kt, kb);
				// Each segment's last point is dropped because the next segment starts at it. The
				// curve's final control point closes the list.
				cp.AddRange(seg.Take(seg.Length - 1));
			}

			cp.Add(result.ControlPoints.Last());
			var remapped = new Curve(curveDegree * mappingDegree, tBreaks.ToArray(), cp.ToArray(), true);

			// Surplus joint knots are removed from the last interior break back toward the first.
			// Removing knots shifts later indices, but k = (j+1)·degree stays valid for the breaks
			// not yet processed.
			for (int j = fullTBreaks.Count - 2; j > 0; j--)
			{
				int k = (j + 1) * (curveDegree * mappingDegree);
				// n is the break's multiplicity in the mapping knots, and stl is the multiplicity
				// of its old-parameter value in the curve knots.
				int n = Multiplicity(mappingKnots, fullTBreaks[j]);
				int stl = Multiplicity(knots, mapping.PointAt(fullTBreaks[j]).X);

				// A break that comes only from the curve removes curveDegree − stl knots. One that
				// comes only from the mapping removes mappingDegree − n. One that comes from both
				// removes the smaller of the two. Example: curveDegree 3 with stl 1 removes 2.
				if (n == 0)
				{
					if (curveDegree - stl != 0)
						remapped.RemoveKnot(k, curveDegree * mappingDegree, curveDegree - stl);
				}
				else if (stl == 0)
				{
					if (mappingDegree - n != 0)
						remapped.RemoveKnot(k, curveDegree * mappingDegree, mappingDegree - n);
				}
				else
					remapped.RemoveKnot(k, curveDegree * mappingDegree, Math.Min(curveDegree - stl, mappingDegree - n));
			}

			return remapped;
		}

		/// <summary>
		/// Approximates the reparametrized curve by sampling it and interpolating. It needs no
		/// exact composition, but the result depends on pointCount and interpolationDegree.
		/// </summary>
		internal static Curve RemapCurveByPoints(Curve curve, double[] parameters, double[] newParameters, int pointCount, int interpolationDegree)
		{
			if (parameters.Length != newParameters.Length)
				throw new EyeshotException(StringResources.GetString(923173810));
			if (parameters.Length < 2)
				throw new EyeshotException(StringResources.GetString(923173754));

			var list = new List<Point3D>();
			for (int u = 0; u < parameters.Length; u++)
				list.Add(new Point3D(parameters[u], 0, 0));

			// A degree-1 mapping makes the new-to-old parameter map piecewise linear between the
			// given pairs.
			Curve mapping = InterpolateWithKnotVector(list, newParameters, 1);

			List<double> samples = newParameters.ToList();
			// The widest gap is split at its midpoint until there are pointCount samples. If
			// pointCount is not above newParameters.Length, nothing is added. Example: samples 0,
			// 1, 4 with pointCount 5 give 0, 1, 2.5, 4 and then 0, 1, 1.75, 2.5, 4. On a tie, the
			// strict comparison keeps the earlier gap.
			for (int k = 0; k < pointCount - newParameters.Length; k++)
			{
				int j = 1;
				double max = samples[1] - samples[0];
				for (int i = 2; i < samples.Count; i++)
				{
					if (samples[i] - samples[i - 1] > max)
					{
						max = samples[i] - samples[i - 1];
						j = i;
					}
				}
				samples.Insert(j, (samples[j] + samples[j - 1]) / 2);
			}

			Point3D[] pts = new Point3D[samples.Count];
			for (int h = 0; h < samples.Count; h++)
			{
				// Each sample is a new parameter. The mapping converts it to an old parameter, and
				// the curve is evaluated there.
				double sPos = mapping.PointAt(samples[h]).X;
				pts[h] = curve.PointAt(sPos);
			}

			// The sample values become the interpolation parameters, so each sampled point is
			// reached at its new parameter.
			return InterpolateWithKnotVector(pts, samples.ToArray(), interpolationDegree);
		}

		#endregion Methods
	}
}
