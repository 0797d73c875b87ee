/*
 * Builds cubic NURBS curves through lists of points and finds where two curves meet or come
 * closest. The interpolation entry points remove duplicate points and derive a clamped knot vector
 * from the point spacing. They place the end control points from given or estimated tangents, then
 * pass the remaining unknown control points to a banded or dense linear solve before building the
 * curve. Intersection runs a Newton-style iteration on a pair of parameters, optionally on curves
 * offset in a plane, and hands nearly tangent contacts to a second-order refinement that also
 * forces the unit tangents to align. The iterations wrap parameters on closed curves, clamp them
 * on open ones, and stop on convergence, on a repeated parameter pair or after a fixed iteration
 * count. The bounding helpers measure the control points of each curve's NURBS form.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility = devDept.Geometry.Utility;


namespace devDept.Eyeshot.Entities {

	/// <summary>
	/// Entity for storing a Nurbs curve.
	/// </summary>
	public partial class Curve : NurbsBase, ICurve, ICloneable {

		/// <summary>
		/// Builds a piecewise cubic with one Bezier segment per pair of consecutive points. Each
		/// segment gets two inner control points pushed along the point tangents by alpha, and each
		/// data point between segments becomes a double interior knot, so neighbouring segments
		/// share position and tangent direction there. For count = 3 the result has 6 control
		/// points and knots 0,0,0,0,k,k,1,1,1,1, with k = s0/(s0+s1), where s is each segment's
		/// offset length.
		/// </summary>
		static void ComputeLocalInterpolationData(IList<Point3D> Q, int count, Vector3D[] differences, Vector3D[] tangents, out Point4D[] Pw, out double[] knots) {
			knots = new double[count * 2 + 4];
			knots[0] = knots[1] = knots[2] = knots[3] = 0;

			int k = 4;

			var cps = new Point3D[count * 2];
			cps[0] = Q[0];

			int j = 1;

			for (int i = 0; i < count - 1; i++) {
				Vector3D tSum = tangents[i] + tangents[i + 1];

				double a = 16 - tSum * tSum;
				double b = 12 * (differences[i + 2] * tSum);
				double c = -36 * differences[i + 2].LengthSquared;

				// alpha comes from the root of a·x² + b·x + c = 0 taken with +sqrt, then divided
				// by 3.
				double alpha = (-b + Math.Sqrt(b * b - 4 * a * c)) / (2 * a) / 3;

				cps[j++] = Q[i] + alpha * tangents[i];
				cps[j++] = Q[i + 1] - alpha * tangents[i + 1];

				// Because cps[j - 2] = Q[i] + alpha·tangents[i], segment equals alpha times the
				// length of tangents[i]; the knot advances by three times that.
				double segment = Vector3D.Subtract(Q[i], cps[j - 2]).Length;
				double knot = knots[k - 1] + 3 * segment;

				knots[k++] = knot;
				knots[k++] = knot;
			}

			cps[j] = Q[count - 1];

			// k now points to the first copy of the last double knot, whose value is the running
			// total. Dividing by it maps the interior knots into (0, 1), and the four writes below
			// overwrite that pair and close the clamped end.
			k -= 2;

			double scale = 1 / knots[k];
			for (int n = 4; n < k; n++) {
				knots[n] *= scale;
			}

			knots[k++] = 1;
			knots[k++] = 1;
			knots[k++] = 1;
			knots[k] = 1;

			Pw = new Point4D[cps.Length];
			for (int m = 0; m < Pw.Length; m++) {
				Pw[m] = new Point4D(cps[m]);
			}
		}

		/// <summary>
		/// Builds a single Bezier segment on [0, 1]. A clamped cubic's end derivative is three
		/// times its first control-polygon leg, so placing the inner points a third of each tangent
		/// away makes the given tangents the exact end derivatives.
		/// </summary>
		static Curve CreateCubicBezier(Point3D start, Vector3D startTangent, Point3D end, Vector3D endTangent) {
			double[] knots = { 0, 0, 0, 0, 1, 1, 1, 1 };

			var cps = new Point3D[4];
			cps[0] = start;
			cps[1] = start + startTangent / 3;
			cps[2] = end - endTangent / 3;
			cps[3] = end;

			var Pw = new Point4D[cps.Length];
			for (int i = 0; i < Pw.Length; i++) {
				Pw[i] = new Point4D(cps[i]);
			}

			return new Curve(3, knots, Pw, true);
		}

		/// <summary>
		/// Builds a Hermite cubic Nurbs curve defined by its extreme points Q0 and Q1 and their derivatives Q'0 and Q'1.
		/// </summary>
		/// <param name="Q">Two points for building the Hermite curve and their derivatives.</param>
		/// <returns>Hermite cubic Nurbs curve</returns>
		public static Curve LocalInterpolation(IList<PointTangent> Q) {

			#region DataChecking
			if (Q.Count < 2) { throw new ArgumentException("Q count should be greater than 1", "Q"); }
			#endregion

			int m = Q.Count;

			// Writes each tangent back as a unit vector into the caller's PointTangent objects, so
			// this call changes the input list and the construction sees only directions.
			foreach (var pt in Q) {
				var normT = pt.Tangent;
				normT.Normalize();
				pt.Tx = normT.X;
				pt.Ty = normT.Y;
				pt.Tz = normT.Z;
			}

			ComputeHermiteBezierPoints(Q, m, out Point4D[] Pw, out double[] knots);

			return new Curve(3, knots, Pw, true);
		}



		/// <summary>
		/// Maps the fitting method to a knot vector for m points. Chord length and square root both
		/// go through BuildParameterKnots with a different flag, uniform asks for m + 2 control
		/// points, and any other value falls back to chord length.
		/// </summary>
		static double[] ComputeKnotVector<T>(IList<T> Q, int degree, int m, fitPointMethod method) where T : Point3D {
			switch (method) {
				case fitPointMethod.chordLength:
					return BuildParameterKnots(Q, m, out _, false);
				case fitPointMethod.squareRoot:
					return BuildParameterKnots(Q, m, out _, true);
				case fitPointMethod.uniform:
					return UniformKnotVector(degree, m + 2);
				default:
					return BuildParameterKnots(Q, m, out _, false);
			}
		}

		/// <summary>
		/// Sums the straight distances between consecutive points; the result is 0 for zero or one
		/// point because the loop does not run.
		/// </summary>
		static double ComputeChordLength<R>(IList<R> Q) where R : Point3D {
			double d = 0;
			for (int i = 0; i < Q.Count - 1; i++) {
				d += Q[i].DistanceTo(Q[i + 1]);
			}
			return d;
		}

		/// <summary>
		/// Natural cubic spline.
		/// </summary>
		/// <param name="Q">List of 3D points to interpolate.</param>
		/// <param name="method">Fitting approach</param>
		/// <param name="startTang">Optional start tangent</param>
		/// <param name="endTang">Optional end tangent</param>
		public static Curve NaturalCubicSplineInterpolation(IList<Point3D> Q, fitPointMethod method, Vector3D startTang = null, Vector3D endTang = null) {
			// Duplicates are removed before counting, so the count check below applies to the
			// distinct points.
			Q = Utility.RemoveDuplicates(Q);

			int m = Q.Count;
			// n = m + 2 control points: the data points plus one extra next to each end, which two
			// end conditions require.
			int n = m + 2;

			if (m < 2) throw new ArgumentException("Q count should be greater than 1", nameof(Q));

			var parameters = ComputeKnotVector(Q, 3, m, method);

			// Interior data points go one slot to the right as placeholders; the solve overwrites
			// every slot not fixed by an end point or a tangent.
			Point3D[] cps = new Point3D[n];
			cps[0] = Q[0];

			for (int i = 1; i < m - 1; i++) {
				cps[i + 1] = Q[i];
			}

			cps[n - 1] = Q[m - 1];

			double d;

			// With exactly one tangent, that end's neighbour control point is fixed and the other
			// end keeps a zero second derivative. With both tangents, the delegated overload
			// builds chord-length knots and the chosen method is not used.
			if (startTang != null || endTang != null) {
				if (startTang != null && endTang != null) {
					// currently we know how to use either both or none
					return CubicSplineInterpolation(Q, startTang, endTang);
				}

				//From Curve and Surface Constructions Using Rational B-Splines. Piegl & Tiller
				d = ComputeChordLength(Q); //eq. 9.18

				if (startTang != null) {
					// The first derivative at a clamped start is 3(P1 - P0)/parameters[4], so this
					// places P1 to make that derivative d·startTang. Scaling by the total chord
					// length d sizes the unit tangent for a parameter range normalized to [0, 1].
					cps[1] = cps[0] + (d * parameters[4] / 3) * startTang;
				}

				if (endTang != null) {
					// Mirror of the start: the end derivative 3(P_last - P_{n-2})/(1 -
					// parameters[m + 1]) becomes d·endTang.
					cps[n - 2] = -d * ((1.0 - parameters[m + 1]) / 3) * endTang + Q[m - 1];
				}
			}

			SolveSplineControlPoints(Q, m, cps, parameters, out Point4D[] Pw, startTang, endTang);
			return new Curve(3, parameters, Pw, true);
		}

		/// <summary>
		/// Builds a cubic NURBS spline curve that has zero second derivative at the two endpoints.
		/// Powered by chord length. If you need to use a square root parameterization, call CubicSplineInterpolation(fitPointCollection Q, fitPointMethod method).
		/// </summary>
		/// <param name="Q">List of Point3D to interpolate.</param>
		public static Curve CubicSplineInterpolation<R>(IList<R> Q, bool cornerEnd = false) where R : Point3D {
			#region DataChecking
			Q = Utility.RemoveDuplicates(Q);
			int m = Q.Count;
			if (m < 4) {
				if (m < 2) throw new ArgumentException("Q count should be greater than 1", nameof(Q));
				return LocalInterpolation((IList<Point3D>)Q, false, false);
			}
			#endregion

			//From Curve and Surface Constructions Using Rational B-Splines. Piegl & Tiller

			double d; // chord length

			var parameters = BuildParameterKnots(Q, m, out d, false);

			// End tangents are estimated from the points, with cornerEnd passed through, and
			// scaled by the chord length d to become end derivatives over [0, 1].
			Vector3D[] normT = EstimateTangents(Q, false, out Vector3D[] normChT, cornerEnd);
			Vector3D Dk = d * normT[0];
			Vector3D DkPlus1 = d * normT[m - 1];
			int i;

			Point3D[] cps = new Point3D[m + 2]; // control points
			cps[0] = Q[0];
			cps[1] = cps[0] + (parameters[4] / 3) * Dk;

			for (i = 1; i < m - 1; i++) {
				cps[i + 1] = Q[i];
			}

			cps[m] = -(((1 - parameters[m + 1]) / 3) * DkPlus1) + Q[m - 1];
			cps[m + 1] = Q[m - 1];

			return CreateSplineFromControlPoints(Q, m, cps, parameters);
		}


		/// <summary>
		/// Cubic spline.
		/// </summary>
		public static Curve CubicSplineInterpolation(IList<Point3D> Q, Vector3D startTang, Vector3D endTang) {

			int count = Q.Count;
			if (count < 2) throw new ArgumentException("Q count should be greater than 1", nameof(Q));
			// Two points need no solve: one Bezier segment with the tangents as its end
			// derivatives.
			if (count == 2) return CreateCubicBezier(Q[0], startTang, Q[1], endTang);

			var parameters = BuildParameterKnots(Q, count, out double chordLength, false);

			var cps = new Point3D[count + 2];
			cps[0] = Q[0];
			// For three or more points the tangents are multiplied by the total chord length
			// before they are used as end derivatives.
			cps[1] = cps[0] + chordLength * (parameters[4] / 3) * startTang;

			for (int i = 1; i < count - 1; i++) {
				cps[i + 1] = Q[i];
			}

			cps[count] = -chordLength * ((1 - parameters[count + 1]) / 3) * endTang + Q[count - 1];
			cps[count + 1] = Q[count - 1];

			return CreateSplineFromControlPoints(Q, count, cps, parameters);
		}

		/// <summary>
		/// Builds the knot vector for a clamped cubic through m points: m + 2 control points need m
		/// + 6 knots. The point parameters are copied from index 3, so the parameter of point k
		/// lands at knot k + 3. Knots 0–2 stay 0 from array initialisation and the last three are
		/// set to 1. For parameters 0, 0.2, 0.7, 1 the result is 0,0,0,0,0.2,0.7,1,1,1,1.
		/// </summary>
		static double[] BuildParameterKnots<T>(IList<T> Q, int m, out double chordLengthSum, bool sqrt) where T : Point3D {
			chordLengthSum = ChordLengthParametrization(Q, out double[] u, sqrt);
			double[] knots = new double[m + 6];
			Array.Copy(u, 0, knots, 3, u.Length);
			for (int i = m + 3; i < m + 6; i++) knots[i] = 1;
			return knots;
		}


		/// <summary>
		/// Wraps the control points as Point4D and lets the tridiagonal solve overwrite the unknown
		/// inner ones. Pw[0], Pw[1], Pw[m] and Pw[m + 1] keep the end points and their
		/// tangent-derived neighbours. The solver receives m - 1, the index of the last data point.
		/// </summary>
		static Curve CreateSplineFromControlPoints<T>(IList<T> Q, int m, Point3D[] cps, double[] parameters) where T : Point3D {
			int p = 3;
			var Pw = new Point4D[cps.Length];

			for (int i = 0; i < cps.Length; i++) {
				Pw[i] = new Point4D(cps[i]);
			}

			SolveBandedControlPoints(m - 1, Q, parameters, Pw);
			return new Curve(p, parameters, Pw, true);
		}

		/// <summary>
		/// Writes into Pw only the end points, the tangent-fixed neighbours and the solved
		/// unknowns. Solution row i - 1 goes to Pw[i + startT], so with a start tangent the
		/// unknowns begin at Pw[2]. Returns the degree, 3.
		/// </summary>
		static int SolveSplineControlPoints<T>(IList<T> Q, int m, Point3D[] cps, double[] parameters, out Point4D[] Pw,
				Vector3D startTang, Vector3D endTang) where T : Point3D {
			#region Calculating Control Points

			int p = 3;

			Pw = new Point4D[cps.Length];

			Pw[0] = new Point4D(cps[0]);

			if (startTang != null) {
				Pw[1] = new Point4D(cps[1]);
			}

			Pw[m + 1] = new Point4D(Q[m - 1]);

			if (endTang != null) {
				Pw[m] = new Point4D(cps[m]);
			}

			// startT and endT are 1 when the matching tangent is given; that removes one unknown
			// from the system and shifts the row indices.
			int startT = Convert.ToInt32(startTang != null);
			int endT = Convert.ToInt32(endTang != null);

			double[,] A = BuildSplineSystemSolution(Q, cps, startT, endT, m, p, parameters);

			for (int i = 1; i < m + 1 - startT - endT; i++) {

				Pw[i + startT] = new Point4D(A[i - 1, 0], A[i - 1, 1], A[i - 1, 2], 1);

			}
			#endregion

			return p;
		}

		/// <summary>
		/// Assembles and solves the dense system for the unknown control points, with one column of
		/// R per coordinate; unknown j is control point j + 1 + startT. Interior rows make the
		/// curve pass through a data point at its knot, using the three non-zero cubic basis values
		/// there. An end without a tangent gets a zero-second-derivative row instead.
		/// </summary>
		static double[,] BuildSplineSystemSolution<T>(IList<T> Q, Point3D[] cps, int startT, int endT, int m, int p, double[] parameters) where T : Point3D {

			int knotCount = parameters.Length;

			// There are m - startT - endT unknowns: the m + 2 control points minus the two end
			// points and any tangent-fixed neighbours.
			var R = new double[m - startT - endT, 3];
			int i;
			double[] Nu;

			if (startT > 0) {
				// With a start tangent, row 0 interpolates Q[1] at knot 4 and moves the known P1
				// term to the right side.
				int span = KnotVectorExtender.FindSpan(parameters, m + 2, 3, parameters[4]);
				Nu = KnotVectorExtender.BasisFuns(parameters, span, parameters[4], 3);
				R[0, 0] = Q[1].X - Nu[0] * cps[1].X;
				R[0, 1] = Q[1].Y - Nu[0] * cps[1].Y;
				R[0, 2] = Q[1].Z - Nu[0] * cps[1].Z;
			} else {
				// Without a start tangent, row 0 is the zero-second-derivative condition, and the
				// known P0 term moves to the right side divided by the first interior knot.
				R[0, 0] = -Q[0].X / (parameters[1 + p]);
				R[0, 1] = -Q[0].Y / (parameters[1 + p]);
				R[0, 2] = -Q[0].Z / (parameters[1 + p]);
			}

			// Each middle row takes the data point it interpolates, shifted by startT.
			for (i = 1; i < m - 1 - endT; i++) {
				R[i, 0] = Q[i + startT].X;
				R[i, 1] = Q[i + startT].Y;
				R[i, 2] = Q[i + startT].Z;
			}

			int lastRow = R.GetLength(0) - 1;

			if (endT > 0) {
				// With an end tangent, the last row interpolates Q[m - 2] at knot m + 1 and
				// subtracts the known P_m term, which carries the third basis value.
				int span = KnotVectorExtender.FindSpan(parameters, m + 2, 3, parameters[m - 2 + 3]);
				Nu = KnotVectorExtender.BasisFuns(parameters, span, parameters[m - 2 + 3], 3);
				R[lastRow, 0] = Q[m - 2].X - Nu[2] * cps[m].X;
				R[lastRow, 1] = Q[m - 2].Y - Nu[2] * cps[m].Y;
				R[lastRow, 2] = Q[m - 2].Z - Nu[2] * cps[m].Z;
			} else {
				R[lastRow, 0] = -Q[m - 1].X / (1.0 - parameters[knotCount - p - 2]);
				R[lastRow, 1] = -Q[m - 1].Y / (1.0 - parameters[knotCount - p - 2]);
				R[lastRow, 2] = -Q[m - 1].Z / (1.0 - parameters[knotCount - p - 2]);
			}

			var A = new double[m - startT - endT, m - startT - endT];

			if (startT == 0) {
				// With a = knot 4 and b = knot 5, a zero second derivative at the start means (P1
				// - P0)/a = (P2 - P1)/b. Rearranged, that gives -(a + b)/(a·b)·P1 + P2/b = -P0/a.
				A[0, 0] = -((parameters[p + 1] + parameters[p + 2]) / (parameters[p + 1] * parameters[p + 2]));
				if (A.GetLength(0) > 1) A[0, 1] = 1 / parameters[p + 2];
				else {
					// Single unknown: the following control point is fixed by the end tangent.
					R[0, 0] = -Q[0].X / parameters[1 + p] - cps[m].X / parameters[p + 2];
					R[0, 1] = -Q[0].Y / parameters[1 + p] - cps[m].Y / parameters[p + 2];
					R[0, 2] = -Q[0].Z / parameters[1 + p] - cps[m].Z / parameters[p + 2];
				}
			}

			int nRows = A.GetLength(0);

			// Each row evaluates the basis at knot i + 3 + startT, the parameter of the data point
			// that row interpolates, and places the three values on the band. With startT = 0 the
			// loop starts at row 1 so row 0 is kept; without an end tangent the last row is
			// overwritten below.
			for (i = 1 - startT; i < nRows; i++) {
				int span = KnotVectorExtender.FindSpan(parameters, m + 2, 3, parameters[i + p + startT]);
				Nu = KnotVectorExtender.BasisFuns(parameters, span, parameters[i + p + startT], 3);

				if (i > 0) A[i, i - 1] = Nu[0];
				A[i, i] = Nu[1];
				if (i + 1 < A.GetLength(0)) A[i, i + 1] = Nu[2];
			}

			if (endT == 0) {
				if (nRows > 1) A[nRows - 1, nRows - 2] = 1 / (1 - parameters[knotCount - p - 3]);
				else {
					// Single unknown: the preceding control point is fixed by the start tangent.
					R[0, 0] -= cps[m - 1].X / (1 - parameters[knotCount - p - 3]);
					R[0, 1] -= cps[m - 1].Y / (1 - parameters[knotCount - p - 3]);
					R[0, 2] -= cps[m - 1].Z / (1 - parameters[knotCount - p - 3]);
				}
				// Applies the zero second derivative at the end, in the same form as row 0 but
				// using 1 - knot m + 1 and 1 - knot m.
				A[nRows - 1, nRows - 1] = -((2 - parameters[knotCount - p - 2] - parameters[knotCount - p - 3]) / ((1 - parameters[knotCount - p - 2]) * (1 - parameters[knotCount - p - 3])));
			}

			// The solution replaces R, so the returned array holds control point coordinates
			// rather than right sides.
			NurbsBase.LinearSystemSolve(A, ref R);

			return R;
		}

		/// <summary>
		/// Solves for the unknown control points Pw[2..m] by tridiagonal forward elimination and
		/// back substitution; m is the index of the last data point. Row k interpolates Q[k - 1] at
		/// knot k + 2, and gamma keeps the eliminated super-diagonal factors. Example with four
		/// points (m = 3): Pw[2] comes from Q[1] with Pw[1] known, and the loop is skipped. Pw[3]
		/// is then solved from Q[2] with Pw[4] known, and back substitution subtracts
		/// gamma[3]·Pw[3] from Pw[2].
		/// </summary>
		static void SolveBandedControlPoints<T>(int m, IList<T> Q, double[] U, Point4D[] Pw) where T : Point3D {
			double[] Nu;

			var R = new Point4D[m];

			for (int i = 3; i < m; i++) {
				R[i] = new Point4D(Q[i - 1]);
			}

			Nu = KnotVectorExtender.BasisFuns(U, 4, U[4], 3);
			double alfold = Nu[1];
			Pw[2] = (new Point4D(Q[1]) - Nu[0] * Pw[1]) / alfold;

			var gamma = new double[m + 1];

			int i2;
			for (i2 = 3; i2 < m; i2++) {
				gamma[i2] = Nu[2] / alfold;

				Nu = KnotVectorExtender.BasisFuns(U, i2 + 2, U[i2 + 2], 3);

				alfold = Nu[1] - Nu[0] * gamma[i2];
				Pw[i2] = (R[i2] - Nu[0] * Pw[i2 - 1]) / alfold;
			}
			gamma[m] = Nu[2] / alfold;


			Nu = KnotVectorExtender.BasisFuns(U, m + 2, U[m + 2], 3);

			// With m = 2 there is a single unknown and Pw[m - 1] is the known Pw[1], so gamma must
			// not be applied. The full-row solution replaces the Pw[2] from the first step.
			double tempAlfold = m == 2 ? Nu[1] : Nu[1] - (Nu[0] * gamma[m]);
			Pw[m] = (new Point4D(Q[m - 1]) - Nu[2] * Pw[m + 1] - Nu[0] * Pw[m - 1]) / tempAlfold;

			// Back substitution runs from the end and stops at Pw[2], the first unknown.
			for (int j = m - 1; j >= 2; j--) Pw[j] = Pw[j] - (gamma[j + 1] * Pw[j + 1]);
		}



		/// <summary>
		/// Moves u to curve1's parameter at knot i and advances i. Once i is more than two ahead of
		/// j, it also stores curve2's parameter at knot j in prevSi and advances j. The incoming u
		/// value is replaced.
		/// </summary>
		static double StepIntersectionParameter(Curve curve1, Curve curve2, double u, ref double prevSi, ref int i, ref int j) {


			u = curve1.Domain.ParameterAt(curve1.knots[i]);
			i++;

			if (i > j + 2) {
				prevSi = curve2.Domain.ParameterAt(curve2.knots[j]); j++;
			}

			return u;
		}

		/// <summary>
		/// Newton-style search from (u, s) for parameters where the two curves meet. Steps are
		/// solved as lengths along unit tangents and converted back to parameter steps through the
		/// derivative length. A non-zero tP offsets both curves by tP in the plane of planeNormal
		/// and intersects the offsets. Returns true on coincidence within maxGap, or on a converged
		/// non-offset result within maxDistance.
		/// </summary>
		internal static bool FindCurveIntersection(Curve curve1, Curve curve2, double u, double s, out InterPoint p, double maxGap, double maxDistance, double tP, Vector3D planeNormal) {
			Vector3D t1, t2;

			double distance;

			Vector3D cross1, cross2, tA, tB;

			bool closed1 = curve1.IsClosed;
			double low1 = curve1.Domain.Low;
			double high1 = curve1.Domain.High;

			bool closed2 = curve2.IsClosed;
			double low2 = curve2.Domain.Low;
			double high2 = curve2.Domain.High;

			p = null;

			const int nMaxIter = 41;

			int i = 0;

			var trace = new Tuple<double, double>[8];

			distance = 0;

			Vector3D pt1 = null;
			Vector3D pt2 = null;

			tB = null;
			tA = null;

			double sLength1, tLength2;

			while (i < nMaxIter) {
				// An IEvaluable EntityData is evaluated in place of the curve itself; index 0 is
				// the point and index 1 the first derivative.
				var cAtU = curve1.EntityData is IEvaluable evaluable1 ? evaluable1.Evaluate(u, 1) : curve1.Evaluate(u, 1);
				var cAtS = curve2.EntityData is IEvaluable evaluable2 ? evaluable2.Evaluate(s, 1) : curve2.Evaluate(s, 1);

				pt1 = cAtU[0];
				t1 = cAtU[1];

				pt2 = cAtS[0];
				t2 = cAtS[1];

				sLength1 = t1.Length;
				tLength2 = t2.Length;

				// A zero, infinite or NaN derivative leaves the unit tangent and the step
				// conversion undefined, so the search gives up.
				if (double.IsNaN(sLength1) || double.IsInfinity(sLength1) || sLength1 < double.Epsilon ||
					double.IsNaN(tLength2) || double.IsInfinity(tLength2) || tLength2 < double.Epsilon) return false;


				tB = t1;
				tA = t2;

				cross1 = new Vector3D();
				cross2 = new Vector3D();

				double[] sol;

				// In offset mode each point moves by tP along the in-plane normal
				// cross(planeNormal, tangent). The offset tangent comes from
				// ComputeCurvatureSpeed, and its length replaces the speed used to convert steps.
				if (tP != 0) {
					cross1 = Vector3D.Cross(planeNormal, t1);
					cross2 = Vector3D.Cross(planeNormal, t2);
					cross1.Normalize();
					cross2.Normalize();

					curve1.ComputeCurvatureSpeed(u, tP, planeNormal, out tB);
					curve2.ComputeCurvatureSpeed(s, tP, planeNormal, out tA);

					sLength1 = tB.Length;
					tLength2 = tA.Length;

					pt1 += cross1 * tP;
					pt2 += cross2 * tP;
				}

				tB.Normalize();
				tA.Normalize();

				// Coincident points end the search. If the tangents are also parallel the contact
				// may be tangential, so the second-order refinement is tried first and its point
				// is used when it succeeds.
				if (Utility.PointCoincidence(pt1, pt2, maxGap, out Vector3D pMean, out distance, 1e-10)) {
					if (Vector3D.AreParallel(tB, tA, Utility.Epsilon) &&
						RefineCurveIntersection(curve1, curve2, u, s, maxDistance, out InterPoint pFixed, maxGap)) {
						p = pFixed;
						return true;
					}
					p = CreateIntersectionPoint(pt1, pt2, u, s, tB, tA);
					return true; //si ritorna true lo stesso perchè bastano i 2 punti coincidenti ai fini dell'intersezione
				}


				// Rows 0–2 ask for lengths a and b with a·tB - b·tA = pt2 - pt1, the linearized
				// meeting condition. Row 3 stays zero except in offset mode, where it constrains
				// the first step along the cross product of the two offset directions.
				const int sizeA = 4;

				var A = new double[sizeA, 2];

				A[0, 0] = tB.X;
				A[1, 0] = tB.Y;
				A[2, 0] = tB.Z;

				A[0, 1] = -tA.X;
				A[1, 1] = -tA.Y;
				A[2, 1] = -tA.Z;

				var b = new double[sizeA];

				b[0] = pt2.X - pt1.X;
				b[1] = pt2.Y - pt1.Y;
				b[2] = pt2.Z - pt1.Z;

				if (tP != 0) {
					var crossCross = Vector3D.Cross(cross1, cross2);
					crossCross.Normalize();

					A[3, 0] = crossCross * tB;

					b[3] = 0.5 * crossCross * (pt2 - pt1);
				}

				// A failing least-squares solve ends the search without a point.
				try {
					sol = NurbsBase.SolveLinearSystemQR(A, b);
				} catch {
					return false;
				}

				// Dividing by the derivative length turns a step along the curve into a parameter
				// step; for example, a step of 0.5 at speed 10 moves u by 0.05.
				double uNew = u + sol[0] / sLength1;
				double sNew = s + sol[1] / tLength2;

				// tB has unit length, so errPar1 equals |uNew - u|.
				var errPar1 = ((uNew - u) * tB).Length;
				var errPar2 = ((sNew - s) * tA).Length;


				if (Utility.ParametersDontChangeSignificantly(errPar1, maxGap) &&
					Utility.ParametersDontChangeSignificantly(errPar2, maxGap)) {

					// After convergence, only a non-offset result within maxDistance counts as a
					// hit.
					if (tP == 0 && distance <= maxDistance) {
						p = CreateIntersectionPoint(pt1, pt2, u, s, tB, tA);
						return true;
					}

					return false;
				}

				// Closed curves wrap by one period: on domain [0, 1], -0.1 becomes 0.9 and 1.2
				// becomes 0.2. Open curves are clamped to their domain.
				if (closed1) {
					if (uNew < low1) uNew = high1 - (low1 - uNew);
					else if (uNew > high1) uNew = low1 + (uNew - high1);
				} else {
					if (uNew < low1) uNew = low1;
					else if (uNew > high1) uNew = high1;
				}

				u = uNew;

				if (closed2) {
					if (sNew < low2) sNew = high2 - (low2 - sNew);
					else if (sNew > high2) sNew = low2 + (sNew - high2);
				} else {
					if (sNew < low2) sNew = low2;
					else if (sNew > high2) sNew = high2;
				}

				s = sNew;

				// Tuple compares by value, so IndexOf finds an exact repeat among the last eight
				// pairs, which means the iteration is cycling. The slots not yet filled are null
				// and never match.
				var current = new Tuple<double, double>(u, s);

				//check for oscillations           
				if (Array.IndexOf(trace, current) != -1) break;

				//Rotate list to the left.
				Utility.RotateLeft(trace);

				//At the beginning of the array insert the actual values.
				trace[0] = current;

				i++;
			}

			// distance comes from the last coincidence test, made before the final step, so p may
			// be set here even though false is returned.
			if (distance <= maxDistance) {
				p = CreateIntersectionPoint(pt1, pt2, u, s, tB, tA);
			}

			return false;
		}

		/// <summary>
		/// Checks if two Curve are in contact without penetration
		/// </summary>
		internal static bool RefineCurveIntersection(Curve curve1, Curve curve2, double u, double s, double maxDistance, out InterPoint p, double maxGap) {
			// Second-order refinement for a tangential contact. Besides bringing the points
			// together, it drives the cross product of the unit tangents to zero, so the result is
			// where the curves touch with parallel tangents. It succeeds on coincidence within
			// 1e-12 with tangents parallel within 1e-14, or on convergence within maxDistance. It
			// uses 40 iterations and the same wrapping and cycle check as FindCurveIntersection.
			Vector3D t1, t2;

			double[,] A;

			double[] b;

			double distance;

			Vector3D pt1;

			Vector3D pt2;

			Vector3D dU = null;
			Vector3D dS = null;

			const int sizeA = 6;

			A = new double[sizeA, 2];

			bool closed1 = curve1.IsClosed;
			double low1 = curve1.Domain.Low;
			double high1 = curve1.Domain.High;

			bool closed2 = curve2.IsClosed;
			double low2 = curve2.Domain.Low;
			double high2 = curve2.Domain.High;

			p = null;

			const int nMaxIter = 40;

			int i = 0;

			var trace = new Tuple<double, double>[8];

			double sLength1, tLength2;

			distance = 0;

			pt1 = null;
			pt2 = null;
			Vector3D dSdSu2 = null;
			Vector3D dTdTu2 = null;
			Vector3D dSdSu1 = null;

			while (i < nMaxIter) {
				// Second derivatives are requested because the Jacobian rows below differentiate
				// the unit tangents.
				var cAtU = curve1.EntityData is IEvaluable evaluable1 ? evaluable1.Evaluate(u, 2) : curve1.Evaluate(u, 2);
				var cAtS = curve2.EntityData is IEvaluable evaluable2 ? evaluable2.Evaluate(s, 2) : curve2.Evaluate(s, 2);

				pt1 = cAtU[0];
				t1 = cAtU[1];
				var t12 = cAtU[2];

				pt2 = cAtS[0];
				t2 = cAtS[1];
				var t22 = cAtS[2];

				sLength1 = t1.Length;
				tLength2 = t2.Length;

				if (double.IsNaN(sLength1) || double.IsInfinity(sLength1) || sLength1 < double.Epsilon ||
					double.IsNaN(tLength2) || double.IsInfinity(tLength2) || tLength2 < double.Epsilon) return false;

				dU = (Vector3D)t1.Clone();
				dS = (Vector3D)t2.Clone();

				dU.Normalize();

				dS.Normalize();

				if (Utility.PointCoincidence(pt1, pt2, maxGap, out Vector3D pMean, out distance, 1e-12) &&
					Vector3D.AreParallel(dU, dS, 1e-14)) {

					p = CreateIntersectionPoint(pt1, pt2, u, s, dU, dS);
					return true;

				} else {

					A[0, 0] = dU.X;
					A[1, 0] = dU.Y;
					A[2, 0] = dU.Z;

					A[0, 1] = -dS.X;
					A[1, 1] = -dS.Y;
					A[2, 1] = -dS.Z;

					b = new double[A.GetLength(0)];

					b[0] = pt2.X - pt1.X;
					b[1] = pt2.Y - pt1.Y;
					b[2] = pt2.Z - pt1.Z;

					var dProd1 = Vector3D.Dot(t1, t12);
					var dProd2 = Vector3D.Dot(t2, t22);

					// The derivative of t/|t| is (t''·|t|² - t·(t·t''))/|t|³. Crossing it with the
					// other unit tangent gives the u column, and the s column mirrors it, so rows
					// 3–5 form the Jacobian of unit(t1) × unit(t2).
					dSdSu2 = Vector3D.Cross(((t12 * sLength1 * sLength1 - t1 * dProd1)) / (sLength1 * sLength1 * sLength1), t2 / tLength2);
					dTdTu2 = (t22 * tLength2 * tLength2 - t2 * dProd2) / (tLength2 * tLength2 * tLength2);

					dSdSu1 = Vector3D.Cross(t1 / sLength1, dTdTu2);

					const int nRow = 3;

					A[3, 0] = dSdSu2.X;
					A[4, 0] = dSdSu2.Y;
					A[5, 0] = dSdSu2.Z;

					A[3, 1] = dSdSu1.X;
					A[4, 1] = dSdSu1.Y;
					A[5, 1] = dSdSu1.Z;

					// The right side dS × dU is the negated residual dU × dS, as a Newton step
					// needs.
					var crossUS = Vector3D.Cross(dS, dU);

					b[nRow] = crossUS.X;
					b[nRow + 1] = crossUS.Y;
					b[nRow + 2] = crossUS.Z;
				}

				double uNew, sNew;

				try {
					var sol = NurbsBase.SolveLinearSystemQR(A, b);
					// Here the solution is added to the parameters directly, without dividing by
					// the derivative length.
					uNew = u + sol[0];
					sNew = s + sol[1];
				} catch (Exception) {
					return false;
				}

				var errPar1 = ((uNew - u) * dU).Length;
				var errPar2 = ((sNew - s) * dS).Length;


				if (Utility.ParametersDontChangeSignificantly(errPar1, maxGap) &&
					Utility.ParametersDontChangeSignificantly(errPar2, maxGap)) {

					if (distance <= maxDistance) {
						p = CreateIntersectionPoint(pt1, pt2, u, s, dU, dS);
						return true;
					}

					return false;
				}

				if (closed1) {
					if (uNew < low1) uNew = high1 - (low1 - uNew);
					else if (uNew > high1) uNew = low1 + (uNew - high1);
				} else {
					if (uNew < low1) uNew = low1;
					else if (uNew > high1) uNew = high1;
				}

				u = uNew;

				if (closed2) {
					if (sNew < low2) sNew = high2 - (low2 - sNew);
					else if (sNew > high2) sNew = low2 + (sNew - high2);
				} else {
					if (sNew < low2) sNew = low2;
					else if (sNew > high2) sNew = high2;
				}

				s = sNew;

				var current = new Tuple<double, double>(u, s);

				//check for oscillations           
				if (Array.IndexOf(trace, current) != -1) break;

				//Rotate list to the left.
				Utility.RotateLeft(trace);

				//At the beginning of the array insert the actual values.
				trace[0] = current;

				i++;
			}

			if (distance <= maxDistance) {
				p = CreateIntersectionPoint(pt1, pt2, u, s, dU, dS);
			}

			return false;
		}

		/// <summary>
		/// Reports the midpoint of the two curve points; for example, (0,0,0) and (0,0,2e-6) give
		/// (0,0,1e-6). Parallel unit tangents mark the point as tangent, with dU as its direction.
		/// </summary>
		static InterPoint CreateIntersectionPoint(Vector3D pt1, Vector3D pt2, double u, double s, Vector3D dU, Vector3D dS) {
			Vector3D mid = (pt1 + pt2) / 2;
			var p = new InterPoint(mid.X, mid.Y, mid.Z, u, 0, s, 0);

			if (Vector3D.AreParallel(dU, dS, Utility.Epsilon)) {
				p.IsTangent = true;
				p.Tangent = dU;
			}

			return p;
		}

		/// <summary>
		/// Builds the box of the Euclidean control points, homogeneous coordinates divided by W, of
		/// every individual curve's NURBS form; with positive weights this box encloses the curve.
		/// Empty input leaves min at MaxValue and max at MinValue. p is a single scratch point
		/// reused for every control point.
		/// </summary>
		internal static void GetBoundingBox(IEnumerable<ICurve> me, out Point3D min, out Point3D max) {
			min = Point3D.MaxValue;
			max = Point3D.MinValue;

			var p = new Point3D();

			foreach (ICurve curve in me) {
				foreach (var c in curve.GetIndividualCurves()) {
					var sp = c.GetNurbsForm();

					for (int j = 0; j < sp.ControlPointCount(); j++) {
						Point4D cp = sp.acdr[j];
						p.X = cp.X / cp.W;
						p.Y = cp.Y / cp.W;
						p.Z = cp.Z / cp.W;

						if (p.X < min.X) min.X = p.X;
						if (p.X > max.X) max.X = p.X;

						if (p.Y < min.Y) min.Y = p.Y;
						if (p.Y > max.Y) max.Y = p.Y;

						if (p.Z < min.Z) min.Z = p.Z;
						if (p.Z > max.Z) max.Z = p.Z;
					}
				}
			}
		}

		/// <summary>
		/// Works like GetBoundingBox, but on the plane's 2D coordinates of each projected control
		/// point.
		/// </summary>
		internal static void GetProjectedBounds(IEnumerable<ICurve> me, Plane plane, out Point2D min, out Point2D max) {
			min = Point2D.MaxValue;
			max = Point2D.MinValue;

			Point2D p;

			foreach (ICurve curve in me) {
				foreach (var c in curve.GetIndividualCurves()) {
					var sp = c.GetNurbsForm();

					for (int j = 0; j < sp.ControlPointCount(); j++) {
						p = plane.Project(sp.acdr[j].Euclid);

						if (p.X < min.X) min.X = p.X;
						if (p.X > max.X) max.X = p.X;

						if (p.Y < min.Y) min.Y = p.Y;
						if (p.Y > max.Y) max.Y = p.Y;
					}
				}
			}
		}

		/// <summary>
		/// Calculates the intersection between the two specified ICurve instances using the default parameters.
		/// </summary>
		/// <param name="C2">The second curve to calculate the intersection with.</param>
		/// <returns>Point3D[]</returns>
		public Point3D[] IntersectWith(ICurve C2, double maxGap = 0.0, bool computeParameters = true) {
			return Utility.Intersection(this, C2, maxGap, computeParameters);
		}

		#region MinimumDistance
		/// <summary>
		/// Finds the minimum distance between two Curves and returns the parameters in which such distance occurs.
		/// </summary>
		/// <param name="F">First Curve</param>
		/// <param name="G">Second Curve</param>
		/// <param name="u">Parameter on F curve.</param>
		/// <param name="s">Parameter on G curve.</param>
		/// <param name="distance">Resulting distance.</param>
		/// <returns>The result outcome.</returns>
		public static bool MinimumDistance(Curve F, Curve G, ref double u, ref double s, out double distance) => MinimumDistance(F, G, true, ref u, ref s, out distance);

		/// <summary>
		/// Finds the minimum distance between two Curves and returns the parameters in which such distance occurs.
		/// </summary>
		/// <param name="F">First Curve</param>
		/// <param name="G">Second Curve</param>
		/// <param name="u">Parameter on F curve.</param>
		/// <param name="s">Parameter on G curve.</param>
		/// <param name="distance">Resulting distance.</param>
		/// <returns>The result outcome.</returns>
		public static bool MinimumDistance(Curve F, Curve G, bool allowOutside, ref double u, ref double s, out double distance) {
			// Newton iteration on the gradient of the squared distance between F(u) and G(s),
			// using first and second derivatives. It therefore converges to a stationary pair near
			// the start, not necessarily the global minimum. When allowOutside is true, open
			// curves may step outside their domains; closed curves always wrap.
			double a, b;

			Vector3D t, t2;

			bool closed1 = F.IsClosed;
			double low1 = F.Domain.Low;
			double high1 = F.Domain.High;

			bool closed2 = G.IsClosed;
			double low2 = G.Domain.Low;
			double high2 = G.Domain.High;

			const int nMaxIter = 32;

			int i = 0;

			Vector3D P, V, w;

			distance = 0;

			// i runs from 0 to 32 inclusive, giving up to 33 evaluations.
			while (i <= nMaxIter) {
				var cAtU = F.Evaluate(u, 2);

				P = cAtU[0];
				V = (Vector3D)cAtU[1];

				var A = cAtU[2];

				var cAtS = G.Evaluate(s, 2);

				w = cAtS[0];
				t = (Vector3D)cAtS[1];

				var t2dot = cAtS[2];


				t2 = w - P;
				var t1 = P - w;

				distance = t1.Length;

				// The coefficients are the Hessian of half the squared distance, G''·(w - P) +
				// G'·G', -F'·G' twice and F''·(P - w) + F'·F', and the right sides are the negated
				// gradient, -G'·(w - P) and -F'·(P - w). t2s receives the s step and s1s the u
				// step; any result other than 2 fails the search.
				var r = Utility.Solve2x2(t2dot * t2 + t * t, -(t * V), -(V * t), A * t1 + V * V, -(t * t2), -(V * t1), out double t2s, out double s1s, out double det);

				if (r != 2) return false;

				//perform Newton iteration 
				a = u + s1s;

				b = s + t2s;

				if (closed1) {
					if (a < low1) a = high1 - (low1 - a);
					else if (a > high1) a = low1 + (a - high1);
				} else if (!allowOutside) {// we do not want to modify parameter outside domain
					if (a < low1) a = low1;
					else if (a > high1) a = high1;
				}

				if (closed2) {
					if (b < low2) b = high2 - (low2 - b);
					else if (b > high2) b = low2 + (b - high2);
				} else if (!allowOutside) {// we do not want to modify parameter outside domain
					if (b < low2) b = low2;
					else if (b > high2) b = high2;
				}

				// Convergence compares the spatial size of each step with the domain length of its
				// curve, or accepts at once when the points are within 1e-12. On success u and s
				// are the values at which distance was measured, not the untaken step a and b.
				double dErr1 = (s1s * V).Length;
				double dErr2 = (t2s * t).Length;

				var sLength1 = F.Domain.Length;
				var tLength2 = G.Domain.Length;

				if (Utility.ParametersDontChangeSignificantly(dErr1, sLength1) &&
					Utility.ParametersDontChangeSignificantly(dErr2, tLength2) || distance < 1e-12) return true;

				u = a;
				s = b;
				i++;
			}
			return false;
		}
		#endregion
	}
}
