using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Base class for N-degree B-splines. The distinguishing features are:<br />
	/// - Variable degree<br />
	/// - Piecewise rational or non-rational segments<br />
	/// - Local control over shape<br />
	/// - Exact representation of a large class of useful shapes, such as all conic sections<br />
	/// - Affine and perspective transformation invariance<br />
	/// The evaluation and differentiation algorithms in this class compute rational and non-rational results.
	/// </summary>
	public partial class Curve : NurbsBase, ICurve, ICloneable
	{
		#region Properties

		/// <summary>
		/// Splits the curve at 0,1-continuity discontinuity points.
		/// </summary>
		/// <param name="speedChange">If true considers a point in which the modulus of the first derivative vector
		/// changes also as a possible discontinuity point.
		/// The modulus comparisons are performed on the control polygon only thus they are not guaranteed for generic 
		/// curves but for most of the curves found in real situations they should be ok.</param>
		/// <returns>An array of continuous curves.</returns>
		public Curve[] SplitAtDiscontinuities(bool speedChange)
		{
			Curve origin = (Curve)Clone();
			Curve one = null;
			List<Curve> ret = new List<Curve>();

			for (int i = 1; i < origin.adkd.Length; i++)
			{
				if (origin.adkd[i - 1] != origin.adkd[i])
				{
					int k;
					int s;
					KnotVectorExtender.FindSpanMult(origin.adkd, origin.adkd[i], origin.adkc, out k, out s);

					// Only a knot whose multiplicity s equals adkc is tested and split, because
					// SplitAtKnot cuts the control points and knots there without any knot
					// insertion.
					if (s == origin.adkc)
						if (HasTangentBreak(k, origin, speedChange, 1.1))
						{
							origin.SplitAtKnot(k, out Curve r0, out one);

							r0.CopyAttributes(this);
							one.CopyAttributes(this);

							r0.UpdatePolygonBox();
							one.UpdatePolygonBox();

							if (this is TrimCurve)
								ret.Add((Curve)r0.GetTrimCurve());
							else
								ret.Add(r0);

							origin = one;
							// Setting i to 0 restarts the scan on the remaining right piece; the
							// loop increment makes the next comparison start at indices 0 and 1 of
							// the new origin, because its adkd is a fresh array.
							i = 0;
						}
				}
			}

			if (one != null)
			{
				one.UpdatePolygonBox();

				if (this is TrimCurve)
					ret.Add((Curve)one.GetTrimCurve());
				else
					ret.Add(one);

				return ret.ToArray();
			}

			if (ret.Count > 0)
				return ret.ToArray();

			return new[] { this };
		}

		/// <summary>
		/// Sets the entity box to the box of the control polygon.
		/// </summary>
		internal void UpdatePolygonBox()
		{
			ControlBoundingBox(out boxMin, out boxMax);
		}

		/// <summary>
		/// Cosine of the turn of the control polygon at control point k: the dot product of the unit
		/// legs from k - 1 to k and from k to k + 1 (1 when they go straight on).
		/// </summary>
		static double angleDot(Point4D[] pts, int k)
		{
			Vector3D before = Vector3D.Subtract(pts[k].Euclid, pts[k - 1].Euclid);
			Vector3D after = Vector3D.Subtract(pts[k + 1].Euclid, pts[k].Euclid);
			before.Normalize();
			after.Normalize();
			return Vector3D.Dot(before, after);
		}

		/// <summary>
		/// Returns true if the curve has a discontinuity.
		/// </summary>
		/// <param name="i">The Knot index at which to check the 0-1 continuity</param>
		/// <param name="c">Curve curve to check</param>
		/// <param name="speedChange">If true considers a point in which the modulus of the first derivative vector
		/// changes also as a possible discontinuity point.
		/// The modulus comparisons are performed on the control polygon mainly thus they are 
		/// not guaranteed for generic curves but for most of the curves found in real situations they should be ok.</param>
		/// <param name="speedModulusRatioTolerance">Modulus comparison tolerance</param>
		/// <returns>True if there is a discontinuity.</returns>
		static bool HasTangentBreak(int i, Curve c, bool speedChange, double speedModulusRatioTolerance)
		{
			Interval left = new Interval(c.adkd[i - c.adkc], c.adkd[i]);
			Interval right = new Interval(c.adkd[i], c.adkd[i + c.adkc]);

			// The derivative is taken just inside the left span, at left.High minus 1e-9 of the
			// span length (for [0, 2] that is 2 - 2e-9), so the left-side tangent is used rather
			// than the right-side one at the shared knot.
			Vector3D leftV = (Vector3D)c.Evaluate(left.High - left.Length * 1.0e-9, 1)[1].Clone();
			double leftN = leftV.Length;
			leftV.Normalize();

			Vector3D rightV = (Vector3D)c.Evaluate(right.Low, 1)[1].Clone();
			double rightN = rightV.Length;
			rightV.Normalize();

			// For unit vectors the dot product is 1 only when they point the same way, so a
			// deviation above Utility.TOL6 counts as a direction break.
			if (Math.Abs(Vector3D.Dot(leftV, rightV) - 1.0) > Utility.TOL6)
				return true;

			// The speed check compares the larger modulus with the smaller; for example leftN 2
			// and rightN 2.5 give 1.25, which exceeds a tolerance of 1.1 and counts as a break.
			if (speedChange)
				if (Math.Max(leftN, rightN) / Math.Min(leftN, rightN) > speedModulusRatioTolerance)
					return true;

			return false;
		}

		internal void CollectSmoothPieces(List<Curve> list, int smoothness, double minAngle)
		{
			// A smoothness above adkc would make the requested multiplicity adkc - smoothness + 1
			// less than 1.
			if (smoothness > adkc)
				throw new System.ArgumentException("smoothness(" + smoothness + ") cannot be greater than the order(" + adkc + ").");

			double cos = Math.Cos(minAngle);
			bool res = KnotVectorExtender.FindMultipleKnots(adkd, adkc, adkc - smoothness + 1, out int index, out int mult);

			// If there is no multiple knot, the search falls back to a degenerate knot with a
			// tolerance of 1e-18, so such points are treated as discontinuities too.
			if (!res)
				res = FindDegenerateKnot(1.0e-18, out index, out mult);

			if (res)
			{
				if (mult < adkc)
				{
					InsertKnot(adkd[index], adkc);
					// InsertKnot adds adkc - mult copies before the found knot, so index moves by
					// that amount; for example adkc 3 and mult 1 shift it by 2, leaving it on a
					// knot of full multiplicity that SplitAtKnot can cut.
					index += adkc - mult;
				}

				// A minAngle of zero or less splits at every knot that was found; otherwise a
				// split happens only when angleDot falls below cos(minAngle), meaning the turn is
				// wider than minAngle.
				if (minAngle <= 0 || angleDot(acdr, index - adkc) < cos)
				{
					// now split in two halves
					SplitAtKnot(index, out Curve curve0, out Curve curve1);
					// Each half is searched again, so all remaining discontinuities are found and
					// the list fills in order from start to end.
					curve0.CollectSmoothPieces(list, smoothness, minAngle);
					curve1.CollectSmoothPieces(list, smoothness, minAngle);
					return;
				}
			}

			list.Add(this);
		}

		/// <summary>
		/// Splits the curve at discontinutity points
		/// </summary>
		/// <param name="smoothness">smoothness to check</param>
		/// <param name="minAngle">Minimum angle in radians to be considered as a discontinuity point</param>
		/// <returns></returns>
		public Curve[] SplitAtDiscontinuities(int smoothness = 1, double minAngle = 0.0)
		{
			List<Curve> list = new List<Curve>();
			((Curve)Clone()).CollectSmoothPieces(list, smoothness, minAngle);
			return list.ToArray();
		}
		#endregion

		#region Methods

		internal void SplitAtKnot(int index, out Curve leftCurve, out Curve rightCurve)
		{
			double t = adkd[index];

			// create left curve
			leftCurve = new Curve();
			// The left piece keeps index - adkc + 1 control points, which ends it exactly at the
			// knot at index.
			leftCurve.Resize(index - adkc + 1, adkc);

			// create right curve
			rightCurve = new Curve();
			rightCurve.Resize(ControlPointCount() - index + adkc, adkc);

			for (int i = 0; i < leftCurve.ControlPointCount(); i++)
				leftCurve.acdr[i] = (Point4D)acdr[i].Clone();

			for (int i = 0; i < rightCurve.ControlPointCount(); i++)
				rightCurve.acdr[i] = (Point4D)acdr[i + index - adkc].Clone();

			Array.Copy(adkd, 0, leftCurve.adkd, 0, leftCurve.ControlPointCount());
			// Right knots are copied starting at slot adkc + 1, because the first adkc + 1 slots
			// are filled with t in the loop below.
			Array.Copy(adkd, index + 1, rightCurve.adkd, adkc + 1, rightCurve.ControlPointCount());

			// Both pieces get adkc + 1 copies of t, so the left piece ends and the right piece
			// starts clamped at the split parameter.
			for (int i = 0; i <= adkc; i++)
			{
				leftCurve.adkd[leftCurve.ControlPointCount() + i] = t;
				rightCurve.adkd[i] = t;
			}
		}

		internal void ClampEnds(bool startAt, bool endAt)
		{
			// Clamping both ends fails when the first and last inner knots coincide (compared
			// against the domain length), because the result would have zero length.
			if (startAt &&
				endAt &&
				Utility.AreEqual(
					adkd[adkc],
					adkd[ControlPointCount()],
					adkd[adkd.Length - 1] - adkd[0]))
				throw new EyeshotException("Zero curve length: cannot trim between adjacent knots with multiplicity equal to order.");

			if (startAt)
			{
				// Raising the knot to full multiplicity before trimming makes the curve pass
				// through its new end point.
				InsertKnot(adkd[adkc], adkc);
				TrimStartKnots();
			}

			if (endAt)
			{
				InsertKnot(adkd[ControlPointCount()], adkc);
				TrimEndKnots();
			}
		}

		/// <summary>Regenerates entity data.</summary>
		/// <param name="data">RegenParams information</param>
		public override void Regen(RegenParams data)
		{
			_vertices = null;

			if (adkc > 1)
			{
				// not a line: draw the polyline but first check that it is not close to degeneracy
				bool all_close = true;
				for (int i = 0; i < acdr.Length - 1; i++)
				{
					double mn = Math.Max(acdr[i].MaximumCoordinate, acdr[i + 1].MaximumCoordinate);

					// The distance is divided by the larger coordinate, so the 1e-12 threshold is
					// relative to the curve size; if every pair is that close, the curve is drawn
					// as a single point.
					if (acdr[i].Euclid.DistanceTo(acdr[i + 1].Euclid) / mn > 1.0e-12)
					{
						all_close = false;
						_vertices = CurveSampler.SampleCurvePoints(this, data.Deviation, data.Angle);
						break;
					}
				}

				if (all_close)
					_vertices = new[] { acdr[0].Euclid };
			}
			else
			{
				if (ControlPointCount() > 2)
				{
					_vertices = new Point3D[acdr.Length];

					for (int i = 0; i < acdr.Length - 1; i++)
					{
						Vector3D tan = new Vector3D(acdr[i], acdr[i + 1]);
						tan.Normalize();
						Point3D p = acdr[i].Euclid;
						_vertices[i] = new PointTangent(p.X, p.Y, p.Z, tan.X, tan.Y, tan.Z);
					}

					// The last point has no following point, so it reuses the tangent of the
					// previous segment.
					Vector3D precTan = ((PointTangent)_vertices[acdr.Length - 2]).Tangent;

					Point3D v = acdr[acdr.Length - 1].Euclid;
					_vertices[acdr.Length - 1] = new PointTangent(v.X, v.Y, v.Z, precTan.X, precTan.Y, precTan.Z);
				}
				else
				{
					// is a line
					Point3D start = StartPoint;
					Point3D end = EndPoint;
					Vector3D v = new Vector3D(start, end);
					v.Normalize();
					_vertices = new Point3D[] {
						new PointTangent(start.X, start.Y, start.Z, v.X, v.Y, v.Z),
						new PointTangent(end.X, end.Y, end.Z, v.X, v.Y, v.Z)
					};
				}
			}

			base.Regen(data);
		}

		/// <summary>Reverses the curve direction.</summary>
		public virtual void Reverse()
		{
			// The points are copied first because the reversal writes back into acdr, which would
			// overwrite points not yet read.
			Point4D[] t = new Point4D[ControlPointCount()];

			for (int i = 0; i < ControlPointCount(); i++)
				t[i] = (Point4D)acdr[i].Clone();

			int k = ControlPointCount() - 1;
			for (int i = 0; i < ControlPointCount(); i++)
			{
				acdr[k] = t[i];
				k--;
			}

			KnotVectorExtender.Reverse(adkd);

			// Reversing swaps which end each initial point belongs to.
			InitialPoint temp = StartInitialPoint;
			StartInitialPoint = EndInitialPoint;
			EndInitialPoint = temp;

			// Cached curves describe the old direction, so they are cleared and a regeneration is
			// requested.
			ClearCachedCurves();
			RegenMode = regenType.RegenAndCompile;
		}

		/// <summary>Transforms the Entity.</summary>
		/// <param name="xform">Transformation to apply to the Entity.</param>
		public override void TransformBy(Transformation xform)
		{
			base.TransformBy(xform);

			// Cached curves are cleared before the control points move, so no cache built from the
			// old points survives.
			ClearCachedCurves();

			for (int i = 0; i < ControlPointCount(); i++)
				acdr[i].TransformBy(xform);
		}

		/// <summary>Check if Curve is valid.</summary>
		/// <param name="log">Optional parameter that reports the reason if the object is not valid</param>
		/// <returns>Returns true if Curve is valid</returns>
		public override bool IsValid(StringBuilder log = null)
		{
			if (acdr == null)
			{
				log?.AppendLine("No control points");
				return false;
			}

			for (int i = 0; i < acdr.Length; i++)
				if (acdr[i] == null || !acdr[i].IsValid())
				{
					log?.AppendLine($"Control point {i} is not valid");
					return false;
				}

			if (adkd == null)
			{
				log?.AppendLine("No knots");
				return false;
			}

			if (!KnotVectorExtender.IsValid(adkd, adkc, ControlPointCount(), log))
				return false;

			// The knot count must equal control points plus adkc plus 1; for example 4 points with
			// adkc 3 need 8 knots.
			if ((ControlPointCount() + adkc + 1) != adkd.Length)
			{
				log?.AppendLine("mismatch condition (acjs + adkc + 1) != adkd.Length");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns a value indicating if the NurbsCurve seems valid.
		/// </summary>
		/// <returns>A value indicating if the NurbsCurve seems valid.</returns>
		bool HasValidStructure()
		{
			if (acdr == null)
				return false;


			if (adkd == null)
				return false;


			if (!KnotVectorExtender.IsValid(adkd, adkc, (StringBuilder)null))
				return false;


			if ((ControlPointCount() + adkc + 1) != adkd.Length)
				return false;

			return true;
		}
		#endregion

		#region ICurve
		/// <summary>Start location of curve.</summary>
		public Point3D StartPoint { get { return Evaluate(Domain.Low); } }

		/// <summary>End location of curve.</summary>
		public Point3D EndPoint { get { return Evaluate(Domain.High); } }

		/// <summary>
		/// Returns the NURBS form of the curve.
		/// </summary>
		public Curve GetNurbsForm()
		{
			return this;
		}

		/// <summary>
		/// Converts the curve to an array made of lines and arcs.
		/// The conversion is performed using element lengths for details. Use ConvertToArcsAndLines overload to specify details by chord error.
		/// </summary>
		public ICurve[] ConvertToArcsAndLines()
		{
			ICurve[] ret;

			// The tolerances scale with the control polygon length and the box diagonal, so the
			// result is independent of model size.
			double epsDs = Utility.alsn * ControlLength();
			double epsLc = 0.0001 * ControlBoundingBox().Diagonal;
			double epsAt = 0.01;

			ret = ConvertToArcsAndLines(epsDs, epsLc, epsAt);

			foreach (ICurve i in ret)
				((Entity)i).CopyAttributes(this);

			return ret;
		}

		internal ICurve[] ApproximateSegments(double[] breakPoints)
		{
			double controlLength = ControlLength();

			// add also midpoints to force splitting
			List<double> addBreakPoints = new List<double>(2 * breakPoints.Length);
			for (int i = 0; i < breakPoints.Length; i++)
			{
				addBreakPoints.Add(breakPoints[i]);

				double mid;
				if (i == breakPoints.Length - 1)
				{
					// add 1/2 half length of last domain for last point
					double greatestDiagonalLength = Domain.High - breakPoints[i];
					// A zero-length last interval adds no midpoint.
					if (Math.Abs(greatestDiagonalLength) > 1e-12)
						mid = breakPoints[i] + greatestDiagonalLength / 2.0;
					else
						continue;
				}
				else
				{
					// add middle point
					mid = breakPoints[i] + (breakPoints[i + 1] - breakPoints[i]) / 2.0;
				}
				addBreakPoints.Add(mid);
			}

			// split curve at breakpoints to create separate curves portions (no intersection required)
			List<ICurve> curvesToConvert = new List<ICurve>();
			if (!Utility.Split(this, addBreakPoints, curvesToConvert))
				curvesToConvert.Add(this);//curve doesn't need splitting
										  // now convert into arcs and lines separately resulted curves portions	

			double boundingBoxDiagonal = ControlBoundingBox().Diagonal;
			double epsDs = 0.000001 * controlLength;
			double epsLc = 0.000001 * boundingBoxDiagonal;
			double epsAt = 0.01;

			// calculate initial u
			double firstDomainLowerBound = Domain.Low;
			double initialU = addBreakPoints[0];
			// skipIndex is 1 when the first breakpoint is not at the domain start, because an
			// extra leading piece then shifts which pieces are second halves.
			int skipIndex = Math.Abs(initialU - firstDomainLowerBound) < 1e-12 ? 0 : 1;

			List<ICurve> allArcsAndLines = new List<ICurve>();
			for (int i = 0; i < curvesToConvert.Count; i++)
			{
				Curve convCurve = curvesToConvert[i].GetNurbsForm();

				ICurve[] curveArcsAndLines = convCurve.ConvertToArcsAndLines(epsDs, epsLc, epsAt);

				// adjust point sequence
				if (i % 2 != skipIndex)
					if (curveArcsAndLines[curveArcsAndLines.Length - 1] is Arc arc)
					{
						curveArcsAndLines[curveArcsAndLines.Length - 1] = new Arc(convCurve.EndPoint, arc.MidPoint, arc.StartPoint, false);
						curveArcsAndLines[curveArcsAndLines.Length - 1].Reverse();
					}

				allArcsAndLines.AddRange(curveArcsAndLines);
			}

			if (allArcsAndLines.Count > 1)
			{
				// Adjusts ending arc if needed
				if (allArcsAndLines[allArcsAndLines.Count - 1] is Arc arcEndPoint)
				{
					// The final arc is anchored to the curve end point, so the chain ends exactly
					// where the curve does.
					allArcsAndLines[allArcsAndLines.Count - 1] = new Arc(EndPoint, arcEndPoint.MidPoint, arcEndPoint.StartPoint, false);
					allArcsAndLines[allArcsAndLines.Count - 1].Reverse();
				}
			}

			return allArcsAndLines.ToArray();
		}

		/// <summary>
		/// Converts the curve to an array made of lines and arcs.
		/// </summary>
		/// <param name="epsDs">Percent of maximum internodal distance of the polygon of the Curve used to calculate the chord error. Recommended value: 1E-6</param>
		/// <param name="epsLc">Percent of the maximum control length of the Curve use to calculate curvature chord error. Recommended value: 1E-6.</param>
		/// <param name="epsAt">Arc approximation tolerance in rad. Valid range [0-1]</param>
		public ICurve[] ConvertToArcsAndLines(double epsDs, double epsLc, double epsAt)
		{
			double curveDeviation = epsDs;
			double approxTolerance = epsAt;
			List<ICurve> param = new List<ICurve>();

			Curve[] domainParts = Decompose();

			ICurve[][] results = new ICurve[domainParts.Length][];

			double curvatureChordErrorSquared = epsLc * epsLc; // squared


			// A single part is approximated directly, without the overhead of the parallel loop.
			if (domainParts.Length == 1)
				return domainParts[0].ApproximateRecursive(curveDeviation, curvatureChordErrorSquared, approxTolerance);


			// Results are stored by index, so the output order matches the part order whatever
			// order the threads finish in.
			Parallel.For(0, domainParts.Length, i =>
				{
					results[i] = domainParts[i].ApproximateRecursive(curveDeviation, curvatureChordErrorSquared, approxTolerance);
				}
			);

			foreach (ICurve[] s in results)
				param.AddRange(s);

			return param.ToArray();
		}

		ICurve[] ApproximateRecursive(double epsDs, double epsLc, double epsAt)
		{
			// Very short pieces become a single line, which also stops the halving recursion.
			if (IntegrateLength() < 0.001)
				return new ICurve[] { new Line(acdr[0].Euclid, acdr[acdr.Length - 1].Euclid) };

			if (TryGetArc(out var arc))
				return new ICurve[] { arc };

			if (TryGetLine(out var line))
				return new ICurve[] { line };


			List<ICurve> ret = new List<ICurve>();

			switch (TryApproximateSegment(out var param, epsDs, epsLc, epsAt))
			{
				case ApproximationResult.FailTooComplex:
					// A piece too complex for one line or arc is halved at the middle of its
					// domain and each half is tried again.
					SplitAt(Domain.Mid, out ICurve curve0, out ICurve curve1);

					if (curve0 != null)
						ret.AddRange(curve0.GetNurbsForm().ApproximateRecursive(epsDs, epsLc, epsAt));

					if (curve1 != null)
						ret.AddRange(curve1.GetNurbsForm().ApproximateRecursive(epsDs, epsLc, epsAt));

					break;

				case ApproximationResult.SuccessLine:
				case ApproximationResult.SuccessArc:
					ret.Add(param);
					break;
			}

			return ret.ToArray();
		}

		ApproximationResult TryApproximateSegment(out ICurve param, double epsDs, double epsLc, double epsAt)
		{
			param = null;

			double length = IntegrateLength();
			Point3D curveStartPt = StartPoint;
			Point3D curveEndPt = EndPoint;

			Line overallLine = new Line((Point3D)curveStartPt.Clone(), (Point3D)curveEndPt.Clone());

			if (length < epsDs)
			{
				param = overallLine;
				return ApproximationResult.SuccessLine;
			}


			Point3D curveMidPt = PointAt(Domain.Mid);

			Vector3D curveStartTan = StartTangent;
			Vector3D curveEndTan = EndTangent;

			// Check if tangent lines at start and end of the curve are parallel
			if (Vector3D.AreParallel(curveStartTan, curveEndTan))
			{
				// if the control mid point is collinear with start-to-end the the curve is a line
				if (length - Point3D.Distance(curveStartPt, curveEndPt) < epsDs
					&& Point3D.DistanceSquared(curveMidPt, overallLine.MidPoint) < epsLc)
				{
					param = overallLine;
					return ApproximationResult.SuccessLine;
				}

				return ApproximationResult.FailTooComplex;
			}

			Vector3D t = (Vector3D)curveStartTan.Clone();
			Vector3D s = (Vector3D)curveEndTan.Clone();

			t.Normalize();
			s.Normalize();

			// Arc calculation
			Plane plane = new Plane(curveStartPt, curveMidPt, curveEndPt);

			// Crossing each tangent with the plane normal gives an in-plane perpendicular; the two
			// perpendiculars meet at the arc centre.
			Vector3D a = Vector3D.Cross(t, plane.AxisZ);
			Line d = new Line(Point3D.Origin, a.AsPoint);

			Vector3D b = Vector3D.Cross(s, plane.AxisZ);
			Line e = new Line(Point3D.Origin, b.AsPoint);


			d.TransformBy(new Translation(curveStartPt.AsVector));
			e.TransformBy(new Translation(curveEndPt.AsVector));

			Segment3D startArcCurve = new Segment3D(d.StartPoint, d.EndPoint);
			Segment3D endArcCurve = new Segment3D(e.StartPoint, e.EndPoint);

			// A centre that lands on an end point would give a zero radius, so it is rejected.
			if (Segment3D.Intersection(startArcCurve, endArcCurve, true, out Point3D intersectionPoint, out Point3D _) && intersectionPoint != curveStartPt && intersectionPoint != curveEndPt)
			{
				Arc arcFound = new Arc(intersectionPoint, curveStartPt, curveEndPt);
				// epsLc is compared against a squared distance because the caller already squares
				// it.
				if (Point3D.DistanceSquared(curveMidPt, arcFound.MidPoint) < epsLc
					&& length - arcFound.Length() < epsDs
					&& Vector3D.AreCoincident(arcFound.EndTangent, curveEndTan, epsAt))
				{
					param = arcFound;
					return ApproximationResult.SuccessArc;
				}
			}
			// end of arc calculation


			return ApproximationResult.FailTooComplex;
		}


		/// <summary>Calculates the length of the Curve.</summary>
		/// <returns>Returns the length of the Curve.</returns>
		public double Length()
		{
			// A degree-one curve with two points is a segment, so its length is the distance
			// between them with no integration.
			if (ControlPointCount() == 2 && adkc == 1) // optimization for lines
				return acdr[0].DistanceTo(acdr[1]);

			double length = 0;
			foreach (Curve span in Decompose())
				length += span.IntegrateLength();

			return length;
		}

		/// <summary>
		/// Provides a string representation of all the wrapped entity variables
		/// </summary>
		/// <param name="linearUnits">Linear units of the Entity.</param>
		/// <param name="massUnits">Mass units of the Entity.</param>
		/// <param name="layers">Reference to the document layers. It can be passed to resolve ByLayer attributes.</param>
		/// <param name="materials">Reference to document materials. It can be passed to resolve ByMaterial attributes.</param>
		/// <param name="blocks">Reference to document blocks. It can be passed to resolve block attributes like color.</param>
		/// <returns>String representation of all the wrapped entity variables.</returns>
		public override string Dump(
			linearUnitsType linearUnits = linearUnitsType.Unitless,
			massUnitsType massUnits = massUnitsType.Unitless,
			LayerKeyedCollection layers = null,
			MaterialKeyedCollection materials = null,
			BlockKeyedCollection blocks = null)
		{
			StringBuilder ret = new StringBuilder(base.Dump(linearUnits, massUnits, null, materials));

			// Checking validity
			ret.Append(IsValid() ? "Curve is valid" : "Curve is NOT valid");
			ret.Append(IsClosed ? "; is closed" : "; is open");
			ret.Append(IsRational ? "; is rational" : "; is non-rational");
			ret.Append(" non-rational");
			ret.Append(System.Environment.NewLine);

			// Checking flatness
			bool isPlanar = IsPlanar(Utility.also, out _);
			ret.AppendLine($"Curve flatness; max deviation {Utility.also.ToString("g3")}: {(isPlanar ? "yes" : "no")} ");

			// Control points
			ret.AppendLine("Start point: " + StartPoint?.ToString());
			ret.AppendLine("End point: " + EndPoint?.ToString());
			ret.AppendLine("kcn: " + adkc.ToString());
			ret.AppendLine("knt " + ControlPointCount().ToString());
			ret.AppendLine("Domain: " + Domain.Low.ToString("g6") + " to " + Domain.High.ToString("g6"));
			ret.AppendLine("Control polygon info:");
			ret.AppendLine("Polylength: " + Length().ToString("g6") + " " + linearUnits.ToString().ToLower());

			return ret.ToString();
		}

		/// <summary>	
		/// Offsets the curve into the specified plane.
		/// The algorithm to calculate offset adopted is to compute it with distance on maximum a value of 1/10000 of the total curve length.  The result is the set of points that follow curve discontinuity.	
		/// </summary>
		/// <param name="amount">The amount.</param>
		/// <param name="planeNormal">The normal of the plane to run the offset within.</param>
		/// <param name="sharp">if set to <c>true</c> then Offset will not round the corner at intersections.</param>
		public ICurve[] Offset(double amount, Vector3D planeNormal, bool sharp = false)
		{
			// Without a normal, the curve's own plane is used; a nonplanar curve then gives null.
			if (planeNormal == null)
			{
				if (IsPlanar(Utility.alsn, out Plane pl))
					planeNormal = pl.AxisZ;
				else // curve is not planar
					return null;
			}
			else if (!IsPlanar(Utility.alsn, out Plane pl2) || !Vector3D.AreParallel(pl2.AxisZ, planeNormal / planeNormal.Length))
			{
				// When the curve does not lie in the given plane, a nonlinear curve is offset as a
				// whole, with no trimming or joining.
				if (!IsLinear(Utility.alsn, out _))
					return new ICurve[] { GetNurbsForm().BuildOffsetCurve(amount, planeNormal, false, out Curve _) };
			}

			List<ICurve> curvesToJoin = new List<ICurve>();

			GetApproximatedBoundingBox(out Point3D min, out Point3D max);
			Size3D bb = new Size3D(min, max);

			// The join tolerance is 1e-5 of the box diagonal, with a lower limit of 1e-12; for
			// example a diagonal of 100 gives 0.001.
			double epsLc = bb.Diagonal * 0.00001;
			if (epsLc < 1.0e-12)
				epsLc = 1.0e-12;


			var subs = SplitAtDiscontinuities(1, 0);
			List<ICurve> offSubs = new List<ICurve>();

			foreach (Curve s in subs)
				offSubs.Add(s.BuildOffsetCurve(amount, planeNormal, false, out _));


			List<ICurve> curvesToJoinAll = new List<ICurve>();

			//Recreate closed curves
			List<Region> containers = new List<Region>();

			// analyze splitted offset curves and join/recover as long as possible
			for (int i = 0; i < offSubs.Count; i++)
			{
				// reattach junction between end-start curve pieces
				if (i == 0)
				{
					// For a closed curve the first junction joins the last offset piece to the
					// first.
					if (IsClosed)
						curvesToJoinAll.AddRange(BuildJoinCurves(offSubs.Last(), offSubs[0], subs[0].StartPoint, amount, planeNormal, sharp, epsLc, containers));
				}
				else
				{
					curvesToJoinAll.AddRange(BuildJoinCurves(offSubs[i - 1], offSubs[i], subs[i].StartPoint, amount, planeNormal, sharp, epsLc, containers));
				}

				if (offSubs[i] is Line || offSubs[i] is Arc)
				{
					curvesToJoinAll.Add(offSubs[i]);
				}
				else
				{
					Point3D[] list3d = CurveSampler.SampleCurvePoints(offSubs[i].GetNurbsForm(), 0, Math.PI);
					CollectValidSegments(amount, epsLc, list3d.Select(pt => ((PointTangentU)pt).U).ToArray(), offSubs[i], curvesToJoinAll, planeNormal, new Region[] { }, new SegmentCallback(RequiresSubdivision));
				}
			}

			// delete duplicate start/end points in closed loops
			if (((Entity)curvesToJoinAll[0]).EntityData != null && (int)((Entity)curvesToJoinAll[0]).EntityData == 0)
			{
				ICurve toMove = curvesToJoinAll[0];
				curvesToJoinAll.Add(toMove);
				curvesToJoinAll.RemoveAt(0);
			}

			// find intersections on offsetted curves and generate split at intersections
			List<double>[] intersectionPoints = new List<double>[curvesToJoinAll.Count];
			for (int j = 0; j < intersectionPoints.Length; j++)
			{
				intersectionPoints[j] = new List<double>();
			}

			for (int i = 0; i < curvesToJoinAll.Count; i++)
			{
				ICurve c0 = curvesToJoinAll[i];//original
				for (int j = i + 1; j < curvesToJoinAll.Count; j++)
				{
					ICurve c1 = curvesToJoinAll[j];

					foreach (InterPoint ip in c0.IntersectWith(c1, 0.0, true).Cast<InterPoint>().ToList())
					{
						// Only strictly interior parameters are kept, so curves are not split at
						// their own ends.
						if (ip.u > c0.Domain.Left && ip.u < c0.Domain.Right)
							intersectionPoints[i].Add(ip.u);

						if (ip.s > c1.Domain.Left && ip.s < c1.Domain.Right)
							intersectionPoints[j].Add(ip.s);
					}

					curvesToJoinAll[i] = c0;
				}
			}

			// For an open curve, intersections with circles of radius |amount| around the ends and
			// with the opposite offset also split pieces; this marks off the parts that are closer
			// than the offset distance.
			if (!IsClosed) // add offset radius arcs
			{
				Circle startCircle = new Circle(new Plane(planeNormal), StartPoint, Math.Abs(amount));
				Circle closurePoint2Center = new Circle(new Plane(planeNormal), EndPoint, Math.Abs(amount));

				Curve reverseOff = BuildOffsetCurve(-amount, planeNormal, false, out _);
				for (int i = 0; i < curvesToJoinAll.Count; i++)
				{
					ICurve cur = curvesToJoinAll[i];

					// Circle start
					foreach (InterPoint ip in startCircle.IntersectWith(cur, 0.0, true).Cast<InterPoint>().ToList())
					{
						if (ip.s > cur.Domain.Left && ip.s < cur.Domain.Right)
							intersectionPoints[i].Add(ip.s);
					}

					// Circle finish
					foreach (InterPoint ip in closurePoint2Center.IntersectWith(cur, 0.0, true).Cast<InterPoint>().ToList())
					{
						if (ip.s > cur.Domain.Left && ip.s < cur.Domain.Right)
							intersectionPoints[i].Add(ip.s);
					}

					// Remaining self arc
					foreach (InterPoint ip in reverseOff.IntersectWith(cur, 0.0, true).Cast<InterPoint>().ToList())
					{
						if (ip.s > cur.Domain.Left && ip.s < cur.Domain.Right)
							intersectionPoints[i].Add(ip.s);
					}

				}
			}

			for (int i = 0; i < intersectionPoints.Length; i++)
			{
				ICurve cur = curvesToJoinAll[i];

				// Parameters are sorted because CollectValidSegments takes them as ordered split
				// points.
				intersectionPoints[i].Sort();
				CollectValidSegments(amount, epsLc, intersectionPoints[i].ToArray(), cur, curvesToJoin, planeNormal, containers.ToArray(), new SegmentCallback(IsSegmentRedundant));
			}

			// so here we have a List of curves with intersection already calculated, but still unsorted, let`s join them
			if (curvesToJoin.Count <= 0)
				return null;

			List<ICurve> curvesToJoinMerged = UtilityEx.CleanDuplicates(curvesToJoin).ToList();
			List<List<ICurve>> joined = new List<List<ICurve>>();

			for (int i = 0; i < curvesToJoinMerged.Count; i++)
			{
				if (((Entity)curvesToJoinMerged[i]).EntityData != null)
					((Entity)curvesToJoinMerged[i]).EntityData = "null";

				bool added = false;

				foreach (List<ICurve> jcc in joined)
				{
					ICurve end = jcc.Last();

					// Squared distances are compared with epsLc squared, so no square root is
					// needed.
					if (Point3D.DistanceSquared(end.EndPoint, curvesToJoinMerged[i].StartPoint) < epsLc * epsLc)
					{
						// need to stay sharp
						if (sharp && curvesToJoinMerged[i] is Line && end is Line)
						{
							if (((Entity)curvesToJoinMerged[i]).EntityData != null || ((Entity)end).EntityData != null)
							{
								if (Vector3D.AreCoincident(curvesToJoinMerged[i].EndTangent, end.EndTangent))
								{
									jcc[jcc.Count - 1] = new Line(end.StartPoint, curvesToJoinMerged[i].EndPoint);
									added = true;
									break;
								}
							}
						}

						// Lines and circles are appended as separate items; other curves are
						// merged with the previous item into one curve.
						if (curvesToJoinMerged[i] is Circle || curvesToJoinMerged[i] is Line || end is Circle || end is Line)
						{
							jcc.Add(curvesToJoinMerged[i]);
						}
						else
						{
							jcc[jcc.Count - 1] = Merge(new List<ICurve> { end, curvesToJoinMerged[i] }, true, false);
						}

						added = true;
						break;
					}
				}

				if (!added)
					joined.Add(new List<ICurve> { curvesToJoinMerged[i] });
			}

			// and merge them
			ICurve[] ret = new ICurve[joined.Count];

			for (int i = 0; i < ret.Length; i++)
			{
				// Each chain that was joined end to start becomes one output curve.
				ret[i] = UtilityEx.SmartAdd(joined[i], false);
			}

			return ret;
		}
		#endregion
	}
}
