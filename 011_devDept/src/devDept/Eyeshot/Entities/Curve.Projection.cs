/*
 * Projects points onto this NURBS curve, measures its arc length by adaptive quadrature, converts
 * between arc length and parameter, and edits the curve in place by extending or trimming it.
 * Projection runs Newton steps in RefineClosestParameter from several seed parameters: one
 * mid-domain seed for lines, or five seeds per Bezier segment from Decompose, which is cached in
 * acdy. The projection mode is classified lazily and stored in adki. Length-to-parameter inversion
 * also runs Newton steps, measuring sub-curve lengths, and falls back to a copy whose knots are
 * rescaled so each segment's domain length equals its arc length. Edits replace acdr, adkd or
 * adkc, then set RegenMode to RegenAndCompile and call UpdateGeometricalAttributes, which
 * refreshes the closed and rational flags that projection and IsClosed read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using devDept.Geometry;
using devDept.Serialization;
using devDept.Eyeshot.Translators;
using System.Runtime.InteropServices;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve : NurbsBase, ICurve, ICloneable
	{
		#region ICurve Members

		/// <summary>
		/// Builds the hodograph from the degree and control points and returns the cone enclosing
		/// its vectors, or null when no hodograph can be formed.
		/// </summary>
		public BoundingCone ComputeBoundingCone()
		{
			Vector3D[] array = ComputeHodograph(adkc, acdr);
			if (array == null)
			{
				return null;
			}
			return ComputeConeFromVectors(array);
		}

		/// <summary>
		/// Static callback for the integrator: the curve comes in through the context, so the
		/// cached delegate holds no instance and can be reused for every curve.
		/// </summary>
		private static double ArcLengthIntegrand(double t, ProjectionContext context)
		{
			return context.integratedCurve.SpeedAt(t);
		}

		/// <summary>
		/// Evaluate(t, 1) returns the position at index 0 and the first derivative at index 1;
		/// speed is the derivative's length.
		/// </summary>
		private double SpeedAt(double t)
		{
			return Evaluate(t, 1)[1].Length;
		}

		/// <summary>
		/// Sums the arc length span by span between consecutive knots. For degree 2 with four
		/// control points and knots [0,0,0,0.5,1,1,1], i runs from 2 to 3 and integrates [0,0.5]
		/// and [0.5,1]. Zero-width spans from repeated knots are skipped. The integration error
		/// estimate is discarded.
		/// </summary>
		internal double IntegrateLength()
		{
			int nodeCount = 55;
			double tolerance = 1E-06;
			// The quadrature table is filled once on first use and reused on later calls.
			if (quadratureTable == null)
			{
				quadratureTable = new double[nodeCount];
				BuildQuadratureTable(quadratureTable);
			}
			ProjectionContext context = new ProjectionContext(this);
			double length = 0.0;
			for (int i = adkc; i < acdr.Length; i++)
			{
				if (adkd[i] < adkd[i + 1])
				{
					context.currentSpan = i;
					// The delegate is created once and stored in IntegrandCache, so no delegate is
					// allocated per span.
					length += AdaptiveIntegrate(IntegrandCache.arcLengthIntegrand ?? (IntegrandCache.arcLengthIntegrand = new IntegrandFunction(ArcLengthIntegrand)), context, adkd[i], adkd[i + 1], tolerance, quadratureTable, out _);
				}
			}
			return length;
		}

		/// <summary>
		/// Nested quadrature that doubles the node count on each pass and reuses all earlier
		/// samples. Coefficients are read from the end of weights, with index moving downward. The
		/// front entries are overwritten with sampled integrand values and symmetric pairs. Returns
		/// the integral over [low, high]. On return, error is positive when both convergence tests
		/// passed and negative when the loop ended without converging.
		/// </summary>
		private double AdaptiveIntegrate(IntegrandFunction function, ProjectionContext context, double low, double high, double tolerance, double[] weights, out double error)
		{
			int last = weights.Length - 1;
			double sum = 0.0;
			double halfWidth = 0.0;
			double absSum = default(double);
			double offset = default(double);
			double trapSum = default(double);
			double factor = default(double);
			double errorLimit = default(double);
			double delta = default(double);
			double step = default(double);
			double pair = default(double);
			double trapError = default(double);
			double safety = 10.0;
			halfWidth = 0.5 * (high - low);
			step = 2.0 * weights[last];
			offset = halfWidth * weights[last];
			// Five starting samples: both ends at half weight, as in a trapezoid sum, the
			// midpoint, and a symmetric pair offset from each end.
			weights[0] = 0.5 * function(low, context);
			weights[3] = 0.5 * function(high, context);
			weights[2] = function(low + offset, context);
			weights[4] = function(high - offset, context);
			weights[1] = function(low + halfWidth, context);
			// absSum measures the integrand's size, so both convergence limits are relative to it
			// rather than absolute.
			absSum = 0.5 * (Math.Abs(weights[0]) + Math.Abs(weights[1]) + Math.Abs(weights[2]) + Math.Abs(weights[3]) + Math.Abs(weights[4]));
			weights[0] += weights[3];
			weights[2] += weights[4];
			trapSum = weights[0] + weights[1] + weights[2];
			sum = weights[0] * weights[last - 1] + weights[1] * weights[last - 2] + weights[2] * weights[last - 3];
			// The change-in-estimate test uses the square root of the tolerance. absSum is then
			// scaled to the tolerance itself for the trapezoid test.
			errorLimit = absSum * Math.Sqrt(tolerance);
			absSum *= tolerance;
			factor = 0.25;
			int count = 2;
			int index = last - 5;
			// Each pass adds count new symmetric pairs, computed by walking offset inward from
			// both ends, and folds them into the new estimate together with the reused samples.
			do
			{
				double previousSum = sum;
				double previousTrap = trapSum;
				offset = halfWidth * weights[index + 1];
				delta = 0.0;
				sum = weights[0] * weights[index];
				for (int i = 1; i <= count; i++)
				{
					offset += delta;
					delta += step * (halfWidth - offset);
					pair = function(low + offset, context) + function(high - offset, context);
					trapSum += pair;
					sum += weights[i] * weights[index - i] + pair * weights[index - i - count];
					weights[i + count] = pair;
				}
				step = 2.0 * weights[index + 1];
				// The error grows with the node count and the safety factor, so late passes must
				// agree more closely before the loop stops.
				error = safety * count * Math.Abs(sum - previousSum);
				factor *= 0.25;
				// When the node count doubles, the new trapezoid sum should be about twice the
				// previous one. factor shrinks by four each pass to weight this check.
				trapError = factor * Math.Abs(trapSum - 2.0 * previousTrap);
				count *= 2;
				// Moves index past the coefficients consumed by this pass. The loop also stops
				// when too few coefficients remain for another doubling.
				index -= count + 2;
				if (!(error > errorLimit) && !(trapError > absSum))
				{
					break;
				}
			}
			while (index > 4 * count);
			// The estimate was built on a unit-width rule, so it is scaled by the interval width
			// here.
			sum *= high - low;
			if (error > errorLimit || trapError > absSum)
			{
				error *= 0.0 - Math.Abs(high - low);
			}
			else
			{
				error = absSum * Math.Abs(high - low);
			}
			return sum;
		}

		/// <summary>
		/// Decomposes on first call and caches the segments in acdy. Later calls return the same
		/// array, which the projection routines also read.
		/// </summary>
		public Curve[] GetBezierSegments()
		{
			if (acdy == null)
			{
				acdy = Decompose();
				return acdy;
			}
			return acdy;
		}

		/// <summary>
		/// Newton iteration on f(t) = C'(t)·(C(t) − P), whose derivative is C''·(C − P) + C'·C'.
		/// Runs at most nine passes and stops early once t stops changing. Returns false only when
		/// t has become NaN, for example after a zero denominator.
		/// </summary>
		internal bool RefineClosestParameter(Point3D point, ref double t, bool allowOutside, out Vector3D offset, out Vector3D tangent)
		{
			double low = Domain.Low;
			double high = Domain.High;
			Vector3D[] array;
			int iteration = 0;
			do
			{
				array = Evaluate(t, 2);
				Vector3D position = array[0];
				tangent = array[1];
				Vector3D secondDerivative = array[2];
				offset = new Vector3D(point, position.AsPoint);
				double numerator = tangent * offset;
				double denominator = secondDerivative * offset + tangent * tangent;
				double next = t - numerator / denominator;
				// When IsFlaggedForRegen is set, a step past an end wraps around the domain: on
				// [0,1], next = −0.1 becomes 0.9. Otherwise the step is clamped to the domain
				// unless allowOutside permits extrapolation.
				if (IsFlaggedForRegen)
				{
					if (next < low)
					{
						next = high - (low - next);
					}
					else if (next > high)
					{
						next = low + (next - high);
					}
				}
				else if (!allowOutside)
				{
					if (next < low)
					{
						next = low;
					}
					else if (next > high)
					{
						next = high;
					}
				}
				if (t == next)
				{
					break;
				}
				t = next;
			}
			while (iteration++ < 8);
			if (double.IsNaN(t))
			{
				return false;
			}
			// The offset inside the loop belongs to the previous t, so it is recomputed here for
			// the final parameter.
			offset = new Vector3D(point, PointAt(t));
			return true;
		}

		/// <summary>
		/// Accepts a projection when the point lies within tolerance of the curve, or when the
		/// offset is perpendicular to the tangent (normalized dot product below 1E-05). A tangent
		/// that cannot be normalized fails the perpendicular test.
		/// </summary>
		private bool IsProjectionValid(double tolerance, Vector3D offset, Vector3D tangent)
		{
			if (offset.Length < tolerance)
			{
				return true;
			}
			offset.Normalize();
			if (tangent.Normalize() && Math.Abs(tangent * offset) < 1E-05)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Global closest-point search. The curve is split at discontinuities and the parts are
		/// cached in CachedParts. Each part contributes one candidate: the projection found without
		/// the validity check, or the part's start or end point when that is at least as close. The
		/// candidate nearest to the point wins. On ties the start point is preferred over the end
		/// or the projection.
		/// </summary>
		public void ClosestPointTo(Point3D point, out double t)
		{
			t = Domain.Low;
			// The tolerance scales with the control bounding box diagonal and has a floor of
			// 1e-12, so tiny or degenerate curves still get a positive tolerance.
			double tolerance = ControlBoundingBox().Diagonal * Utility.alsn;
			if (tolerance < 1e-12)
			{
				tolerance = 1e-12;
			}
			if (CachedParts == null)
			{
				CachedParts = SplitAtDiscontinuities(false);
			}
			List<double> list = new List<double>();
			double projectedDistance = default(double);
			double endDistance = default(double);
			Curve[] array = CachedParts;
			foreach (Curve curve in array)
			{
				curve.ProjectPointFull(point, tolerance, false, false, out t);
				projectedDistance = Point3D.DistanceSquared(point, PointAt(t));
				endDistance = Point3D.DistanceSquared(point, curve.EndPoint);
				if (endDistance < projectedDistance)
				{
					if (Point3D.DistanceSquared(point, curve.StartPoint) <= endDistance)
					{
						list.Add(curve.Domain.Low);
						continue;
					}
					list.Add(curve.Domain.High);
				}
				else if (Point3D.DistanceSquared(point, curve.StartPoint) <= projectedDistance)
				{
					list.Add(curve.Domain.Low);
				}
				else
				{
					list.Add(t);
				}
			}
			double minDistance = double.MaxValue;
			double distance = default(double);
			foreach (double item in list)
			{
				distance = Point3D.DistanceSquared(point, PointAt(item));
				if (distance < minDistance)
				{
					minDistance = distance;
					t = item;
				}
			}
		}

		/// <summary>
		/// Allows extrapolation beyond the domain and uses the size-relative tolerance from
		/// ProjectPointFast.
		/// </summary>
		public bool Project(Point3D point, out double t)
		{
			return ProjectPointFast(point, true, out t);
		}

		internal bool ProjectPointFast(Point3D point, bool allowOutside, out double u)
		{
			double tolerance = ControlBoundingBox().Diagonal * Utility.alsn;
			if (tolerance < 1e-12)
			{
				tolerance = 1e-12;
			}
			return Project(point, tolerance, allowOutside, out u);
		}

		/// <summary>
		/// Warm start: refines from the caller's previous parameter first, which is cheap when
		/// successive points move little. Falls back to the full segment search when that result
		/// fails validation.
		/// </summary>
		public bool Project(Point3D P, double coincTol, bool allowOutside, double prevU, out double u)
		{
			Vector3D offset;
			Vector3D tangent;
			if (RefineClosestParameter(P, ref prevU, allowOutside, out offset, out tangent) && IsProjectionValid(coincTol, offset, tangent))
			{
				u = prevU;
				return true;
			}
			return Project(P, coincTol, allowOutside, out u);
		}

		/// <summary>
		/// Refreshes the cached flags. Lines are never flagged. Other curves are flagged when the
		/// first and last control points lie within diagonal * Utility.also of each other, and the
		/// seam is then stored at the first control point.
		/// </summary>
		internal virtual void UpdateGeometricalAttributes()
		{
			geometricalAttributesDirty = false;
			if (IsLine)
			{
				IsFlaggedForRegen = false;
			}
			else
			{
				double diagonal = ControlBoundingBox().Diagonal;
				IsFlaggedForRegen = true;
				if (Point3D.Distance(acdr[0].Euclid, acdr[ControlPointCount() - 1].Euclid) > diagonal * Utility.also)
				{
					IsFlaggedForRegen = false;
				}
				if (IsFlaggedForRegen)
				{
					seam = new Point(acdr[0].Euclid);
				}
			}
			HasRationalWeights = false;
			// Any weight that differs from 1 beyond the tolerance makes the curve rational. The
			// loop returns at the first such weight because all other flags are already set.
			for (int i = 0; i < ControlPointCount(); i++)
			{
				if (System.Math.Abs(acdr[i].W - 1.0) > Utility.also)
				{
					HasRationalWeights = true;
					return;
				}
			}
		}

		public virtual bool Project(Point3D P, double coincTol, bool allowOutside, out double u)
		{
			return ProjectPointFull(P, coincTol, allowOutside, true, out u);
		}

		/// <summary>
		/// Chooses the projection strategy from the lazily classified mode. When checkValidity is
		/// false, found is never set, so the method returns false but leaves the best refined
		/// parameter in u; ClosestPointTo relies on this. When checkValidity is true and nothing
		/// validates, u is reset to Domain.Low.
		/// </summary>
		internal bool ProjectPointFull(Point3D point, double tolerance, bool allowOutside, bool checkValidity, out double u)
		{
			if (adki == ProjectionMode.dirty)
			{
				ClassifyProjectionMode();
			}
			u = Domain.Low;
			Vector3D bestOffset = null;
			Vector3D bestTangent = null;
			bool found = false;
			switch (adki)
			{
				case ProjectionMode.linear:
					{
						Interval domain2 = Domain;
						double low = domain2.Low;
						domain2 = Domain;
						u = low + domain2.Length / 2.0;
						// Lines use a single mid-domain seed, clamped to the domain. The
						// extrapolating retry runs only when validity is checked and the clamped
						// result fails.
						if (RefineClosestParameter(point, ref u, false, out bestOffset, out bestTangent) && checkValidity)
						{
							found = IsProjectionValid(tolerance, bestOffset, bestTangent);
							if (!found && allowOutside)
							{
								Interval domain = Domain;
								double low2 = domain.Low;
								domain = Domain;
								u = low2 + domain.Length / 2.0;
								RefineClosestParameter(point, ref u, true, out bestOffset, out bestTangent);
								found = IsProjectionValid(tolerance, bestOffset, bestTangent);
							}
						}
						break;
					}
				case ProjectionMode.curved:
				case ProjectionMode.bezier:
					{
						if (acdy == null)
						{
							acdy = Decompose();
						}
						double minDistance = double.MaxValue;
						double bestU = 0.0;
						int segmentCount = acdy.Length;
						// Segments are copied into a local array before sorting, so the cached
						// acdy keeps its order. Array.Sort reorders segments by their bounding box
						// distances.
						Curve[] segments = new Curve[segmentCount];
						double[] boxDistances = new double[segmentCount];
						for (int l = 0; l < segmentCount; l++)
						{
							segments[l] = acdy[l];
							segments[l].ControlBoundingBox(out var boxMin, out var boxMax);
							boxDistances[l] = Utility.DistanceToBox(point, boxMin, boxMax);
						}
						Array.Sort(boxDistances, segments);
						for (int m = 0; m < segmentCount; m++)
						{
							// Segments are visited nearest box first, and the scan stops once the
							// best distance found is below the next box's distance, since a
							// segment lies inside its control box.
							if (minDistance < boxDistances[m])
							{
								break;
							}
							Curve curve = segments[m];
							// Five seeds at 0, 1/4, 1/2, 3/4 and 1 of each segment's domain: a
							// domain of [2,6] gives seeds 2, 3, 4, 5 and 6.
							for (int n = 0; n < 5; n++)
							{
								Interval domain = curve.Domain;
								double low = domain.Low;
								double sample = n;
								domain = curve.Domain;
								u = low + sample * domain.Length / 4.0;
								if (curve.RefineClosestParameter(point, ref u, false, out var offset, out var tangent))
								{
									double lengthSquared = offset.LengthSquared;
									if (lengthSquared < minDistance)
									{
										if (checkValidity)
										{
											if (IsProjectionValid(tolerance, offset, tangent))
											{
												minDistance = lengthSquared;
												bestU = u;
												bestOffset = offset;
												bestTangent = tangent;
											}
										}
										else
										{
											minDistance = lengthSquared;
											bestU = u;
											bestOffset = offset;
											bestTangent = tangent;
										}
									}
								}
							}
						}
						if (bestOffset != null)
						{
							u = bestU;
							if (checkValidity)
							{
								found = IsProjectionValid(tolerance, bestOffset, bestTangent);
							}
						}
						// Extrapolation is tried only on the first and last segments. A result
						// beyond the first segment's high end, or below the last segment's low
						// end, is rejected by setting its distance to MaxValue, so only
						// extrapolation past the curve's own ends is kept.
						if (!found && allowOutside)
						{
							Curve firstSegment = acdy[0];
							for (int k = 0; k < 5; k++)
							{
								Interval domain = firstSegment.Domain;
								double low2 = domain.Low;
								double sample2 = k;
								domain = firstSegment.Domain;
								u = low2 + sample2 * domain.Length / 4.0;
								if (firstSegment.RefineClosestParameter(point, ref u, true, out var offset2, out var tangent2))
								{
									double lengthSquared2 = offset2.LengthSquared;
									double candidate = u;
									domain = firstSegment.Domain;
									if (candidate > domain.High)
									{
										lengthSquared2 = double.MaxValue;
									}
									if (lengthSquared2 < minDistance && IsProjectionValid(tolerance, offset2, tangent2))
									{
										minDistance = lengthSquared2;
										bestU = u;
										bestOffset = offset2;
										bestTangent = tangent2;
									}
								}
							}
							Curve lastSegment = acdy[segmentCount - 1];
							for (int k = 0; k < 5; k++)
							{
								Interval domain = lastSegment.Domain;
								double low3 = domain.Low;
								double sample3 = k;
								domain = lastSegment.Domain;
								u = low3 + sample3 * domain.Length / 4.0;
								if (lastSegment.RefineClosestParameter(point, ref u, true, out var offset3, out var tangent3))
								{
									double lengthSquared3 = offset3.LengthSquared;
									double candidate2 = u;
									domain = lastSegment.Domain;
									if (candidate2 < domain.Low)
									{
										lengthSquared3 = double.MaxValue;
									}
									if (lengthSquared3 < minDistance && IsProjectionValid(tolerance, offset3, tangent3))
									{
										minDistance = lengthSquared3;
										bestU = u;
										bestOffset = offset3;
										bestTangent = tangent3;
									}
								}
							}
						}
						if (bestOffset != null)
						{
							u = bestU;
							if (checkValidity)
							{
								found = IsProjectionValid(tolerance, bestOffset, bestTangent);
							}
						}
						break;
					}
			}
			if (!found && checkValidity)
			{
				u = Domain.Low;
			}
			return found;
		}

		/// <summary>
		/// Returns a clone whose control points are moved onto the plane. Weights are kept and the
		/// coordinates are stored multiplied by w; the knots are unchanged.
		/// </summary>
		public Curve ProjectOn(Plane plane)
		{
			Curve curve = (Curve)Clone();
			for (int i = 0; i < ControlPointCount(); i++)
			{
				Point4D point4D = acdr[i];
				plane.Project(point4D.Euclid, out var u, out var v);
				Point3D point3D = plane.PointAt(u, v);
				double w = point4D.W;
				curve.acdr[i] = new Point4D(point3D.X * w, point3D.Y * w, point3D.Z * w, w);
			}
			return curve;
		}

		/// <summary>
		/// Returns a clone expressed in the plane's own (u, v) coordinates with z = 0, keeping the
		/// weights.
		/// </summary>
		public Curve Drop(Plane curvePlane)
		{
			Curve curve = (Curve)Clone();
			for (int i = 0; i < ControlPointCount(); i++)
			{
				Point4D point4D = acdr[i];
				curvePlane.Project(point4D.Euclid, out var u, out var v);
				double w = point4D.W;
				curve.acdr[i] = new Point4D(u * w, v * w, 0.0, w);
			}
			return curve;
		}

		/// <summary>
		/// Variant of ProjectPointFull without box pruning: every Bezier segment is sampled at five
		/// seeds. On the first and last segments, an extrapolating refinement also continues from
		/// the u already refined inside the domain.
		/// </summary>
		internal bool ProjectPointBySampling(Point3D point, bool allowOutside, out double u)
		{
			double tolerance = ControlBoundingBox().Diagonal * Utility.alsn;
			if (tolerance < 1e-12)
			{
				tolerance = 1e-12;
			}
			if (adki == ProjectionMode.dirty)
			{
				ClassifyProjectionMode();
			}
			u = Domain.Low;
			Vector3D bestOffset = null;
			Vector3D bestTangent = null;
			bool result = false;
			double minDistance = double.MaxValue;
			switch (adki)
			{
				case ProjectionMode.linear:
					Project(point, tolerance, allowOutside, out u);
					break;
				case ProjectionMode.curved:
				case ProjectionMode.bezier:
					{
						if (acdy == null)
						{
							acdy = Decompose();
						}
						minDistance = double.MaxValue;
						double bestU = 0.0;
						int segmentCount = acdy.Length;
						for (int i = 0; i < segmentCount; i++)
						{
							Curve curve = acdy[i];
							bool isEndSegment = i == 0 || i == segmentCount - 1;
							for (int j = 0; j < 5; j++)
							{
								Interval domain = curve.Domain;
								double low = domain.Low;
								double sample = j;
								domain = curve.Domain;
								u = low + sample * domain.Length / 4.0;
								if (curve.RefineClosestParameter(point, ref u, false, out var offset, out var tangent))
								{
									double lengthSquared = offset.LengthSquared;
									if (lengthSquared < minDistance && IsProjectionValid(tolerance, offset, tangent))
									{
										minDistance = lengthSquared;
										bestU = u;
										bestOffset = offset;
										bestTangent = tangent;
									}
									// u was updated by the first refinement, so this second pass
									// starts from the in-domain result rather than from the seed.
									if (allowOutside && isEndSegment && curve.RefineClosestParameter(point, ref u, true, out offset, out tangent))
									{
										lengthSquared = offset.LengthSquared;
										if (lengthSquared < minDistance && IsProjectionValid(tolerance, offset, tangent))
										{
											minDistance = lengthSquared;
											bestU = u;
											bestOffset = offset;
											bestTangent = tangent;
										}
									}
								}
							}
						}
						if (bestOffset != null)
						{
							u = bestU;
							result = IsProjectionValid(tolerance, bestOffset, bestTangent);
						}
						break;
					}
			}
			if (!result)
			{
				u = Domain.Low;
			}
			return result;
		}

		/// <summary>
		/// Samples each non-empty knot span samplesPerSpan times, starting at the span's start,
		/// then adds the domain end. With knots [0,0,0,1,1,1] only [0,1] is sampled, so a count of
		/// 2 yields three points. Because of the stack, the last sample pops first.
		/// </summary>
		private Stack<PointU> SamplePoints(int samplesPerSpan)
		{
			double[] array = adkd;
			Point3D point3D = default(Point3D);
			Stack<PointU> stack = new Stack<PointU>();
			for (int i = 0; i < array.Length - 1; i++)
			{
				double start = array[i];
				double end = array[i + 1];
				if (start != end)
				{
					for (int j = 0; j < samplesPerSpan; j++)
					{
						double t = start + j * (end - start) / samplesPerSpan;
						point3D = Evaluate(t);
						stack.Push(new PointU(point3D.X, point3D.Y, point3D.Z, t));
					}
				}
			}
			point3D = Evaluate(Domain.High);
			Interval domain = Domain;
			stack.Push(new PointU(point3D.X, point3D.Y, point3D.Z, domain.High));
			return stack;
		}

		/// <summary>
		/// Lines get the linear mode. Degree 1 curves, and curves whose speed varies strongly, get
		/// bezier. All others get curved. Both bezier and curved take the same segment-based branch
		/// in the projection routines.
		/// </summary>
		private void ClassifyProjectionMode()
		{
			if (IsLine)
			{
				adki = ProjectionMode.linear;
			}
			else if (adkc == 1)
			{
				adki = ProjectionMode.bezier;
			}
			else if (HasLargeSpeedVariation())
			{
				adki = ProjectionMode.bezier;
			}
			else
			{
				adki = ProjectionMode.curved;
			}
		}

		/// <summary>
		/// True when the fastest sampled speed is more than twice the slowest: speeds of 1 and 3
		/// give a ratio of 3.
		/// </summary>
		private bool HasLargeSpeedVariation()
		{
			ComputeSpeedRatio(2, out var ratio);
			return ratio > 2.0;
		}

		/// <summary>
		/// Tracks the minimum and maximum first-derivative length over the samples, in the same
		/// order as SamplePoints, including the domain end.
		/// </summary>
		private void ComputeSpeedRatio(int samplesPerSpan, out double ratio)
		{
			double[] array = adkd;
			double min = double.MaxValue;
			double max = double.MinValue;
			for (int i = 0; i < array.Length - 1; i++)
			{
				double start = array[i];
				double end = array[i + 1];
				if (start != end)
				{
					for (int j = 0; j < samplesPerSpan; j++)
					{
						double u = start + j * (end - start) / samplesPerSpan;
						UpdateSpeedRange(u, ref min, ref max);
					}
				}
			}
			UpdateSpeedRange(Domain.High, ref min, ref max);
			ratio = max / min;
		}

		private void UpdateSpeedRange(double t, ref double min, ref double max)
		{
			double length = Evaluate(t, 1)[1].Length;
			if (length < min)
			{
				min = length;
			}
			if (length > max)
			{
				max = length;
			}
		}

		/// <summary>
		/// Builds a new curve from the NURBS form of any ICurve with control points in plane
		/// coordinates. The knot array is shared with the NURBS form, not copied.
		/// UpdateGeometricalAttributes is called because fields set directly bypass the property
		/// setters.
		/// </summary>
		public static Curve Drop(Plane pln, ICurve curve)
		{
			Curve nurbsForm = curve.GetNurbsForm();
			Curve curve2 = new Curve
			{
				adkc = nurbsForm.adkc,
				adkd = nurbsForm.adkd,
				acdr = new Point4D[nurbsForm.acdr.Length]
			};
			for (int i = 0; i < nurbsForm.acdr.Length; i++)
			{
				Point4D point4D = nurbsForm.acdr[i];
				Point3D euclid = point4D.Euclid;
				pln.Project(euclid, out var u, out var v);
				curve2.acdr[i] = new Point4D(u * point4D.W, v * point4D.W, 0.0, point4D.W);
			}
			curve2.UpdateGeometricalAttributes();
			return curve2;
		}

		#endregion

		#region ICurve Properties

		public Interval Domain => new Interval(adkd.Left(), adkd.Right());

		internal int ControlPointCount()
		{
			return acdr.Length;
		}

		internal int LastControlIndex()
		{
			return acdr.Length - 1;
		}

		/// <summary>
		/// Order is always the degree plus one.
		/// </summary>
		public int Order => adkc + 1;

        public int Degree
		{
			get
			{
				return adkc;
			}
			set
			{
				// Changing the degree forces regeneration, which also clears the cached derived
				// curves.
				adkc = value;
				RegenMode = regenType.RegenAndCompile;
			}
		}

		/// <summary>
		/// While the attributes are dirty, the first and last control points are compared directly.
		/// Otherwise the cached flag from UpdateGeometricalAttributes is returned.
		/// </summary>
		public bool IsClosed
		{
			get
			{
				if (geometricalAttributesDirty)
				{
					return acdr.First() == acdr.Last();

				}
				return IsFlaggedForRegen;
			}
		}

		public bool IsRational => HasRationalWeights;

        public Point4D[] ControlPoints
		{
			get
			{
				return acdr;
			}
			set
			{
				acdr = value;
				RegenMode = regenType.RegenAndCompile;
			}
		}

		public double[] KnotVector
		{
			get
			{
				return adkd;
			}
			set
			{
				adkd = value;
				RegenMode = regenType.RegenAndCompile;
			}
		}

        public bool IsLine
		{
			get
			{
				// A line needs exactly two control points at distinct positions and degree 1.
				if (acdr.Length == 2 && acdr[0].Euclid != acdr[1].Euclid && Degree == 1)
				{
					return true;
				}
				return false;
			}
		}

		public bool IsPoint
		{
			get
			{
				// True when every control point has the first one's Euclidean position. A single
				// control point counts as a point.
				Point3D euclid = acdr[0].Euclid;
				for (int i = 1; i < acdr.Length; i++)
				{
					if (acdr[i].Euclid != euclid)
					{
						return false;
					}
				}
				return true;
			}
		}

		public override regenType RegenMode
		{
			get
			{
				return base.RegenMode;
			}
			set
			{
				// RegenAndCompile also drops the cached curves and resets curvatureScale before
				// the base setter runs.
				if (value == regenType.RegenAndCompile)
				{
					ClearCachedCurves();
					curvatureScale = 0f;
				}
				base.RegenMode = value;
			}
		}

		public Vector3D StartTangent
		{
			get
			{
				Interval domain = Domain;
				EvaluateTangent(domain.Low, out var _, out var tangent);
				return tangent;
			}
		}

		public Vector3D EndTangent
		{
			get
			{
				Interval domain = Domain;
				EvaluateTangent(domain.High, out var _, out var tangent);
				return tangent;
			}
		}

		#endregion

		#region ICurve Methods
		
		/// <summary>
		/// Extending at the start is done by reversing, extending the end and reversing back.
		/// Always returns true.
		/// </summary>
		public bool ExtendBy(Point3D pt, bool curveEnd = true)
		{
			if (curveEnd)
				ExtendToPoint(pt);
			else
			{
				Reverse();
				ExtendToPoint(pt);
				Reverse();
			}

			RegenMode = regenType.RegenAndCompile;
			UpdateGeometricalAttributes();

			return true;
		}

		/// <summary>
		/// Sets the last Order − 1 knots to the given value: with seven knots and order 3, indices
		/// 5 and 6.
		/// </summary>
		private double SetTrailingKnots(double knot)
		{
			int count = adkd.Length;
			for (int i = count - Order + 1; i < count; i++)
			{
				adkd[i] = knot;
			}
			return knot;
		}

		/// <summary>
		/// The new end knot is the old one plus the distance from the last control point, divided
		/// by the control polygon length: end knot 1, distance 2 and length 4 give 1.5. The
		/// trailing knots are overwritten as in SetTrailingKnots.
		/// </summary>
		private double ComputeExtensionKnot(Point3D point)
		{
			int last = acdr.Length - 1;
			double distance = acdr[last].Euclid.DistanceTo(point);
			int count = adkd.Length;
			double knot = adkd[count - 1] + distance / ControlLength();
			for (int i = count - Order + 1; i < count; i++)
			{
				adkd[i] = knot;
			}
			return knot;
		}

		/// <summary>
		/// The knots must be updated before AppendControlPoint, which reads the new end knot at
		/// adkd[last + 1]. The knot array then grows by one to match the added control point.
		/// </summary>
		internal void ExtendToPoint(Point3D point)
		{
			double knot = ComputeExtensionKnot(point);
			AppendControlPoint(point);
			Array.Resize(ref adkd, adkd.Length + 1);
			adkd[adkd.Length - 1] = knot;
		}

		/// <summary>
		/// For degree 2 and above, the last control points are recomputed in degree − 1 passes,
		/// using ratios of the updated knots, before the new point is appended. A Point4D argument
		/// keeps its weight; any other point gets weight 1.
		/// </summary>
		private void AppendControlPoint(Point3D point)
		{
			int last = acdr.Length - 1;
			for (int i = 0; i <= adkc - 2; i++)
			{
				for (int j = i; j >= 0; j--)
				{
					double alpha = (adkd[last + 1] - adkd[last - j]) / (adkd[last - j + i + 2] - adkd[last - j]);
					acdr[last - j] = (acdr[last - j] - (1.0 - alpha) * acdr[last - j - 1]) / alpha;
				}
			}
			Array.Resize(ref acdr, acdr.Length + 1);
			Point4D point4D = point as Point4D;
			double w = point4D?.W ?? 1.0;
			acdr[acdr.Length - 1] = new Point4D(point.X, point.Y, point.Z, w);
		}

		internal void AppendAtParameter(double t, Point3D point)
		{
			SetTrailingKnots(t);
			AppendControlPoint(point);
			Array.Resize(ref adkd, adkd.Length + 1);
			adkd[adkd.Length - 1] = t;
		}

		/// <summary>
		/// Returns false when t lies strictly inside the domain. A t equal to an end, within
		/// tolerance, changes nothing but still returns true. Below the domain the curve is
		/// reversed and extended at −t.
		/// </summary>
		public bool ExtendAt(double t)
		{
			if ((t > Domain.Low && !Utility.AreEqual(t, Domain.Low, Domain.Length)) && (t < Domain.High && !Utility.AreEqual(t, Domain.High, Domain.Length)))
				return false;

			Point3D point3D = PointAt(t);

			if (t > Domain.High)
				AppendAtParameter(t, point3D);
			else if (t < Domain.Low)
			{
				Reverse();
				AppendAtParameter(-t, point3D);
				Reverse();
			}

			RegenMode = regenType.RegenAndCompile;
			UpdateGeometricalAttributes();

			return true;
		}

		/// <summary>
		/// Finds the global closest parameter to the limit point and trims there.
		/// </summary>
		public bool TrimBy(Point3D limit, bool flipSide)
		{
			ClosestPointTo(limit, out var t);

			var res = TrimAt(t, flipSide);

			if (res)
				RegenMode = regenType.RegenAndCompile;

			return res;
		}

		/// <summary>
		/// Keeps the second piece when flipSide is set and the first piece otherwise, taking over
		/// its control points, knots and degree. Returns false, leaving the curve unchanged, when
		/// the split fails.
		/// </summary>
		public bool TrimAt(double u, bool flipSide)
		{
			if (SplitAt(u, out var crv0, out var crv1))
			{
				if (flipSide)
				{
					acdr = ((Curve)crv1).acdr;
					adkd = ((Curve)crv1).adkd;
					adkc = ((Curve)crv1).adkc;
					RegenMode = regenType.RegenAndCompile;
					UpdateGeometricalAttributes();
					return true;
				}
					
				acdr = ((Curve)crv0).acdr;
				adkd = ((Curve)crv0).adkd;
				adkc = ((Curve)crv0).adkc;
				RegenMode = regenType.RegenAndCompile;
				UpdateGeometricalAttributes();
				RegenMode = regenType.RegenAndCompile;
				return true;
			}

			return false;
		}

		public bool GetParamFromLength(double length, out double t)
		{
			double curveLength = Length();

			return GetParamFromLength(length, curveLength, out t);
		}

		/// <summary>
		/// Lengths at either end, within a tolerance relative to curveLength, map directly to the
		/// domain ends. Lengths outside [0, curveLength] return false with t at the low end.
		/// </summary>
		public bool GetParamFromLength(double length, double curveLength, out double t)
		{
			double low = Domain.Low;
			double high = Domain.High;
			double length2 = Domain.Length;

			if (Utility.AreEqual(length, 0.0, curveLength))
			{
				t = low;
				return true;
			}

			if (Utility.AreEqual(length, curveLength, curveLength))
			{
				t = high;
				return true;
			}

			if (length < 0.0 || length > curveLength)
			{
				t = low;
				return false;
			}

			// Seeds are tried at 1/2, 1/4, 3/4, 1/8 and 7/8 of the domain, then at low + length,
			// which suits curves parameterized near arc length.
			t = low + length2 / 2.0;
			if (RefineParamForLength(length, curveLength, ref t))
				return true;

			t = low + length2 / 4.0;
			if (RefineParamForLength(length, curveLength, ref t))
				return true;

			t = low + length2 * 3.0 / 4.0;
			if (RefineParamForLength(length, curveLength, ref t))
				return true;

			t = low + length2 / 8.0;
			if (RefineParamForLength(length, curveLength, ref t))
				return true;

			t = low + length2 * 7.0 / 8.0;
			if (RefineParamForLength(length, curveLength, ref t))
				return true;

			double newT = low + length;
			if (newT < high && RefineParamForLength(length, curveLength, ref newT))
			{
				t = newT;
				return true;
			}

			// Last resort: find the length on a copy whose parameter tracks arc length, then map
			// that point back with a global closest-point search.
			Curve newCurve = BuildNormalizedCopy();
			if (newCurve.FindParamForLength(length, out var newT2))
			{
                Point3D pointOnNewCurve = newCurve.PointAt(newT2);
                ClosestPointTo(pointOnNewCurve, out t);
                return true;
            }

			return false;
		}

		public bool GetParamsFromLength(double[] lengths, out double[] ts)
		{
			ts = new double[lengths.Length];
			double length = Length();
			double low = Domain.Low;
			double high = Domain.High;
			double length2 = Domain.Length;
			bool allSuccessful = true;

			for (int i = 0; i < lengths.Length; i++)
			{
				double l = lengths[i];

				if (Utility.AreEqual(l, 0.0, length))
					ts[i] = low;
				else if (Utility.AreEqual(l, length, length))
					ts[i] = high;
				else if (l < 0.0 || l > length)
				{
					ts[i] = low;
					allSuccessful = false;
				}
				else
				{
					// The previous result seeds the next search, which saves iterations when
					// lengths are given in ascending order.
					if (i != 0)
					{
						ts[i] = ts[i - 1];
						if (RefineParamForLength(l, length, ref ts[i]))
							continue;
					}

					ts[i] = low + length2 / 2.0;
					if (RefineParamForLength(l, length, ref ts[i]))
						continue;

					ts[i] = low + length2 / 4.0;
					if (RefineParamForLength(l, length, ref ts[i]))
						continue;

					ts[i] = low + length2 * 3.0 / 4.0;
					if (RefineParamForLength(l, length, ref ts[i]))
						continue;

					double newT = low + l;
					if (newT < high && RefineParamForLength(l, length, ref newT))
					{
						ts[i] = newT;
						continue;
					}

					Curve newCurve = BuildNormalizedCopy();
					Point3D pointOnNewCurve;

					if (newCurve.FindParamForLength(l, out double newT2))
					{
						pointOnNewCurve = newCurve.PointAt(newT2);
                        ClosestPointTo(pointOnNewCurve, out ts[i]);
                    }
					else
						allSuccessful = false;
				}
			}

			return allSuccessful;
		}

        public bool GetLengthFromParam(double t, out double length)
		{
			if (Utility.AreEqual(t, Domain.Low, Domain.Length))
			{
				length = 0.0;
				return true;
			}

			if (Utility.AreEqual(t, Domain.High, Domain.Length))
			{
				length = Length();
				return true;
			}

			if (t < Domain.Low || t > Domain.High)
			{
				length = 0.0;
				return false;
			}

			// The length up to t is the length of the first piece when the curve is split at t.
			if (SplitAt(t, out var curve, out var _))
			{
				length = curve.Length();
				return true;
			}

			length = 0.0;
			return false;
        }

        /// <summary>
        /// Newton iteration on s(t) − length, using the speed as the derivative. Each pass measures
        /// the sub-curve from low to t: with a partial length of 7, a target of 5 and speed 4, t
        /// moves back by 0.5. Steps wrap or clamp as in RefineClosestParameter. Runs at most eleven
        /// passes, and the final result is checked again with a tolerance scaled by curveLength *
        /// 1000.
        /// </summary>
        private bool RefineParamForLength(double length, double curveLength, ref double t)
		{
			double next;
			double low = Domain.Low;
			double high = Domain.High;

			int iteration = 0;
			do
			{
				Vector3D derivative = Evaluate(t, 1)[1];

				double partialLength = 0.0;
				if (!Utility.AreEqual(low, t, Domain.Length))
				{
					if (!SubCurve(low, t, out var curve))
						return false;

					if (curve != null)
						partialLength = curve.Length();
				}

				double difference = partialLength - length;
				if (Utility.AreEqual(0.0, difference, 1.0))
					return true;

				double speed = derivative.Length;
				next = t - difference / speed;
				if (IsFlaggedForRegen)
				{
					if (next < low)
					{
						next = high - (low - next);
					}
					else if (next > high)
					{
						next = low + (next - high);
					}
				}
				else if (next < low)
				{
					next = low;
				}
				else if (next > high)
				{
					next = high;
				}
				if (t == next)
				{
					break;
				}
				t = next;
			}
			while (iteration++ < 10);

			// A NaN parameter is reset to 0.0 before the final length check.
			if (double.IsNaN(t))
				t = 0.0;

			if (SubCurve(low, t, out var curve2) && Utility.AreEqual(curve2.Length() - length, 0.0, curveLength * 1000.0))
				return true;

			return false;
		}

		/// <summary>
		/// Shifts each Bezier segment's knots to start at 0 and scales them so its domain length
		/// equals its arc length, then merges the segments. A segment on [0.5,1] with length 3
		/// becomes [0,0.5] and then [0,3].
		/// </summary>
		private Curve BuildNormalizedCopy()
		{
			Curve[] array = Decompose();
			for (int i = 0; i < array.Length; i++)
			{
				Curve curve = array[i];

				double num = curve.Length();
				curve.KnotVector.Offset(-curve.Domain.Low);
				curve.KnotVector.Scale(num / curve.Domain.High);
			}
			return Merge(array);
		}

		/// <summary>
		/// On a normalized copy, low + length is tried first because each segment's domain length
		/// equals its arc length. Domain fractions are the fallback seeds.
		/// </summary>
		internal bool FindParamForLength(double length, out double t)
		{
			double curveLength = Length();
			double low;
			low = Domain.Low;
			double high = Domain.High;
			double domainLength = Domain.Length;
			t = low + length;
			if (t < high && RefineParamForLength(length, curveLength, ref t))
			{
				return true;
			}
			t = low + domainLength / 2.0;
			if (RefineParamForLength(length, curveLength, ref t))
			{
				return true;
			}
			t = low + domainLength / 4.0;
			if (RefineParamForLength(length, curveLength, ref t))
			{
				return true;
			}
			t = low + domainLength * 3.0 / 4.0;
			if (RefineParamForLength(length, curveLength, ref t))
			{
				return true;
			}
			return false;
		}

		#endregion
	}
}
