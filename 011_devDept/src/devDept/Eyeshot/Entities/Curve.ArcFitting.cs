/*
 * Recognizes lines, arcs and circles in this NURBS curve from its control points and weights,
 * builds planar offset curves, filters split offset pieces and estimates bounding boxes from
 * Bezier pieces. BuildOffsetCurve samples offset points at knot parameters, interpolates them with
 * a cubic, and lets InsertRefinementSamples and HasNormalDeviation add parameters until the
 * interpolant's in-plane normals agree with this curve's. TryBuildOffsetSpline instead sizes a
 * uniform sampling from the largest ComputeCurvatureSpeed value over the Bezier pieces.
 * CollectValidSegments splits a curve and keeps pieces accepted by a callback with the same shape
 * as IsSegmentRedundant and RequiresSubdivision. Promote tries TryGetLine, then TryGetArc, whose
 * chain checks weights, half angle, centre and plane before TryBuildArc creates the result.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve : NurbsBase, ICurve, ICloneable
	{
		#region Intersections

		/// <summary>
		/// Returns the cubic interpolant of the offset points, or null when a tangent or offset
		/// direction cannot be normalized. The out curve interpolates the unshifted points and is
		/// only set when doExtremityCorrection is true; otherwise it stays null.
		/// </summary>
		internal Curve BuildOffsetCurve(double offsetDistance, Vector3D planeNormal, bool doExtremityCorrection, out Curve offsetCurve)
		{
			// Negating flips the side that Cross(planeNormal, tangent) points to, and with it the
			// side the offset goes to.
			planeNormal = (Vector3D)(-1 * (Vector3D)planeNormal.Clone());
			offsetCurve = null;

			// Each entry holds a parameter, the curve point there and the offset point; null
			// points mark entries that still have to be evaluated.
			List<Tuple<double, Point3D, Point3D>> parameters = new List<Tuple<double, Point3D, Point3D>>();
			parameters.Add(new Tuple<double, Point3D, Point3D>(Domain.Low, null, null));

			int i;
			// Only interior knots are visited, and each distinct value is added once, at its last
			// repetition. Example: knots {0,0,0,0.5,1,1,1} with adkc 2 give i = 3 only, adding
			// 0.5.
			for (i = adkc + 1; i < adkd.Length - adkc - 1; i++)
			{
				// if next knot is distinct from this one
				if (adkd[i + 1] - adkd[i] > 1e-12)
				{
					parameters.Add(new Tuple<double, Point3D, Point3D>(adkd[i], null, null));

					while (adkd[i + 1] - adkd[i] < 1e-12) // while knots are equal
					{
						i++;
					}
				}
			}

			// With only Domain.Low and at most one interior knot, extra thirds are added so the
			// cubic interpolation has at least four points once Domain.High is appended.
			if (parameters.Count < 3)
			{
				AddMidSplitParameters(new Interval(Domain.Low, Domain.High), parameters);    // divide in 3 parts -> 4 breakpoints
			}

			// Domain.High is appended after the sort in AddMidSplitParameters; being the largest
			// parameter, it keeps the list ordered.
			parameters.Add(new Tuple<double, Point3D, Point3D>(Domain.High, null, null));

			int ctr;
			Curve intermCurve;
			int addedPoints;
			Point3D pp;
			Vector3D tt, offsetingVector;
			// Passes repeat until no parameter is inserted, or the list reaches (adkd.Length -
			// adkc - 1) * 1000 entries; for 7 knots and adkc 2 that cap is 4000.
			do
			{
				for (ctr = 0; ctr < parameters.Count; ctr++)
				{
					// Entries sampled in an earlier pass keep their points, so each pass evaluates
					// only the parameters that were just inserted.
					if (parameters[ctr].Item2 == null || parameters[ctr].Item3 == null)
					{
						EvaluateTangent(parameters[ctr].Item1, out pp, out tt);

						if (!tt.Normalize())
						{
							return null; // cannot offset
						}

						// The direction lies in the plane and is perpendicular to the tangent; it
						// vanishes when the tangent is parallel to the normal, which the next
						// check rejects.
						offsetingVector = Vector3D.Cross(planeNormal, tt);

						if (!offsetingVector.Normalize())
						{
							return null; // cannot offset
						}

						Point3D intermPoint = pp + offsetingVector * offsetDistance;

						parameters[ctr] = new Tuple<double, Point3D, Point3D>(parameters[ctr].Item1, new Point3D(pp.X, pp.Y, pp.Z), intermPoint);
					}
				}

				if (doExtremityCorrection)
				{
					// Both interpolants use the sampled parameters as their parameter values.
					// Refinement is tested first against the offset interpolant, and only when
					// that adds nothing against the interpolant of the original points.
					offsetCurve = InterpolateWithKnotVector(parameters.Select(s => s.Item2).ToArray(), parameters.Select(s => s.Item1).ToArray(), 3);

					intermCurve = InterpolateWithKnotVector(parameters.Select(s => s.Item3).ToArray(), parameters.Select(s => s.Item1).ToArray(), 3);

					// Inserted entries carry null points, so the next pass evaluates them.
					addedPoints = InsertRefinementSamples(intermCurve, planeNormal, parameters);

					if (addedPoints <= 0)
					{
						addedPoints = InsertRefinementSamples(offsetCurve, planeNormal, parameters);
					}
				}
				else
				{
					intermCurve = InterpolateWithKnotVector(parameters.Select(s => s.Item3).ToArray(), parameters.Select(s => s.Item1).ToArray(), 3);
					addedPoints = InsertRefinementSamples(intermCurve, planeNormal, parameters);
				}
			}
			while (addedPoints > 0 && parameters.Count < (adkd.Length - adkc - 1) * 1000);

			return intermCurve;
		}

		/// <summary>
		/// Splits the curve at each parameter in turn, always on the remaining right piece, copying
		/// EntityData to both halves. A left piece is kept when isValid accepts it and it is longer
		/// than minLength; the final remainder needs only half that length. When a split returns no
		/// right piece, the same curve is split again at the next parameter.
		/// </summary>
		internal void CollectValidSegments(double offset, double minLength, double[] splitParams, ICurve curve, List<ICurve> result, Vector3D planeNormal, Region[] regions, SegmentCallback isValid)
		{
			double shift = 0;

			for (int k = 0; k < splitParams.Length; k++)
			{
				curve.SplitAt(splitParams[k] - shift, out ICurve left, out ICurve right);
				if (left != null && right != null && ((Entity)curve).EntityData != null)
				{
					((Entity)left).EntityData = ((Entity)curve).EntityData;
					((Entity)right).EntityData = ((Entity)curve).EntityData;
				}

				if (left != null && isValid(left, offset, planeNormal, regions))
				{
					if (left.Length() > minLength)
					{
						result.Add(left);
					}
				}

				if (right != null)
				{
					curve = right;

					// For Line remainders the later split parameters are lowered by the
					// accumulated end parameters of the cut-off left pieces; other curve types use
					// the parameters unchanged.
					if (curve is Line)
					{
						shift += left.Domain.High;
					}
				}
			}

			if (isValid(curve, offset, planeNormal, regions))
			{
				if (curve.Length() > (minLength / 2)) // removes tiny curves after intersection points
				{
					result.Add(curve);
				}
			}
		}
		/// <summary>
		/// Has the same signature as the isValid callback. EntityData must be null or an int index
		/// into regions, because it is cast to int. A midpoint inside any other region gives false
		/// at once. Lines with data give true when they lie at least about |offset| away and on the
		/// side pointed to by the sign-adjusted normal. Lines without data and circles give true
		/// when their distance equals |offset| within a tolerance. Other curves give true when this
		/// curve's closest parameter is within 1% of the segment's domain length from the segment's
		/// own mid parameter.
		/// </summary>
		internal bool IsSegmentRedundant(ICurve segment, double offset, Vector3D planeNormal, Region[] regions)
		{
			Point3D midPoint, closestPoint;
			object data = ((Entity)segment).EntityData;
			double t;
			midPoint = segment.PointAt(segment.Domain.Mid);
			if (IsPointInsideOtherRegion(regions, midPoint, data == null ? -1 : (int)data))
				return false;

			ClosestPointTo(midPoint, out t);
			closestPoint = PointAt(t);

			if (segment is Line && data != null)
			{
				if (Point3D.Distance(midPoint, closestPoint) > Math.Abs(offset) - Utility.alsn)
				{
					// The vector points to the side selected by the sign of offset; the segment
					// passes unless the midpoint-to-closest-point direction is opposite to it.
					Vector3D v = (-Math.Sign(offset)) * Vector3D.Cross(TangentAt(t), planeNormal);
					v.Normalize();
					Vector3D tmp = new Vector3D(midPoint, closestPoint);
					tmp.Normalize();
					if (!Vector3D.AreOpposite(v, tmp))
						return true;
				}

				return false;
			}

			if (segment is Line)
			{
				if (Math.Abs(Point3D.Distance(midPoint, closestPoint) - Math.Abs(offset)) < Utility.also)
					return true;

				return false;
			}

			if (segment is Circle)
			{
				// The tolerance scales with the circle's length, so longer arcs are allowed a
				// larger distance error.
				if (Math.Abs(Point3D.Distance(midPoint, closestPoint) - Math.Abs(offset)) < 1e-5 * segment.Length())
					return true;

				return false;
			}

			if (Math.Abs(segment.Domain.Mid - t) < 0.01 * segment.Domain.Length)
				return true;

			return false;
		}

		/// <summary>
		/// A skipIndex of -1 matches no index, so every region is tested.
		/// </summary>
		private static bool IsPointInsideOtherRegion(Region[] regions, Point3D point, int skipIndex)
		{
			for (int i = 0; i < regions.Length; i++)
			{
				if (i != skipIndex)
				{
					if (regions[i].IsPointInside(point)) // check if inside one of regions only (might happen for tangencies)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Evaluates this curve at the segment's own mid parameter. Returns true when the second
		/// derivative points more than 90 degrees away from the segment's midpoint, or when the
		/// radius of curvature exceeds |offset|. Example: curvature 0.5 gives radius 2, so an
		/// offset of 1 returns true. Zero curvature makes the radius infinite, which also returns
		/// true.
		/// </summary>
		internal bool RequiresSubdivision(ICurve segment, double offset, Vector3D planeNormal, Region[] regions)
		{
			Vector3D secondDerivative = Evaluate(segment.Domain.Mid, 2)[2];
			secondDerivative.Normalize();
			Vector3D direction = new Vector3D(PointAt(segment.Domain.Mid), segment.PointAt(segment.Domain.Mid));
			direction.Normalize();
			if (Vector3D.AngleBetween(secondDerivative, direction) > Math.PI / 2 || 1 / Curvature(segment.Domain.Mid) > Math.Abs(offset))
				return true;

			return false;
		}

		/// <summary>
		/// Example: interval [0, 3] gives thirds at 1 and 2; if 1 is already present within also,
		/// only 2 is added. The sort orders entries by parameter, because tuples compare their
		/// Item1 first.
		/// </summary>
		private void AddMidSplitParameters(Interval interval, List<Tuple<double, Point3D, Point3D>> parameters)
		{
			double third = interval.Length / 3;
			double low = interval.Low + third;
			double high = interval.Low + 2 * third;

			bool lowPresent = false;
			bool highPresent = false;

			foreach (Tuple<double, Point3D, Point3D> item in parameters)
			{
				if (Math.Abs(item.Item1 - low) < Utility.also)
					lowPresent = true;

				if (Math.Abs(item.Item1 - high) < Utility.also)
					highPresent = true;
			}

			if (lowPresent)
			{
				parameters.Add(new Tuple<double, Point3D, Point3D>(high, null, null));
			}
			else if (highPresent)
			{
				parameters.Add(new Tuple<double, Point3D, Point3D>(low, null, null));
			}
			else
			{
				parameters.Add(new Tuple<double, Point3D, Point3D>(low, null, null));
				parameters.Add(new Tuple<double, Point3D, Point3D>(high, null, null));
			}

			parameters.Sort();
		}

		/// <summary>
		/// For each adjacent pair it tests a point slightly past the middle. Example: parameters 0
		/// and 1 give 0.51. Gaps below 0.1% of the curve's domain length are skipped, so refinement
		/// cannot subdivide forever. Returns how many entries were inserted.
		/// </summary>
		private int InsertRefinementSamples(Curve curve, Vector3D planeNormal, List<Tuple<double, Point3D, Point3D>> parameters)
		{
			int added = 0;
			int count = parameters.Count;

			for (int i = 0; i < count - 1; i++)
			{
				double parameterToAdd = 0.49 * parameters[i].Item1 + 0.51 * parameters[i + 1].Item1;

				if (parameters[i + 1].Item1 - parameters[i].Item1 < curve.Domain.Length * 0.001)
					continue; // breakpoints are close

				if (HasNormalDeviation(curve, planeNormal, parameterToAdd))
				{
					parameters.Insert(i + 1, new Tuple<double, Point3D, Point3D>(parameterToAdd, null, null));
					count++;
					// After an insertion, the pair made of the new entry and the old right
					// neighbour is skipped; the following pair is tested as usual.
					i++; // so next one won't be tested
					added++;
				}
			}

			return added;
		}

		/// <summary>
		/// Compares the in-plane normals of this curve and of the given curve at the same parameter
		/// t; a difference above 1e-5 radians counts as deviation.
		/// </summary>
		private bool HasNormalDeviation(Curve curve, Vector3D planeNormal, double t)
		{
			Point3D p;
			Vector3D t1;
			EvaluateTangent(t, out p, out t1);

			Vector3D t2;
			curve.EvaluateTangent(t, out p, out t2);

			Vector3D n2 = Vector3D.Cross(t1, planeNormal);
			n2.Normalize();

			Vector3D n1 = Vector3D.Cross(t2, planeNormal);
			n1.Normalize();

			if (Vector3D.AngleBetween(n2, n1) > 1e-5)
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// Works in three phases: find the largest ComputeCurvatureSpeed value, size a uniform
		/// sampling from it, then interpolate offset points with their derivatives. Returns false
		/// when any tangent or offset direction is degenerate.
		/// </summary>
		internal bool TryBuildOffsetSpline(double offsetDistance, Vector3D planeNormal, double tolerance, out Curve offsetCurve)
		{
			offsetCurve = null;
			planeNormal = (Vector3D)(-1 * (Vector3D)planeNormal.Clone());

			//
			// Phase 1 - Decompose the NURBS curve into Bezier curves
			//
			Curve[] beziers = Decompose();
			// The sampling density of phase 2 and the minimum segment count are both taken from
			// this value.
			int degree = adkc + 1;

			// Increase the sampling points to better capture the curvature hot spots                
			int arcSegs = 2 * degree;

			// Phase 2 - Sample the curve to find the maximum curvature
			double t;
			int i;

			Vector3D normal;
			Vector3D tangent;
			Vector3D generatrix;
			Vector3D derivative;

			// Check the end point
			Interval interval = Domain;
			double end = interval.High;
			// The domain end is sampled separately because the stepped loops below are not
			// guaranteed to land exactly on it; it also seeds the running maximum.
			double kk = ComputeCurvatureSpeed(end, offsetDistance, planeNormal, out normal);

			// Check the interior points
			foreach (Curve bezier in beziers)
			{
				interval = bezier.Domain;
				double paramSpacing = interval.Length / arcSegs;

				interval = bezier.Domain;
				t = interval.Low;
				while (t <= interval.High)
				{
					double newk = bezier.ComputeCurvatureSpeed(t, offsetDistance, planeNormal, out normal);
					if (newk > kk)
						kk = newk;

					t += paramSpacing;
				}
			}

			double desiredError = tolerance;

			// Calculate the number of segments to best break up the curve
			int segments = (int)Math.Sqrt(kk / (8 * desiredError)) + 1;

			if (segments < degree)
				segments = degree;

			// Phase 3 - Create the offset curve
			var curvePoints = new List<PointTangent>(segments * beziers.Length + 1);
			foreach (Curve bezier in beziers)
			{
				interval = bezier.Domain;
				double segSize = interval.Length / segments;

				interval = bezier.Domain;
				t = interval.Low;

				// Each piece is sampled from its start and its own end is left out; the next
				// piece's start, or the final end point below, supplies it.
				for (i = 0; i < segments; i++)
				{
					tangent = bezier.TangentAt(t);
					if (!tangent.Normalize())
					{
						return false;
					}

					generatrix = Vector3D.Cross(planeNormal, tangent);
					if (!generatrix.Normalize())
					{
						return false;
					}

					var origPt = bezier.PointAt(t) + offsetDistance * generatrix;

					// Only the out vector is used here, as the derivative stored with the offset
					// point.
					bezier.ComputeCurvatureSpeed(t, offsetDistance, planeNormal, out derivative);
					curvePoints.Add(new PointTangent(origPt.X, origPt.Y, origPt.Z,
						derivative.X, derivative.Y, derivative.Z));

					t += segSize;
				}
			}

			tangent = TangentAt(end);
			if (!tangent.Normalize())
			{
				return false;
			}

			generatrix = Vector3D.Cross(planeNormal, tangent);
			if (!generatrix.Normalize())
			{
				return false;
			}

			var endPt = PointAt(end) + offsetDistance * generatrix;

			ComputeCurvatureSpeed(end, offsetDistance, planeNormal, out derivative);
			curvePoints.Add(new PointTangent(endPt.X, endPt.Y, endPt.Z,
				derivative.X, derivative.Y, derivative.Z));

			offsetCurve = CubicSplineInterpolation(curvePoints, false);
			// Knots are removed in passes with growing tolerance: 0.0001, 0.01 and 1 times the
			// given tolerance.
			offsetCurve.RemoveKnots(tolerance * 0.0001);
			offsetCurve.RemoveKnots(tolerance * 0.01);
			offsetCurve.RemoveKnots(tolerance);
			return true;
		}

		/// <summary>
		/// Try to recognize an arc.
		/// </summary>
		/// <param name="arc">Arc parameters.</param>
		/// <returns>True if an arc can be recognized.</returns>
		public bool TryGetArc(out Circle arc)
		{
			arc = null;
			// The tolerance scales with the size of the control polygon; a degenerate box (below
			// 1e-12) cannot hold an arc.
			double tolerance = ControlBoundingBox().Diagonal * Utility.alsn;
			if (tolerance < 1e-12)
				return false;

			return TryGetCircleFromRational(tolerance, out arc);
		}

		/// <summary>
		/// Needs adkc 2, more than two control points and a planar curve. Matches fixed patterns: 3
		/// points give a quarter arc, 5 a half arc, 9 a full circle, and 7 a full circle when
		/// HasThirdCircleWeights passes. The centre is derived from the control points, and any
		/// exception from building the arc yields false. Other counts fall through to false.
		/// </summary>
		private bool TryFitArcFromControlPoints(double tolerance, out Circle arc)
		{
			arc = null;
			Point3D P0, P2, Int;
			double radius;
			Plane plane;
			bool result;

			if (this.adkc == 2 && this.acdr.Length > 2 && this.IsPlanar(tolerance, out Plane validPlane))
			{
				Point3D P1;
				P0 = this.acdr[0].Euclid;
				P1 = this.acdr[1].Euclid;
				P2 = this.acdr[2].Euclid;

				switch (this.acdr.Length)
				{
					case 3:
						if (this.HasQuarterCircleWeights())
						{
							Vector3D v1 = new Vector3D(P0, P1);
							Vector3D v3 = new Vector3D(P2, P1);
							if (Math.Abs(v1.Length - v3.Length) < tolerance)
							{
								// The centre is P0 moved by the vector from P1 to P2, the fourth
								// corner of the square spanned by the two equal legs.
								Int = P0 + new Vector3D(P1, P2);
								radius = v1.Length;
								plane = new Plane(Int, v3, v1);

								try
								{
									arc = new Arc(plane, Point2D.Origin, radius, 0, Math.PI / 2);
									result = true;
								}
								catch (Exception ex)
								{
									result = false;
								}

								return result;
							}
						}

						break;
					case 5:
						if (this.HasQuarterCircleWeights())
						{
							Point3D P3 = this.acdr[3].Euclid;
							Vector3D v11 = new Vector3D(P0, P1);
							Vector3D v2 = new Vector3D(P1, P3);

							// For the half arc the span P1 to P3 must be twice the first leg,
							// which is the radius.
							if (Math.Abs(2 * v11.Length - v2.Length) < tolerance)
							{
								Int = P0 + new Vector3D(P1, P2);
								radius = new Vector3D(P0, P1).Length;
								plane = new Plane(Int, new Vector3D(P3, P1), new Vector3D(P0, P1));
								try
								{
									arc = new Arc(plane, Point2D.Origin, radius, 0, Math.PI);
									result = true;
								}
								catch (Exception ex)
								{
									result = false;
								}

								return result;
							}
						}

						break;
					case 9:
						if (this.HasQuarterCircleWeights())
						{
							Point3D P3 = this.acdr[3].Euclid;
							Point3D P5 = this.acdr[5].Euclid;
							Vector3D v1 = new Vector3D(P1, P3);
							Vector3D v3 = new Vector3D(P3, P5);
							if (Math.Abs(v1.Length - v3.Length) < tolerance)
							{
								Int = new Segment3D(P1, P5).MidPoint;
								Point3D P7 = this.acdr[7].Euclid;
								plane = new Plane(P5, P7, P3);
								radius = new Vector3D(Int, P0).Length;
								try
								{
									arc = new Circle(plane, Int, radius);
									result = true;
								}
								catch (Exception ex)
								{
									result = false;
								}
								return result;
							}
						}

						break;
					case 7:
						if (this.HasThirdCircleWeights())
						{
							Point3D P3 = this.acdr[3].Euclid;
							Segment3D hypotenuse = new Segment3D(P1, P3);
							double side = hypotenuse.Length;
							// side·√3/6 is the inradius and side·√3/2 the height of an equilateral
							// triangle with that side. Example: side 6 gives radius about 1.732
							// and puts the centre about 3.464 along the plane's X axis.
							radius = side * Math.Sqrt(3) / 6;
							double d4 = side * Math.Sqrt(3) / 2;
							plane = new Plane(P3, P0, P1);
							Int = plane.PointAt(d4 - radius, 0);
							try
							{
								arc = new Circle(plane, Int, radius);
								result = true;
							}
							catch (Exception ex)
							{
								result = false;
							}

							return result;
						}

						break;
				}
			}

			return false;
		}

		/// <summary>
		/// Even-indexed weights must equal 1 and odd-indexed ones the fixed constant, each within
		/// alsn.
		/// </summary>
		private bool HasQuarterCircleWeights()
		{
			/*
             * method that controls the correctness of weights
             * for circle build with 3 or 5 control points
             */
			for (int i = 0; i < this.ControlPointCount(); i++)
			{
				if (i % 2 == 0)
				{
					if (Math.Abs(this.acdr[i].W - 1.0) > Utility.alsn)
					{
						return false;
					}
				}
				else if (Math.Abs(this.acdr[i].W - 0.7071067811865476) > Utility.alsn)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Same pattern as HasQuarterCircleWeights, with 0.5 at the odd indices.
		/// </summary>
		private bool HasThirdCircleWeights()
		{
			for (int i = 0; i < this.ControlPointCount(); i++)
			{
				if (i % 2 == 0)
				{
					if (Math.Abs(this.acdr[i].W - 1.0) > Utility.alsn)
					{
						return false;
					}
				}
				else if (Math.Abs(this.acdr[i].W - 0.5) > Utility.alsn)
				{
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Needs degree 2, an odd count of 3, 5, 7 or 9 control points, alternating weights and a
		/// planar curve. TryGetHalfAngle checks the polygon shape, TryGetControlPlane finds centre
		/// and radius from the first three points, and every control point must then lie in that
		/// plane within TOL6.
		/// </summary>
		private bool TryGetCircleFromRational(double tolerance, out Circle arc)
		{
			arc = null;

			bool isQuadratic = this.Degree == 2;
			int count = this.ControlPoints.Length;
			bool validCount = count == 3 || count == 5 || count == 7 || count == 9;

			if (isQuadratic && validCount && this.HasConsistentWeights() && this.IsPlanar(tolerance, out Plane validPlane))
			{
				// Find the half angle subtended by an individual arc
				double middleControlPointW;
				if (!this.TryGetHalfAngle(out middleControlPointW))
				{
					return false;
				}

				// Find the center
				devDept.Geometry.Point3D center;
				double radius;
				if (!this.TryGetControlPlane(out Plane plane, out center, out radius) || !this.IsInPlane(plane, Utility.TOL6))
				{
					return false;
				}

				// Create the arc from the half angle, center and radius
				return this.TryBuildArc(count, middleControlPointW, plane, center, radius, out arc);
			}

			return false;
		}

		/// <summary>
		/// The perpendiculars to the first two legs, taken in the curve's plane through P0 and
		/// through the third point, meet at the centre. The X axis points to P0, and the axis
		/// towards the middle point is made orthogonal to it. Returns false with a null plane when
		/// the perpendiculars do not meet.
		/// </summary>
		private bool TryGetControlPlane(out Plane plane, out devDept.Geometry.Point3D center, out double radius)
		{
			Point3D P0 = this.ControlPoints[0].Euclid;
			Point3D P2 = this.ControlPoints[1].Euclid;
			Point3D P3 = this.ControlPoints[2].Euclid;

			Vector3D v012 = new Vector3D(P0, P2);
			Vector3D v123 = new Vector3D(P2, P3);
			Vector3D cross = Vector3D.Cross(v012, v123);
			Vector3D cross2 = Vector3D.Cross(v012, cross);
			Vector3D cross1 = Vector3D.Cross(v123, cross);

			Segment3D segment1 = new Segment3D(P0, P0 + cross2);
			Segment3D segment2 = new Segment3D(P3, P3 + cross1);
			if (Segment3D.Intersection(segment1, segment2, true, out center, out Point3D trueInt))
			{
				radius = center.DistanceTo(P0);
				Vector3D xAxisVector = new Vector3D(center, P0);
				Vector3D yAxisVector = new Vector3D(center, P2);
				xAxisVector.Normalize();
				yAxisVector -= (Vector3D.Dot(xAxisVector, yAxisVector)) * xAxisVector;
				plane = new Plane(center, xAxisVector, yAxisVector);
				return true;
			}

			radius = 0.0;
			plane = null;
			return false;
		}

		/// <summary>
		/// Weights must alternate: 1 at even indices and ControlPoints[1].W at odd ones, with
		/// neighbours differing by at least also. Example: {1, 0.5, 1} passes and {1, 1, 1} fails.
		/// </summary>
		private bool HasConsistentWeights()
		{
			double radius = this.ControlPoints[1].W;
			for (int i = 0; i < ControlPoints.Length; i++)
			{
				// adjacent weights must differ
				if (i < ControlPoints.Length - 1 && Math.Abs(ControlPoints[i].W - ControlPoints[i + 1].W) < Utility.also)
				{
					return false;
				}

				// check sequence of weights
				if (i % 2 == 0 && Math.Abs(ControlPoints[i].W - 1.0) > Utility.also)
				{
					return false;
				}

				if (i % 2 == 1 && Math.Abs(ControlPoints[i].W - radius) > Utility.also)
				{
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// The half angle is the arccosine of the middle weight, which must lie in [0, 1]. Example:
		/// weight 0.5 gives π/3. Every leg must match the first leg's length; the turn at odd
		/// control points must equal twice the half angle, and at even ones it must be zero, so the
		/// arcs join smoothly.
		/// </summary>
		private bool TryGetHalfAngle(out double halfAngle)
		{
			halfAngle = 0.0;

			double defSegLen = this.ControlPoints[0].Euclid.DistanceTo(this.ControlPoints[1].Euclid);
			if (ControlPoints[1].W < 0 || ControlPoints[1].W > 1)
			{
				return false;
			}

			halfAngle = Math.Acos(this.ControlPoints[1].W);

			for (int i = 0; i < this.ControlPoints.Length - 2; i++)
			{
				Vector3D v1 = new Vector3D(ControlPoints[i].Euclid, ControlPoints[i + 1].Euclid);
				Vector3D v2 = new Vector3D(ControlPoints[i + 1].Euclid, ControlPoints[i + 2].Euclid);
				if (Math.Abs(defSegLen - v2.Length) > Utility.alsn)
				{
					return false;
				}

				v1.Normalize();
				v2.Normalize();
				double angle = Vector3D.AngleBetween(v1, v2);
				if (i % 2 == 0)
				{
					if (Math.Abs(angle - 2 * halfAngle) > 1e-7)
					{
						return false;
					}
				}
				else
				{
					if (Math.Abs(angle) > 1e-7)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Each arc spans 2·halfAngle, and (count - 1)/2 arcs are joined. The total is accepted
		/// only between (n - 1)·π/2 and n·π/2, with 1e-12 slack. Example: 5 points give n = 2 and
		/// halfAngle π/4 gives π, inside [π/2, π]. The arc starts at the plane's X axis, which
		/// points to the first control point.
		/// </summary>
		private bool TryBuildArc(int count, double halfAngle, Plane plane, Point3D center, double radius, out Circle arc)
		{
			arc = null;

			try
			{
				int nOfArcs = (count - 1) / 2;
				double angleIncrement = 2.0 * halfAngle * nOfArcs;     // Angle subtended around entire circle
				double angleLowerBound = ((nOfArcs - 1) / 2.0) * Math.PI;
				double angleUpperBound = (nOfArcs / 2.0) * Math.PI;

				if (count == 9)
				{
					Point3D P0 = this.ControlPoints[0].Euclid;
					Point3D P2 = this.ControlPoints[1].Euclid;
					Point3D P3 = this.ControlPoints[3].Euclid;
					Point3D P5 = this.ControlPoints[5].Euclid;
					// A closed 9-point polygon becomes a full Circle, which only counts when the
					// summed sweep is 2π within 1e-12; an open one falls through to the range
					// check.
					if (Point3D.Distance(P0, ControlPoints[8]) < Utility.also)
					{
						Segment3D segment = new Segment3D(P2, P5);
						center = segment.MidPoint;
						Point3D P7 = acdr[7].Euclid;
						Plane circlePlane = new Plane(P5, P7, P3);
						radius = new Vector3D(center, P0).Length;
						arc = new Circle(circlePlane, center, radius);
						if (System.Math.Abs(angleIncrement - 2 * Math.PI) > 1e-12)
						{
							return false;
						}
						else
						{
							return true;
						}
					}
				}

				if (angleIncrement >= angleUpperBound + 1e-12 || angleIncrement <= angleLowerBound - 1e-12)
				{
					return false;
				}

				arc = new Arc(plane, center, radius, 0, angleIncrement);
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}
		#endregion

		/// <summary>
		/// Try to recognize a line.
		/// </summary>
		/// <param name="ln">Line parameters.</param>
		/// <returns>True if a line can be recognized.</returns>
		public bool TryGetLine(out Line ln)
		{
			// Only a degree value of 1 with exactly two control points is recognized; longer
			// polygons return false even when collinear.
			ln = null;

			// if it is a 2 points polygon and a Bezier Curve (degree=1)
			if (this.adkc == 1 && this.acdr.Length == 2)
			{
				ln = new Line(this.acdr[0].Euclid, this.acdr[1].Euclid);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks that no other control point lies within the tolerance of the first one.
		/// </summary>
		private bool IsSpacedFromFirstPoint(double tol, out Point point)
		{
			point = new Point(acdr[0].Euclid);

			// Squared distances are compared, so no square root is needed; point is set even when
			// false is returned.
			double tolSq = tol * tol;
			for (int i = 1; i < acdr.Length; i++)
			{
				if (Point3D.DistanceSquared(acdr[i].Euclid, point.Position) < tolSq)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Promotes a Curve to the simplest curve type possible.
		/// </summary>
		/// <returns>Simplest curve type.</returns>
		public ICurve Promote()
		{
			// Check if it can be a line
			if (TryGetLine(out Line ln))
				return ln;

			// Check if it is an arc or a circle.
			if (TryGetArc(out Circle arc))
				return arc;

			// Null means neither a line nor an arc was recognized; callers must keep the original
			// curve then.
			return null;
		}

		/// <summary>
		/// Compute faster approximated bounding box for curve.
		/// Uses the maximum dimension of controlpoints and the minimum amount of points.
		/// </summary>
		public void GetApproximatedBoundingBox(out Point3D boxMin, out Point3D boxMax)
		{
			// Uses the box of the control points; it encloses the curve when the weights are
			// positive.
			ControlBoundingBox(out boxMin, out boxMax);
		}

		/// <summary>
		/// Starts with the box of the piece end points, through which the curve passes, and grows
		/// it only for pieces whose inner control points leave that box. Quadratic and cubic
		/// non-rational pieces use exact piece boxes; all others test each axis and compute extents
		/// only for the axes that escape.
		/// </summary>
		private void ComputeBoundingBoxFromPieces(out Point3D boxMin, out Point3D boxMax)
		{
			Curve[] curves = this.Decompose();

			int count = curves.Length;
			Point3D[] points = new Point3D[count + 1];
			for (int i = 0; i < count; i++)
			{
				points[i] = curves[i].StartPoint;
			}
			// Only the start points are collected in the loop, so the last piece's end point
			// closes the list of count + 1 points.
			points[count] = curves[count - 1].EndPoint;
			Utility.ComputeBoundingBox(points, out boxMin, out boxMax);

			if (this.adkc == 2 && !this.IsRational)
			{
				for (int j = 0; j < count; j++)
				{
					Curve curve = curves[j];

					if (!Utility.IsPointInside(curve.acdr[1], boxMin, boxMax, 0, false))
					{
						curve.ComputeQuadraticBox(out Point3D min, out Point3D max);
						Utility.UpdateMinMaxQuick(min, boxMin, boxMax);
						Utility.UpdateMinMaxQuick(max, boxMin, boxMax);
					}
				}
			}
			else if (this.adkc == 3 && !this.IsRational)
			{
				for (int k = 0; k < count; k++)
				{
					Curve curve = curves[k];
					if (!Utility.IsPointInside(curve.acdr[1], boxMin, boxMax, 0, false) || !Utility.IsPointInside(curve.acdr[2], boxMin, boxMax, 0, false))
					{
						curve.ComputeCubicBox(out Point3D min, out Point3D max);
						Utility.UpdateMinMaxQuick(min, boxMin, boxMax);
						Utility.UpdateMinMaxQuick(max, boxMin, boxMax);
					}
				}
			}
			else
			{
				for (int l = 0; l < count; l++)
				{
					Curve curve = curves[l];
					bool extendX = false;
					bool extendY = false;
					bool extendZ = false;
					for (int m = 1; m < curve.acdr.Length - 1; m++)
					{
						if (!Utility.IsPointInBox(curve.acdr[m].Euclid, boxMin, boxMax, out bool insideX, out bool insideY, out bool insideZ))
						{
							extendX |= !insideX;
							extendY |= !insideY;
							extendZ |= !insideZ;
						}

						// Once all three axes need extending, the remaining control points cannot
						// add anything.
						if (extendX && extendY && extendZ)
						{
							break;
						}
					}

					if (extendX || extendY || extendZ)
					{
						// The copies start ComputeExtents from the current box, so only the
						// flagged axes are widened before the results are merged back.
						Point3D min = (Point3D)boxMin.Clone();
						Point3D max = (Point3D)boxMax.Clone();
						if (curve.IsRational || curve.adkc > 3)
						{
							curve.ComputeExtents(extendX, extendY, extendZ, ref min, ref max);
						}
						else if (this.adkc == 2)
						{
							curve.ComputeQuadraticBox(out min, out max);
						}
						else
						{
							curve.ComputeCubicBox(out min, out max);
						}
						Utility.UpdateMinMaxQuick(min, boxMin, boxMax);
						Utility.UpdateMinMaxQuick(max, boxMin, boxMax);
					}
				}
			}
		}
	}
}
