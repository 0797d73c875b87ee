using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using System.Drawing.Design;


namespace devDept.Eyeshot.Entities
{
	public partial class Curve : NurbsBase, ICurve, ITrimmable
	{
		#region ICurve

		/// <summary>
		/// Computes a small parameter interval around the given parameter, clamped to the curve domain.
		/// </summary>
		private bool GetParamBracket(double t, out double tLow, out double tHigh)
		{
			tLow = 0.0;
			tHigh = 0.0;
			bool res = false;
			Interval dom = new Interval(Domain.Low, Domain.High);
			// Returns false with both bounds zero when the domain is not increasing.
			if (dom.IsIncreasing)
				res = GetParamBracket(dom.t0, dom.t1, t, out tLow, out tHigh);
			return res;
		}

		private static bool GetParamBracket(double t0, double t1, double t, out double tLow, out double tHigh)
		{
			tLow = 0.0;
			tHigh = 0.0;
			bool valid = t0 < t1;
			if (valid)
			{
				if (t < t0)
					t = t0;
				else if (t > t1)
					t = t1;

				// delta is 8 times the square root of machine epsilon, scaled by the domain width,
				// plus machine epsilon scaled by the end magnitudes. For [0, 1] it is about
				// 1.19e-7; for [0, 1000] about 1.19e-4.
				double delta = (t1 - t0) * 8.0 * 1.490116119385e-08 + (Math.Abs(t0) + Math.Abs(t1)) * 2.220446049250313e-16;
				// On a very narrow domain the offset falls back to half the width.
				if (delta >= t1 - t0)
					delta = 0.5 * (t1 - t0);

				// Only t is clamped, so at an end the bracket still reaches delta past the domain.
				tLow = t - delta;
				tHigh = t + delta;
			}
			return valid;
		}

		public Interval Domain { get { return new Interval(KnotVectorExtender.Left(oik), KnotVectorExtender.Right(oik)); } }

		internal int ControlPointCount() { return Pw.Length; }
		internal int ControlPointIndexLast() { return Pw.Length - 1; }
        public int Order { get { return oij + 1; } }

		/// <summary>
		/// Sets or gets the value of the degree (or architectural degree)
		/// </summary>
		public int Degree { get { return oij; } set { oij = value; RegenMode = regenType.RegenAndCompile; } }
		/// <summary>
		/// Sets or gets a value indicating if the curve is closed. In order for a curve to be closed the first and last control point have to be equal. A value of true indicates that the curve is closed.
		/// </summary>
		public bool IsClosed { get { return geometricalAttributesDirty ? (Pw.First() == Pw.Last() ? true : false) : npi; } }
		/// <summary>
		/// Sets or gets a value indicating if the curve is rational. A value of true indicates that the curve is rational.
		/// </summary>
		public bool IsRational { get { return npj; } }
		/// <summary>
		/// Sets or gets the control polygon of a curve. A control polygon is an array of points in homogeneous coordinates.
		/// </summary>
		public Point4D[] ControlPoints { get { return Pw; } set { Pw = value; RegenMode = regenType.RegenAndCompile; } }
		/// <summary>
		/// Sets or gets the knot vector of a curve. The knot vector is a non decreasing sequence of parameters that subdivides the parameter space into intervals.
		/// </summary>
		public double[] KnotVector { get { return oik; } set { oik = value; RegenMode = regenType.RegenAndCompile; } }
		public bool IsLine
		{
			get
			{
				if (Pw.Length == 2 && Pw[0].Euclid != Pw[1].Euclid)
					return true;
				return false;
			}
		}
		/// <summary>
		/// Compares whole Point4D values rather than Euclid positions.
		/// </summary>
		internal bool IsLine2() { if (Pw.Length == 2 && Pw[0] != Pw[1]) return true; return false; }

		public bool IsPoint
		{
			get
			{
				Point3D firstPoint = Pw[0].Euclid;
				for (int i = 1; i < Pw.Length; i++)
					if(Pw[i].Euclid != firstPoint)
						return false;
				return true;
			}
		}

		/// <summary>
		/// Sets or gets the regeneration mode of the entity to be rendered or drawn.
		/// </summary>
		public override regenType RegenMode
		{
			get { return base.RegenMode; }
			set
			{
				// Changes through Degree, ControlPoints and KnotVector all arrive here. From then
				// on, IsClosed compares the end points instead of reading npi.
				if (value == regenType.RegenAndCompile)
				{
					npk = null;
					geometricalAttributesDirty = true;
					_hairScaleFactor = 0;
				}
				base.RegenMode = value;
			}
		}

		/// <summary>
		/// Gets the tangent at the start of the curve.
		/// </summary>
		public Vector3D StartTangent
		{
			get
			{
				var d = Domain;
				EvaluateTangent(d.Low, out _, out Vector3D t);
				return t;
			}
		}

		/// <summary>
		/// Gets the tangent at the end of the curve.
		/// </summary>
		public Vector3D EndTangent
		{
			get
			{
				var d = Domain;
				EvaluateTangent(d.High, out _, out Vector3D t);
				return t;
			}
		}

		public bool TrimBy(Point3D limit, bool flipSide)
		{
			ClosestPointTo(limit, out double t);

			return TrimAt(t, flipSide);
		}

		/// <summary>
		/// flipSide keeps the part after u; otherwise the part before it is kept. At either end
		/// SplitAt refuses, so the curve is unchanged and false is returned.
		/// </summary>
		public bool TrimAt(double u, bool flipSide)
		{
			if (SplitAt(u, out var l, out var r))
			{
				if (flipSide)
				{
					Pw = ((Curve)r).Pw;
					oik = ((Curve)r).oik;
					oij = ((Curve)r).oij;
					// The fields are assigned directly, bypassing the property setters, so
					// invalidation and the bounding box reset are done here by hand.
					RegenMode = regenType.RegenAndCompile;
					BoundingBoxReset();
					return true;
				}
				else
				{
					Pw = ((Curve)l).Pw;
					oik = ((Curve)l).oik;
					oij = ((Curve)l).oij;
					RegenMode = regenType.RegenAndCompile;
					BoundingBoxReset();
					return true;
				}
			}

			return false;
		}

		public bool GetParamFromLength(double length, out double t)
		{
            var curveLength = Length();
			return GetParamFromLength(length, curveLength, out t);
		}

		public bool GetParamFromLength(double length, double curveLength, out double t)
		{
			Interval d = Domain;
			double dLow = d.Low, dHigh = d.High, dLength = d.Length;

			if (Utility.AreEqual(length, 0.0, curveLength))
			{
				t = dLow;
				return true;
			}

			if (Utility.AreEqual(length, curveLength, curveLength))
			{
				t = dHigh;
				return true;
			}

			// Lengths outside [0, curveLength] fail with t at the domain start. The two ends are
			// matched first, using a tolerance scaled by curveLength.
			if (length < 0 || length > curveLength)
			{
				t = dLow;
				return false; 
			}

			// middle point
			t = dLow + dLength / 2;
			if (AdjustParamToLength(length, curveLength, ref t))
				return true;

			// quarter
			t = dLow + dLength / 4;
			if (AdjustParamToLength(length, curveLength, ref t))
				return true;

			// three quarters
			t = dLow + dLength * 3 / 4;
			if (AdjustParamToLength(length, curveLength, ref t))
				return true;

			// last resort quick method
			double tTemp = dLow + length;
			if (tTemp < dHigh)
				if (AdjustParamToLength(length, curveLength, ref tTemp))
				{
					t = tTemp;
					return true;
				}

			// ultimate computational restoration workaround
			Curve merged = MergeSplittedDecomposedScaledKnotVector();
			if (merged.EstimateParamFromLength(length, out double tm))
			{
				var pm = merged.PointAt(tm);
				ClosestPointTo(pm, out t);
				return true;
			}
			
			return false;
		}

		public bool GetParamsFromLength(double[] lengths, out double[] ts)
		{
			ts = new double[lengths.Length];
			int i;
			double l, currLength;
			bool res = true;
			currLength = Length();

			Interval d = Domain;
			double dLow = d.Low, dHigh = d.High, dLength = d.Length;

			for (i = 0; i < lengths.Length; i++)
			{
				l = lengths[i];

				if (Utility.AreEqual(l, 0.0, currLength))
				{
					ts[i] = dLow;
					continue;
				}

				if (Utility.AreEqual(l, currLength, currLength))
				{
					ts[i] = dHigh;
					continue;
				}

				// Out-of-range lengths map to the domain start and make the result false.
				if (l < 0 || l > currLength)
				{
					ts[i] = dLow;
					res = false;
					continue;
				}

				// Seeding from the previous result helps when lengths are ascending.
				if (i != 0)
				{
					ts[i] = ts[i - 1];
					if (AdjustParamToLength(l, currLength, ref ts[i]))
						continue;
				}

				// middle point
				ts[i] = dLow + dLength / 2;
				if (AdjustParamToLength(l, currLength, ref ts[i]))
					continue;

				// quarter
				ts[i] = dLow + dLength / 4;
				if (AdjustParamToLength(l, currLength, ref ts[i]))
					continue;

				// three quarters
				ts[i] = dLow + dLength * 3 / 4;
				if (AdjustParamToLength(l, currLength, ref ts[i]))
					continue;

				// last resort quick method
				double tTemp = dLow + l;
				if (tTemp < dHigh)
					if (AdjustParamToLength(l, currLength, ref tTemp))
					{
						ts[i] = tTemp;
						continue;
					}

				// ultimate computational restoration workaround
				Curve merged = MergeSplittedDecomposedScaledKnotVector();
				if (merged.EstimateParamFromLength(l, out double tm))
				{
					var pm = merged.PointAt(tm);
					ClosestPointTo(pm, out ts[i]);
				}
				else
				{
					// ts[i] keeps whatever the last failed refinement left in it.
					res = false;
					continue;
				}
			}
			return res;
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

            if (SplitAt(t, out ICurve crvLeft, out _))
            {
                length = crvLeft.Length();
                return true;
            }
            else
            {
                length = 0.0;
                return false;
            }
		}
		
		/// <summary>
		/// Tweaks the parameter t by iteratively fixing its value until the arc length from the start of the curve to t equals the prescribed length.
		/// </summary>
		/// <param name="length"></param>
		/// <param name="curveLength"></param>
		/// <param name="t"></param>
		/// <returns></returns>
		private bool AdjustParamToLength(double length, double curveLength, ref double t)
		{
			double d, tMin, tMax;
			
			Interval dom = Domain;
			tMin = dom.Low;
			tMax = dom.High;

			// count is compared before it is incremented, so the body runs at most 11 times.
			int count = 0;
			do
			{
				Vector3D moves = Evaluate(t, 1)[1];

				double tempLength = 0;
				if (!(Utility.AreEqual(tMin, t, dom.Length)))
				{
					if (!SubCurve(tMin, t, out ICurve subCurve))
						return false;
					
					if (subCurve != null)
						tempLength = subCurve.Length();
                }
				
				double diff = tempLength - length;

				// Convergence here uses a fixed scale of 1. The final check below uses curveLength
				// * 1000, so a loop that runs out of steps can still succeed.
				if (Utility.AreEqual(0, diff, 1))
					return true;

				double moves_length = moves.Length;
				// This is a Newton step on f(t) = length from tMin to t minus the target, whose
				// slope is the speed. Being 2 units short at speed 4 moves t forward by 0.5.
				d = t - diff / moves_length;
				if (npi)
				{
					// When npi is set (IsClosed returns it while attributes are not dirty), the
					// step wraps around: with domain [0, 10], -2 becomes 8 and 12 becomes 2. Open
					// curves are clamped to the ends instead.
					if (d < tMin)
						d = tMax - (tMin - d);
					else if (d > tMax)
						d = tMin + (d - tMax);
				}
				else
				{
					if (d < tMin)
						d = tMin;
					else if (d > tMax)
						d = tMax;
				}
				if (t == d)
					break;

				t = d;
			} while (count++ < 10);

			if (double.IsNaN(t))
				t = 0.0;

			if (SubCurve(tMin, t, out ICurve crv))
            {
				if (Utility.AreEqual(crv.Length() - length, 0, curveLength * 1000))
					return true;
            }

			return false;
		}

		/// <summary>
		/// Obtains a NURBS with controlpoints and knots vector in the function of the length.
		/// </summary>
		private Curve MergeSplittedDecomposedScaledKnotVector()
		{
			// All the curves are first individually splitted with respect to knots; then they are linearized and scaled to their own lengths;
			Curve[] curves = Decompose();
			for (int i = 0; i < curves.Length; i++)
			{
				var crv = curves[i] as Curve;
				double length = crv.Length();
                // The offset must come first so that Domain.High is the piece width. A piece on
                // [2, 3] with length 5 becomes [0, 1] and then [0, 5].
                KnotVectorExtender.Offset(crv.KnotVector, -crv.Domain.Low);
                KnotVectorExtender.Scale(crv.KnotVector, length / crv.Domain.High);
			}
			// Merge chains the pieces end to end, so on the merged curve the parameter roughly
			// equals arc length.
			return Merge(curves);
		}

		internal bool EstimateParamFromLength(double length, out double t)
		{
            var curveLength = Length();
            var d = Domain;
			double dLow = d.Low, dHigh = d.High, dLength = d.Length;

			// quick method
			double tTemp = dLow + length;
			if (tTemp < dHigh)
				if (AdjustParamToLength(length, curveLength, ref tTemp))
				{
					t = tTemp;
					return true;
				}

			// middle point
			t = dLow + dLength / 2;
			if (AdjustParamToLength(length, curveLength, ref t))
				return true;

			// quarter
			t = dLow + dLength / 4;
			if (AdjustParamToLength(length, curveLength, ref t))
				return true;

			// three quarters
			t = dLow + dLength * 3 / 4;
			if (AdjustParamToLength(length, curveLength, ref t))
				return true;

			return false;
		}

		/// <summary>
		/// Trims the curve at its first intersection with the given plane.
		/// </summary>
		public bool TrimBy(Plane pln, double tol, bool flipSide)
		{
			// The plane patch is sized to the control point box, which contains the curve when all
			// weights are positive.
			ControlBoundingBox(out Point3D boxMin, out Point3D boxMax);
			Surface planarSurface = Surface.CreatePlanarSurface(pln, boxMin, boxMax);
			// The intersection tolerance is ten times the given one.
			double intersectionTol = tol * 10;
			CurveSurfaceIntersector intersector = new CurveSurfaceIntersector();
			Point3D[] points = intersector.Intersect(this, planarSurface, pln, intersectionTol, new Size3D(boxMin, boxMax).Diagonal);

			if (points.Length != 0)
			{
				// Only the first point is used. The elements must be InterPoint, whose u is the
				// curve parameter.
				InterPoint first = (InterPoint)points[0];
				// TrimAt's result is not checked, so true means that an intersection was found.
				TrimAt(first.u, flipSide);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Computes the intersection points of the curve with the given plane.
		/// </summary>
		public Point3D[] IntersectWith(Plane pln, double tol)
		{
			ControlBoundingBox(out Point3D boxMin, out Point3D boxMax);
			Surface planarSurface = Surface.CreatePlanarSurface(pln, boxMin, boxMax);
			double intersectionTol = tol * 10;
			CurveSurfaceIntersector intersector = new CurveSurfaceIntersector();
			return intersector.Intersect(this, planarSurface, pln, intersectionTol, new Size3D(boxMin, boxMax).Diagonal);
		}

		/// <summary>
		/// Splits the curve at the parameter closest to the given point.
		/// </summary>
		public bool SplitBy(Point3D pt, out ICurve lower, out ICurve upper)
		{
			ClosestPointTo(pt, out double t);

			if (SplitAt(t, out lower, out upper))
				return true;

			lower = null;
			upper = null;
			return false;
		}

		/// <summary>
		/// Splits the curve at the given points.
		/// </summary>
		public bool SplitBy(IList<Point3D> points, out ICurve[] segments)
		{
			return UtilityEx.SplitByPoints(this, points, out segments);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Clamps a knot vector to its first and last elements.
		/// </summary>
		void CheckStartElements()
		{
			if (KnotVectorExtender.Multiplicity(oik, 0) > oij + 1)
			{
				// At degree 3, a leading run 0 0 0 0 0 loses one knot and, when the counts agree,
				// the first control point.
				int diffLeftSide = KnotVectorExtender.Multiplicity(oik, 0) - oij - 1;
				// relevant statement if p = 3 and array is like that: 0 0 0 0 1 1 2 3 3 3 3
				double[] newOik = new double[oik.Length - diffLeftSide];
				int i;
				for (i = 0; i < newOik.Length; i++)
					newOik[i] = oik[i + diffLeftSide];
                // update points
                if (Pw.Length == oik.Length - oij - 1)
                {
                    // Points are trimmed only when their count matches the untrimmed knot vector,
                    // which is why oik is replaced only after this check.
                    Point4D[] newPoints = new Point4D[Pw.Length - diffLeftSide];
                    for (i = 0; i < newPoints.Length; i++)
                        newPoints[i] = Pw[i + diffLeftSide];
                    Pw = newPoints;
                }
                oik = newOik;
			}

			// check end of array
			int l = KnotVectorExtender.Multiplicity(oik, oik.Length - 1);
			if (l > oij + 1)
			{
				int diffRightSide = l - oij - 1;
				// relevant statement if p = 3 and array is like that: 0 0 0 0 1 2 3 3 3 4 5 5 5 5
				double[] newOik = new double[oik.Length - diffRightSide];
				int i;
				for (i = 0; i < (oik.Length - diffRightSide); i++)
					newOik[i] = oik[i];
                if (Pw.Length == oik.Length - oij - 1)
                {
                    Point4D[] newPoints = new Point4D[Pw.Length - diffRightSide];
                    for (i = 0; i < Pw.Length - diffRightSide; i++)
                        newPoints[i] = Pw[i];
                    Pw = newPoints;
                }
                oik = newOik;
			}
		}

        /// <summary>
        /// Removes the first knot found closer than the minimum acceptable knot distance.
        /// </summary>
        void RemoveSimilarKnots()
		{
			// The loop exits after the first removal, so one call removes at most one knot.
			double MinAcceptableKnotDistance = KnotVectorExtender.MinAcceptableKnotDistance(oik, oij);
			int oikCount;
			do
			{
				oikCount = oik.Length;
				int right, oikIndex;
                if (KnotVectorExtender.GetFirstSimilarKnotIndex(oik, oij, MinAcceptableKnotDistance, out oikIndex, out right))
				{
					// Replacing oik with a copy detaches it from any other holder of the same
					// array before RemoveKnot runs.
					double[] oikLocalClone = (double[])oik.Clone();
					oik = oikLocalClone;
					Point4D[] pwClone = new Point4D[ControlPointCount()];
					ClonePointArray(Pw, ref pwClone);
					RemoveKnot(oikIndex, right, right);
					break;
				}
			} while (oikCount != oik.Length);
		}

        /// <summary>
        /// Checks and eliminates unnecessary  Pw. At the same time allow curves to touch at the ends if necessary.
        /// </summary>
        void RemoveSimilarConsecutive()
		{
			int i;
			Point4D currentPoint, nextPoint;
			int currentPointIdx;

			List<Point4D> newPw = new List<Point4D>();
			newPw.Add(Pw[0]);
			Point4D prev = null;

			for (i = 0; i < ControlPointIndexLast(); i++)
			{
				currentPoint = Pw[i];
				nextPoint = Pw[i + 1];

				// Current point and next points are not equals
				if (Point4D.Distance(currentPoint, nextPoint) != 0)
				{
					newPw.Add(nextPoint);
					prev = currentPoint;
					continue;
				}

				// Current point and next points are equals
				if (i < ControlPointIndexLast() - 1)
				{
					// Iterates from the next current point
					currentPointIdx = i + 2;
					for (bool quitLoop = false; (currentPointIdx != ControlPointIndexLast() + 1) && !quitLoop; currentPointIdx++)
					{
						Point4D tempPt = Pw[currentPointIdx];
						// Is an actual new point
						if (Point4D.Distance(currentPoint, tempPt) != 0)
						{
							Line prevSegment = null;
							if (prev != null)
								prevSegment = new Line(prev.Euclid, (Point3D)currentPoint);
							Line nextSegment = new Line((Point3D)currentPoint, tempPt.Euclid);
							// The segment is the same
							if (prev != null && !Line.AreCollinear(prevSegment, nextSegment))
							{
								for (int j = i + 1; j <= currentPointIdx; j++)
									newPw.Add(Pw[j]);
								prev = currentPoint;
							}
							else
							{
								newPw.Add(tempPt);
								prev = currentPoint;
							}
							quitLoop = true;
						}
					}

					// Go to the point found
					i = currentPointIdx - 2;
				}
			}

			// recreate new curve structure
			if (newPw.Count != ControlPointCount())
			{
				// newPw only detects repeated points. The curve is rebuilt from its decomposed
				// pieces, dropping those of 1e-12 length or less.
				List<ICurve> cleanCurves = new List<ICurve>();
				var curves = Decompose();
				foreach (Curve item in curves)
				{
					if (item.Length() > 1e-12)
						cleanCurves.Add(item);
				}
				if (cleanCurves.Count > 0)
				{
					Curve result = Curve.Merge(cleanCurves, false);
					// The rebuilt curve is kept only if it has fewer control points.
					if (result.Pw.Length < Pw.Length)
					{
						oij = result.oij;
						oik = result.oik;
						Pw = result.Pw;
					}
				}
			}
		}

        /// <summary>
        /// Arrays Pt, source points, is cloned to Pv, destinations points.
        /// </summary>
        /// <param name="Pt">Point4D[]</param>
        /// <param name="Pv">Point4D[]</param>
        static void ClonePointArray(Point4D[] Pt, ref Point4D[] Pv)
		{
			// Pv must already hold at least as many slots as Pt.
			int length = Pt.GetLength(0);
			for (int i = 0; i < length; i++)
				Pv[i] = (Point4D)Pt[i].Clone();
		}

        #endregion

        #region Methods (CLONE)

        public override object Clone()
		{
			return new Curve(this);
		}
		#endregion

        #region Events

        internal override Entity[] CreateGrippersSelected(Environment viewportLayout, bool worldPlaneLocated, bool allGrippers, bool onlyPoints)
		{
			if (onlyPoints)
				return new Entity[] { this };

			return base.CreateGrippersSelected(viewportLayout, worldPlaneLocated, allGrippers, onlyPoints);
		}
		#endregion

		#region Unsorted  / Private methods

		public override void Dispose()
		{
			base.Dispose();

			drawCurvature.Dispose();
		}

		/// <summary>
		/// Resize a curve, no matter the new dimensions.
		/// </summary>
		/// <param name="n">int</param>
		/// <param name="deg">int</param>
		public void Resize(int n, int deg)
		{
			oij = deg;
			Pw = new Point4D[n];
			// Contents are discarded; 4 points at degree 3 take 8 knots.
			oik = new double[n + oij + 1];
		}

		/// <summary>
		/// Resize a curve, keeping its first parameters.
		/// </summary>
		/// <param name="n"></param>
		/// <param name="deg"></param>
		public void ResizeKeep(int n, int deg)
		{
			oij = deg;
			Array.Resize(ref Pw, n);
			Array.Resize(ref oik, n + oij + 1);
		}

		/// <summary>
		/// Refines a curve with the given knots that are not yet in its knot vector.
		/// </summary>
		/// <param name="knots"></param>
		internal void RefineWithMissingKnots(double[] knots)
		{
			// Both arrays must be nondecreasing, and they are walked together. A knot within 1e-12
			// of the current oik entry consumes that entry; any other knot is collected. With oik
			// 0 0 1 1 and knots 0 0 0.5 1 1, only 0.5 is inserted. Entries left after oik runs out
			// are not collected.
			int i, knotShadow;
			double[] oikNew = new double[knots.Length];
			int oikNewCounter;
			bool endReached = false;
			int zero = 0;

			i = zero;
			knotShadow = zero;
			oikNewCounter = zero;
			while (!endReached)
			{
				// Find similars
				if (Math.Abs(knots[i] - oik[knotShadow]) < 1e-12)
				{
					i++;
					knotShadow++;
				}
				// Copies into a new array
				else
				{
					oikNew[oikNewCounter++] = knots[i];
					i++;
				}
				endReached = knotShadow >= oik.Length || i >= knots.Length;
			}

			// resize and refine
			Array.Resize(ref oikNew, oikNewCounter);
			if (oikNew.Length != 0)
				RefineKnotVector(oikNew);
		}

		/// <summary>
		/// Function to join two curves.
		/// </summary>
		/// <param name="cl"></param>
		/// <param name="cu"></param>
		/// <returns></returns>
		public static Curve Merge(ICurve cl, ICurve cu)
		{
			return Merge(new ICurve[] { cl, cu });
		}

        /// <summary>
		/// Merges two dimensionally equal curves to return a copy of one of its input curve. Has no knots checks.
		/// </summary>
		/// <param name="curveLow"></param>
		/// <param name="curveUp"></param>
		/// <param name="removeKnots"></param>
		/// <returns></returns>
		private static Curve MergeExactKnots(Curve curveLow, Curve curveUp, bool removeKnots)
		{
			// Other variables
			int i, j;

			// Checks if they are well positioned
			if (!Utility.AreEqual(curveLow.Domain.High, curveUp.Domain.Low, curveLow.Domain.Length))
			{
				// This shifts curveUp's knots in place and assumes they start at zero, as Merge
				// arranges.
				for (j = 0; j < curveUp.oik.Length; j++)
					curveUp.oik[j] += curveLow.Domain.High;
			}

			// Builds the other curve using the copy as a base
			Curve result = new Curve();
			// The last point of curveLow and the first of curveUp are treated as one junction
			// point and counted once, so 3 and 3 points give 5.
			result.Resize(curveLow.ControlPointCount() - 1 + curveUp.ControlPointCount(), curveLow.oij);
			for (i = 0; i < curveLow.ControlPointCount() - 1; i++)
				result.Pw[i] = curveLow.Pw[i];
			for (i = (curveLow.ControlPointCount() - 1); i < result.ControlPointCount(); i++)
				result.Pw[i] = curveUp.Pw[i - curveLow.ControlPointCount() + 1];

			// Uniforms knots
			for (i = 0; i < curveLow.oik.Length - 1; i++)
				result.oik[i] = curveLow.oik[i];
			// curveUp's first oij + 2 knots are skipped. At degree 2, 0 0 0 1 1 1 joined with 1 1
			// 1 2 2 2 gives 0 0 0 1 1 2 2 2, so the junction knot has multiplicity 2, equal to the
			// degree.
			for (i = curveLow.oik.Length - 1; i < result.oik.Length; i++)
				result.oik[i] = curveUp.oik[i - curveLow.oik.Length + result.oij + 2];

			// WARNING: don't use RegenMode here, it's unnecessary

			if (removeKnots)
            {
                // The knot removal tolerance is 0.1% of the control box diagonal.
                var range = result.ControlBoundingBox();
                result.RemoveKnots(range.Diagonal * 0.001);
            }

			// The fields were written directly, so the bounding box is reset by hand.
			result.BoundingBoxReset();
			return result;
		}

        /// <summary>
        /// Merges some splitted curves to return a total NURBS curve. Use this method to group 
        /// temporal decompose splits, when the final number of knots, non clones, corresponds 
        /// the number of points.
        /// </summary>
        /// <param name="curves"></param>
        /// <returns></returns>
        public static Curve Merge(IList<ICurve> curves)
		{
			return Curve.Merge(curves, true);
		}

		/// <summary>
		/// Merges some splitted curves to return a total NURBS curve. Use this method to group decompose splits,
		/// when the final number of knots differ the number of points.
		/// </summary>
		/// <param name="curves"></param>
		/// <param name="clean"></param>
		/// <returns></returns>
		public static Curve Merge(IList<ICurve> curves, bool clean)
		{
			List<Curve> nurbs = new List<Curve>(curves.Count);
			int maxDegree = 0;

			for (int i = 0; i < curves.Count; i++)
			{
				// At least one input must be 1e-12 or longer; otherwise nurbs stays empty and
				// nurbs[0] throws.
				if (curves[i].Length() < 1e-12)
					continue;

				// Curve inputs are cloned, so the offset and degree elevation below leave the
				// caller's curves unchanged.
				Curve newCurve = (curves[i] is Curve) ? (Curve)((Curve)curves[i]).Clone() : curves[i].GetNurbsForm();

				// Moves the knots to start at zero
				KnotVectorExtender.Offset(newCurve.oik, -newCurve.Domain.Low);

				nurbs.Add(newCurve);

				if (maxDegree < newCurve.oij) 
					maxDegree = newCurve.oij;
			}

			// Every piece is raised to the highest degree because MergeExactKnots takes the degree
			// from curveLow alone.
			foreach (Curve c in nurbs)
				if (c.oij < maxDegree)
					c.DegreeElevate(maxDegree - c.oij);

            Curve result = nurbs[0];
			for (int i = 1; i < nurbs.Count; i++)
			{
                Curve n = nurbs[i];
                result = Curve.MergeExactKnots(result, n, clean);
            }
			return result;
		}

		/// <summary>
		/// Splits the curve at the given parameter.
		/// </summary>
		/// <param name="u"></param>
		/// <param name="lower"></param>
		/// <param name="upper"></param>
		/// <returns></returns>
		public bool SplitAt(double u, out ICurve lower, out ICurve upper)
		{
			int i, j;
			Curve l, r;
			int distanceTo;

			// A parameter at either end, or within tolerance of it, gives false with null halves.
			if (u <= Domain.Low || Utility.AreEqual(u, Domain.Low, Domain.Length)) { }
			else if (u >= Domain.High || Utility.AreEqual(u, Domain.High, Domain.Length)) { }
			else
			{
				// u is passed by reference and can be moved onto a nearby knot.
				KnotVectorExtender.FindSpanMult(oik, ref u, oij, KnotVectorExtender.MinAcceptableKnotDistance(oik, oij), out int domainKnot, out int knotsLeftCount);
				// count is the number of insertions needed to raise u's multiplicity to the
				// degree. -1 means it is already degree + 1, and the split is refused.
				int count = oij - knotsLeftCount;
				if (count == -1)
				{
					lower = null;
					upper = null;
					return false;
				}

				double[] newKnots = new double[count];
				for (i = 0; i < newKnots.Length; i++)
					newKnots[i] = u;

				l = (Curve)Clone();

				if (newKnots.Length != 0)
					l.RefineKnotVector(newKnots);

				// finds span and uses it
				KnotVectorExtender.FindSpanMult(l.oik, u, oij, out domainKnot, out int mult);
				// Both halves share control point distanceTo: l keeps points 0..distanceTo, and r
				// keeps the last n - distanceTo points.
				distanceTo = domainKnot - oij;

				// right curve
				r = new Curve();
				r.Resize(l.Pw.Length - distanceTo, oij);

				i = l.ControlPointCount() - 1;
				j = r.ControlPointCount() - 1;
				while (j >= 0)
				{
					r.Pw[j] = (Point4D)l.Pw[i].Clone();
					j--; i--;
				}

				i = l.oik.Length - 1;
				j = r.oik.Length - 1;
				while (j >= 0)
				{
					r.oik[j] = l.oik[i];
					j--; i--;
				}

				// WARNING: don't use RegenMode here, it's unnecessary

				r.oik[0] = r.oik[1];
				l.ResizeKeep(distanceTo + 1, oij);
				
				// The knot after the run of u is overwritten so that l also ends with oij + 1
				// copies of u.
				l.oik[distanceTo + oij + 1] = l.oik[distanceTo + oij];
				l.BoundingBoxReset();

				r.BoundingBoxReset();
				lower = l;
				upper = r;
				return true;
			}

			lower = null;
			upper = null;
			return false;
		}

        /// <summary>
        /// If necessary, splits the start of the curve so that its knots are moved to the beginning, 
        /// this is useful with certain geometries that have internal knots at their start. 
        /// Some of the split curve is lost with this.
        /// </summary>
        void SplitAtStart()
		{
			Curve l;
			int i, j, knotIndexAtVector;
			// On a clamped vector, oik[oij] is the knot where the domain starts. Control points
			// before its span are discarded.
			double u = oik[oij];

            KnotVectorExtender.FindSpanMult(oik, u, oij, out knotIndexAtVector, out _);

			knotIndexAtVector -= oij;
			l = new Curve();
			l.Resize(ControlPointCount() - knotIndexAtVector, oij);

			i = ControlPointCount() - 1;
			j = l.ControlPointCount() - 1;
			while (j >= 0)
			{
				l.Pw[j] = (Point4D)Pw[i].Clone();
				j--; i--;
			}

			i = oik.Length - 1;
			j = l.oik.Length - 1;
			while (j >= 0)
			{
				l.oik[j] = oik[i];
				j--; i--;
			}

			// WARNING: don't use RegenMode here, it's unnecessary

			l.oik[0] = l.oik[1];
			oik = l.oik;
			Pw = l.Pw;
		}

        /// <summary>
        /// If necessary, splits the start of the curve so that its knots are moved to the beginning,
        /// this is useful with certain geometries that have internal knots at its end. Some of the 
        /// split curve is lost with this.
        /// </summary>
        void SplitAtEnd()
		{
			// oik at the index equal to the point count is the knot where the domain ends. Points
			// after its span are discarded.
			double u = oik[ControlPointCount()];
			KnotVectorExtender.FindSpanMult(oik, u, oij, out int knotIndexAtVector, out _);

			Curve clone = (Curve)Clone();			

			knotIndexAtVector -= oij;
			clone.ResizeKeep(knotIndexAtVector + 1, oij);

			clone.oik[knotIndexAtVector + oij + 1] = clone.oik[knotIndexAtVector + oij];
						
			oik = clone.oik;
			Pw = clone.Pw;
		}

        /// <summary>
        /// Extracts a sub curve from an existing one by giving new start and end parameters.
        /// </summary>
        /// <param name="uStart"></param>
        /// <param name="uEnd"></param>
        /// <param name="sub"></param>
        /// <returns></returns>
        public virtual bool SubCurve(double uStart, double uEnd, out ICurve sub)
		{
			sub = null;
			if (!Circle.AdjustStartEndParams(IsClosed, Domain.Low, Domain.High, Domain.Length, ref uStart, ref uEnd))
				return false;

            // Cut first side
            ICurve right;
			// When neither end is cut, sub is this instance itself.
			if (uStart > Domain.Low && !UtilityEx.DiffGreaterThanDefaut(uStart, Domain.Low, Domain.Length))
			{
				if (!SplitAt(uStart, out _, out right))
					return false;
			}
			else
				right = this;

            // Cut second side
			if (uEnd < Domain.High && !UtilityEx.DiffGreaterThanDefaut(uEnd, Domain.High, Domain.Length))
			{
				// SplitAt keeps the original parameters on the upper piece, so uEnd still applies
				// to right.
				if (!((Curve)right).SplitAt(uEnd, out ICurve crvLeft, out _))
					return false;
				sub = crvLeft;
			}
			else
				sub = right;

			return true;
		}

        /// <summary>
        /// Extracts a sub curve from an existing one by giving two 3D points.
        /// </summary>
        /// <param name="startPt"></param>
        /// <param name="endPt"></param>
        /// <param name="sub"></param>
        /// <returns></returns>
        public virtual bool SubCurve(Point3D startPt, Point3D endPt, out ICurve sub)
		{
			sub = null;
			ClosestPointTo(startPt, out double uStart);
			ClosestPointTo(endPt, out double uEnd);

			if (SubCurve(uStart, uEnd, out ICurve crv))
			{
				sub = crv;
            }
            else
            {
				return false;
			}
			return true;
		}

        /// <summary>
        /// Verifies if there are two consecutive, but different, equals knots.
        /// </summary>
        void CheckConsecutiveKnots()
		{
			int count = 0;

			// Only interior knots are counted, so the clamped runs at both ends are never reduced.
			for (int i = 0; i < oik.Length - 1; i++)
				if (i > 0 && i < oik.Length - 2)
				{
					if (oik[i] != oik[i + 1])
						count = 1;
					else count++;

					// delete knots because otherwise it results in NaN points
					if (count > oij)
					{
						RemoveKnot(i + 1, count, 1);
						count--;
						// The same position is examined again, since the following knot has
						// shifted into it.
						i--;
					}
				}
		}

		/// <summary>
		/// Gets list of single curves (NURBS like) of which the current curve is composed.
		/// </summary>
		/// <returns></returns>
		public ICurve[] GetIndividualCurves()
		{
			return new ICurve[] { this };
		}

        /// <summary>
        /// Analyzes a NURBS to split it separating discontinuities, which we understand
        /// as having, at the same time, different derivatives and, optionally, different speed to evaluate it.
        /// </summary>
        /// <param name="speedChange"></param>
        /// <returns></returns>
        public ICurve[] SplitAtDiscontinuities(bool speedChange)
		{
			Curve current = (Curve)Clone();
			Curve old = null;
			List<ICurve> resultCurves = new List<ICurve>();

			for (int i = 1; i < current.oik.Length; ++i)
			{
				if (current.oik[i - 1] != current.oik[i])
				{
					KnotVectorExtender.FindSpanMult(current.oik, current.oik[i], current.oij, out int domainKnot, out int knotsLeftCount);
					// Only knots whose multiplicity equals the degree are tested. There the curve
					// passes through a control point and can form a corner.
					if (knotsLeftCount == current.oij)
					{
						if (current.AreCurvesMoreThanASmoothGiven(domainKnot, speedChange, 1.1))
						{
							current.SplitConsecutive(domainKnot, out var l, out old);
							l.BoundingBoxReset();
							old.BoundingBoxReset();
							if (this is TrimCurve)
								resultCurves.Add((ICurve)l.GetTrimCurve());
							else
								resultCurves.Add((ICurve)l);
							current = old;
							// Scanning restarts on the remaining piece, whose knot vector is new.
							// The loop increment brings i back to 1.
							i = 0;
						}
					}
				}
			}

			if (old != null)
			{
				old.BoundingBoxReset();
				if (this is TrimCurve)
					resultCurves.Add((ICurve)old.GetTrimCurve());
				else
					resultCurves.Add((ICurve)old);
				return resultCurves.ToArray();
			}
			if (resultCurves.Count > 0)
			{
				return resultCurves.ToArray();
			}
			else
			{
				// When nothing is split, the instance itself is returned, not a copy.
				return new ICurve[] { this };
			}
		}

		private bool AreCurvesMoreThanASmoothGiven(int knot, bool speedChange, double threshold)
		{
			const double epsilon = 1e-09;
			var domainLeft = new Interval(oik[knot - oij], oik[knot]);
			var domainRight = new Interval(oik[knot], oik[knot + oij]);
			// The derivative is taken a fraction 1e-9 of the left span before the knot, so that it
			// belongs to the left side.
			Vector3D lastPoint = (Vector3D)((Point2D)Evaluate(domainLeft.High - (domainLeft.Length * epsilon), 1)[1]).Clone();
			var lastLength = lastPoint.Length;
			lastPoint.Normalize();
			Vector3D nextPoint = (Vector3D)((Point2D)Evaluate(domainRight.Low, 1)[1]).Clone();
			var nextLength = nextPoint.Length;
			nextPoint.Normalize();

			// Directions count as different when the dot product of the unit tangents moves more
			// than 0.001 away from 1, which is about 2.6 degrees.
			if (Math.Abs(Vector3D.Dot(lastPoint, nextPoint) - 1) > 0.001)
			{
				return true;
			}
			// With speedChange, a speed ratio above threshold also splits: speeds 2 and 3 give
			// 1.5, which exceeds 1.1.
			if ((speedChange) && Math.Max(lastLength, nextLength) / Math.Min(lastLength, nextLength) > threshold)
			{
				return true;
			}
			return false;
		}

        /// <summary>
        /// Splits the curve at the given domain knot into the sub-curve before it and the one after it.
        /// </summary>
        /// <param name="domainKnot"></param>
        /// <param name="crv"></param>
        /// <param name="next"></param>
        private void SplitConsecutive(int domainKnot, out Curve crv, out Curve next)
		{
			crv = new Curve();
			next = new Curve();

			// Resizes current curve
			crv.Resize(domainKnot - oij + 1, oij);
			for (int i = 0; i < crv.ControlPointCount(); i++)
				crv.Pw[i] = (Point4D)Pw[i].Clone();
			for (int j = 0; j < crv.ControlPointCount() + crv.oij; j++)
				crv.oik[j] = oik[j];
			crv.oik[crv.ControlPointCount() + crv.oij] = oik[crv.ControlPointCount() + crv.oij - 1];

			// Resizes new curve
			next.Resize(ControlPointCount() - (domainKnot - oij), oij);
			for (int i = 0; i < next.ControlPointCount(); i++)
				next.Pw[i] = (Point4D)Pw[i + (domainKnot - oij)].Clone();
			for (int i = 1; i < next.ControlPointCount() + next.oij + 1; i++)
				next.oik[i] = oik[i + (domainKnot - oij)];
			next.oik[0] = oik[domainKnot - oij + 1];
		}

        /// <summary>
        /// Transform the current NURBS to make it ready to merge with another one.
        /// </summary>
        /// <param name="nclose"></param>
        /// <param name="nextclose"></param>
        internal void doubleFirstAndLastKnots(bool nclose, bool nextclose)
		{
			if (nclose)
			{
				InsertKnot(oik[oij], oij);
				SplitAtStart();
			}
			if (nextclose)
			{
				InsertKnot(oik[ControlPointCount()], oij);
				SplitAtEnd();
			}
		}

		public int EdgeIndex
		{
			get { return _edgeIndex; }
			set { _edgeIndex = value; }
		}

		public bool FromBooleanIntersection
		{
			get { return _fromBooleanIntersection; }
			set { _fromBooleanIntersection = value; }
		}
		#endregion
	}
}
