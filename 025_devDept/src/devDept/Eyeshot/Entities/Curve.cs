/*
 * Evaluates this NURBS curve and its derivatives, and derives from them curvature, normals and
 * tangents. It also builds extruded and revolved surfaces from the curve, and trims or fillets
 * pairs of curves. Point and derivative evaluation all go through KnotVectorExtender.FindSpan and
 * basis functions over WeightedControlPoints, whose X, Y, Z are stored already multiplied by W.
 * The surface builders first check for repeated interior knots via HasFullMultiplicityKnot and may
 * split the curve into pieces, building one surface per piece. A group of private static helpers
 * (factorials, bounded-sum integer lists, partitions) feeds FitCurveThroughPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities {
	/// <summary>
	/// Nurbs curve generic class
	/// </summary>
	public partial class Curve : NurbsBase, ICurve, ICloneable {
		#region Methods
		#region Private Methods
		/// <summary>
		/// Builds n+1 control points from the end points of pts and derivative data at both ends.
		/// The first maxItems points after pts[0] come from D and DLatest, and the last maxPoints
		/// before pts[pts.Length-1] come from D2 and D2Latest. D and D2 are read at indices
		/// 1..maxItems and 1..maxPoints, and DLatest and D2Latest at the same ranges. Only the X
		/// component of DLatest and D2Latest is used. Entries that neither loop reaches stay null.
		/// </summary>
		private static Point4D[] FitCurveThroughPoints(Point4D[] pts, int n, double alpha, Point4D[] D, Point4D[] D2, Point4D[] DLatest, Point4D[] D2Latest, int maxItems, int maxPoints) {
			Point4D[] ctrlpts;

			// tempPoints[j-1] sums D[i] times the partial Bell polynomial B(j,i) in the X values
			// of DLatest[1..j], as in Faà di Bruno's formula.
			var tempPoints = new Point4D[maxItems];
			double k;
			for (var j = 1; j <= maxItems; j++) {
				tempPoints[j - 1] = new Point4D();
				for (var i = 1; i <= j; i++) {
					// Each group is a count vector m with sum m[p]*(p+1) = j and sum m[p] = i, so
					// it is one partition of j into i parts.
					foreach (var list1 in Curve.GetGroups(j, i)) {
						double t = Curve.CalculateFactorial(j);
						for (int p2 = 0; p2 < j; p2++) {
							// Coefficient j! * product of x^m/(m! * (p+1)!^m). For j=3 the only
							// group with i=2 is [1,1,0], giving 6*x1*x2/2 = 3*x1*x2.
							t *= Math.Pow(DLatest[p2 + 1].X, list1[p2]) / (Curve.CalculateFactorial(list1[p2]) * Math.Pow(Curve.CalculateFactorial(p2 + 1), list1[p2]));
						}
						tempPoints[j - 1] += D[i] * t;
					}
				}
			}

			// Same Bell-polynomial sum for the end of the curve, using D2 weighted by the X values
			// of D2Latest.
			var tempPoints2 = new Point4D[maxPoints];
			for (var j = 1; j <= maxPoints; j++) {
				tempPoints2[j - 1] = new Point4D();
				for (var i = 1; i <= j; i++) {
					foreach (var list1 in Curve.GetGroups(j, i)) {
						double t = Curve.CalculateFactorial(j);
						for (int p2 = 0; p2 < j; p2++) {
							t *= Math.Pow(D2Latest[p2 + 1].X, list1[p2]) / (Curve.CalculateFactorial(list1[p2]) * Math.Pow(Curve.CalculateFactorial(p2 + 1), list1[p2]));
						}
						tempPoints2[j - 1] += D2[i] * t;
					}
				}
			}

			// The first and last control points are pinned to the first and last input points; the
			// inner ones are solved outward from each end.
			ctrlpts = new Point4D[n + 1];
			ctrlpts[0] = pts[0];

			double inv = 0, inv2 = 0;
			// Each new control point j depends only on points 0..j-1 already fixed, so the loop
			// must run in increasing j.
			for (var j = 1; j <= maxItems; j++) {
				ctrlpts[j] = new Point4D();
				k = 1;
				for (var i = 0; i < j; i++) {
					// k accumulates the product of alpha/(n-i) for i < j. For j=2 it is alpha/n *
					// alpha/(n-1).
					k *= alpha / (n - i);
					inv = NurbsBase.agvi(j, i);
					// Sign alternates with j+i. For j=1, i=0 the term is +agvi(1,0)*ctrlpts[0].
					if ((j + i - 1) % 2 == 0) {
						ctrlpts[j] += inv * ctrlpts[i];
					} else {
						ctrlpts[j] -= inv * ctrlpts[i];
					}
				}
				ctrlpts[j] += k * tempPoints[j - 1];
			}

			// Must come before the second loop, which reads ctrlpts[n-i] starting from i=0.
			ctrlpts[n] = pts[pts.Length - 1];

			// Mirror of the first loop, indexed back from n. If maxItems reaches n-maxPoints,
			// these writes overwrite points set above.
			for (var j = 1; j <= maxPoints; j++) {
				ctrlpts[n - j] = new Point4D();
				k = 1;
				for (var i = 0; i < j; i++) {
					k *= alpha / (n - i);
					inv2 = NurbsBase.agvi(j, i);
					if ((j + i - 1) % 2 == 0) {
						ctrlpts[n - j] += inv2 * ctrlpts[n - i];
					} else {
						ctrlpts[n - j] -= inv2 * ctrlpts[n - i];
					}
				}

				// The extra sign flip on odd j comes from differentiating in the reversed
				// direction from the curve's end.
				if (j % 2 == 0) {
					ctrlpts[n - j] += k * tempPoints2[j - 1];
				} else {
					ctrlpts[n - j] -= k * tempPoints2[j - 1];
				}
			}

			return ctrlpts;
		}

		/// <summary>
		/// Iterative product in int; results are exact only up to 12!, since larger values exceed
		/// the range of int.
		/// </summary>
		private static int CalculateFactorial(int x) {
			var result = 1;
			for (var i = 1; i <= x; i++)
				result *= i;
			return result;
		}

		/// <summary>
		/// Returns every list of n non-negative ints whose entries add up to r. For n=2, r=2 the
		/// result is [0,2], [1,1], [2,0].
		/// </summary>
		private static List<List<int>> GetPermutationsList(int n, int r) {
			var result = new List<List<int>>();
			_getPermutationsList(new List<int>(), r, n, result);
			return result;
		}

		/// <summary>
		/// Depth-first search: result is a shared prefix, extended and then restored after each
		/// recursive call. A copy is stored only when the length reaches n with the remaining
		/// budget r at exactly zero.
		/// </summary>
		private static void _getPermutationsList(List<int> result, int r, int n, List<List<int>> finalResult) {
			if (result.Count == n) {
				if (r == 0)
					finalResult.Add(new List<int>(result));
				return;
			}
			// Each position takes any value from 0 to the remaining budget, which gives ascending
			// order on the first entry.
			for (int i = 0; i <= r; i++) {
				result.Add(i);
				_getPermutationsList(result, r - i, n, finalResult);
				result.RemoveAt(result.Count - 1);
			}
		}

		/// <summary>
		/// Takes count vectors of length sum whose entries add up to numberOfGroups, and keeps
		/// those whose weighted total equals sum.
		/// </summary>
		private static List<int[]> GetGroups(int sum, int numberOfGroups) {
			var result = new List<int[]>();

			foreach (var items in GetPermutationsList(sum, numberOfGroups)) {
				var innerSum = 0d;
				for (int i = 0; i < items.Count; i++) {
					var value = items[i];

					// Entry i counts parts of size i+1, so the weighted total is the number being
					// partitioned.
					innerSum += value * (i + 1);
				}
				if (innerSum == sum) {
					result.Add(items.ToArray());
				}
			}
			return result;
		}
		#endregion
		#endregion
		#region ICurve Members

		/// <summary>
		/// Gets the point corresponding to the specified curve's parameter.
		/// </summary>
		/// <param name="u">Curve's parameter.</param>
		/// <returns>Point corresponding to the parameter.</returns>
		public Point3D PointAt(double u) {
			return this.Evaluate(u);
		}

		/// <summary>
		/// Curve's equation
		/// </summary>
		/// <param name="u">Curve's parameter where to calculate the point.</param>
		/// <returns>3D point</returns>
		public Point3D Evaluate(double u) {
			// Rational curves sum homogeneous points and then divide by the weight; non-rational
			// ones skip the division.
			if (IsRational)
				return EvaluateRational(u);
			else
				return EvaluateNonRational(u);
		}

		/// <summary>
		/// Only the degree+1 control points from span-degree to span carry nonzero basis values at
		/// u, so only they are summed.
		/// </summary>
		private Point3D EvaluateRational(double u) {
			var span = KnotVectorExtender.FindSpan(this.knotVector, this.agda(), this.degree, u);
			var basis = KnotVectorExtender.BasisFuns(this.knotVector, span, u, this.degree);
			var point4D = new Point4D();
			for (var i = 0; i <= this.degree; i++) {
				point4D += basis[i] * this.WeightedControlPoints[span - this.degree + i];
			}
			// Euclid divides X, Y, Z by the accumulated W.
			return point4D.Euclid;
		}

		private Point3D EvaluateNonRational(double u) {
			var span = KnotVectorExtender.FindSpan(this.knotVector, this.agda(), this.degree, u);
			var basis = KnotVectorExtender.BasisFuns(this.knotVector, span, u, this.degree);
			var point = new Point3D();
			for (var i = 0; i <= this.degree; i++) {
				// Reads X, Y, Z without dividing by W, so the result matches EvaluateRational only
				// when the weights are one.
				var controlPoint = this.WeightedControlPoints[span - this.degree + i];
				var basisValue = basis[i];
				point.X += basisValue * controlPoint.X;
				point.Y += basisValue * controlPoint.Y;
				point.Z += basisValue * controlPoint.Z;
			}
			return point;
		}

		/// <summary>
		/// Tangent vector.<br />
		/// Derivatives of the curve's equations: 1st derivative=tangent, 2nd derivative=curvature.
		/// </summary>
		/// <param name="u">Curve's parameter where to calculate the point.</param>
		/// <param name="d">Derivative order, i.e. 1 to calculate the 1st derivative (tangent), 2 to calculate the 2nd derivative (curvature).</param>
		/// <returns>3D vector</returns>
		public Vector3D[] Evaluate(double u, int d) {
			if (IsRational)
				return agba(u, d);
			else
				return agbb(u, d);
		}
		/// <summary>
		/// Returns the blended homogeneous point with its W intact. Callers divide by W themselves
		/// when needed.
		/// </summary>
		internal Point4D EvaluateHomogeneous(double u) {
			var span = KnotVectorExtender.FindSpan(this.knotVector, this.agda(), this.degree, u);
			var basis = KnotVectorExtender.BasisFuns(this.knotVector, span, u, this.degree);
			var point4D = new Point4D();
			for (var i = this.degree; i >= 0; i--) {
				point4D += basis[i] * this.WeightedControlPoints[span - this.degree + i];
			}
			return point4D;
		}
		/// <summary>
		/// Returns order+1 homogeneous vectors: entry i blends the i-th basis derivatives
		/// dersBasis[i, j] with the same degree+1 control points. These are derivatives of the
		/// weighted numerator and of W, not of the projected curve.
		/// </summary>
		internal Point4D[] EvaluateHomogeneousDerivatives(double u, int order) {
			var span = KnotVectorExtender.FindSpan(this.knotVector, this.agda(), this.degree, u);
			var derivatives = new Point4D[order + 1];
			var dersBasis = KnotVectorExtender.DersBasisFuns(this.knotVector, span, u, this.degree, order);
			for (var i = 0; i <= order; i++) {
				var point4D = new Point4D();
				for (var j = this.degree; j >= 0; j--) {
					point4D += dersBasis[i, j] * this.WeightedControlPoints[span - this.degree + j];
				}
				derivatives[i] = point4D;
			}
			return derivatives;
		}

		/// <summary>
		/// Calculates the inverse of curve's radius of curvature at parameter u.
		/// </summary>
		/// <param name="u">Curve's parameter where to calculate the curvature.</param>
		/// <returns>Curvature value.</returns>
		public double Curvature(double u) {
			// Uses |C' x C''| / |C'|^3. Where the first derivative is zero the division is 0/0 and
			// yields NaN.
			var derivs = Evaluate(u, 2);
			var firstDer = derivs[1];
			var secondDer = derivs[2];
			var cross = Vector3D.Cross(firstDer, secondDer);
			var speed = firstDer.Length;
			return cross.Length / (speed * speed * speed);
		}
		/// <summary>
		/// Needs third derivatives. Returns the length of the derivative of the offset tangent, and
		/// outputs that offset tangent, for a curve offset by offset along the normal side chosen
		/// by direction.
		/// </summary>
		internal double ComputeCurvatureOffset(double u, double offset, Vector3D direction, out Vector3D offsetTangent) {
			var derivs = Evaluate(u, 3);
			var firstDer = derivs[1];
			var binormal = Vector3D.Cross(firstDer, derivs[2]);
			var speed = firstDer.Length;
			var speedCubed = speed * speed * speed;
			var curvature = binormal.Length / speedCubed;
			var unitBinormal = (Vector3D)binormal.Clone();
			unitBinormal.Normalize();
			// The sign is negative when the binormal points along direction, which decides whether
			// the offset adds to or subtracts from the curvature term.
			var sign = -Math.Sign(unitBinormal * direction);
			var crossThird = Vector3D.Cross(firstDer, derivs[3]);
			// Derivative of curvature: (|C'|^2 (C' x C''')·b - 3 (C'·C'') (C' x C'')·b) / |C'|^5,
			// where b is the unit binormal.
			var curvatureDerivative = (speed * speed * crossThird * unitBinormal - 3 * firstDer * derivs[2] * binormal * unitBinormal) / (speedCubed * speed * speed);
			var factor = 1 + sign * curvature * offset;
			offsetTangent = factor * firstDer;
			// Combines the scaled second derivative with the curvature change times offset along
			// C'.
			return (factor * derivs[2] + sign * curvatureDerivative * offset * firstDer).Length;
		}
		/// <summary>
		/// NormalAt.
		/// </summary>
		/// <param name="u">Nurbs parameter.</param>
		/// <returns>Normal vector at the specified parameter.</returns>
		public Vector3D NormalAt(double u) {
			// The success flag of ComputeNormal is dropped; on failure the returned vector is
			// whatever Normalize left.
			Vector3D a;
			ComputeNormal(u, out a);
			return a;
		}

		/// <summary>
		/// Gram-Schmidt step: removes from C'' its projection on C'. Returns false when the
		/// remainder cannot be normalized, as on a straight segment, where C'' is parallel to C' or
		/// zero.
		/// </summary>
		internal bool ComputeNormal(double u, out Vector3D normal) {
			var derivs = Evaluate(u, 2);
			var firstDer = derivs[1];
			var secondDer = derivs[2];
			// Divides by C'·C', so a zero first derivative gives a non-finite normal.
			normal = secondDer - secondDer * firstDer / (firstDer * firstDer) * firstDer;
			return normal.Normalize();
		}

		/// <summary>
		/// Gets the tangent vector at the specified parameter.
		/// </summary>
		public Vector3D TangentAt(double t) {
			// The evaluated point and the success flag are discarded.
			Point3D point;
			Vector3D result;
			EvaluateTangent(t, out point, out result);
			return result;
		}

		/// <summary>
		/// Evaluates the curve at the specified parameter to return the tangent vector at the specified parameter..
		/// </summary>
		/// <param name="t">Parameter on the curve where to evaluate the tangent vector.</param>
		/// <param name="tangent">Tangent vector at the specified parameter t.</param>
		public bool EvaluateTangent(double t, out Point3D point, out Vector3D tangent) {
			// Falls back to the second derivative when the first is zero, as at a cusp or a
			// degenerate end. The fallback direction may then be negated after probing nearby
			// parameters.
			var result = true;
			var derivs = Evaluate(t, 1);
			point = derivs[0].AsPoint;
			tangent = derivs[1];
			// Normalize returns false for a zero vector, which triggers the fallback.
			if (!tangent.Normalize()) {
				derivs = Evaluate(t, 2);
				point = derivs[0].AsPoint;
				tangent = derivs[2];
				result = tangent.Normalize();
				if (result) {
					var domain = new Interval(Domain.Low, Domain.High);
					// The neighborhood gives a step of about 1e-7 on a [0,1] domain, used as the
					// starting probe distance.
					if (domain.IsIncreasing && GetParameterNeighborhood(t, out var low, out var high)) {
						var step = 0.0;
						var reference = 0.0;
						var param = t;
						var side = 0;
						// Probes forward from the start or from interior points, and backward only
						// at the end. The step must stay within the first or last tenth as given
						// by domain.ParameterAt.
						if ((t < domain.t1 && side >= 0) || t == domain.t0) {
							step = high - t;
							if (step <= 0.0 || t + step > domain.ParameterAt(0.1))
								return result;
						} else if ((t > domain.t0 && side < 0) || t == domain.t1) {
							step = low - t;
							if (step >= 0.0 || t + step < domain.ParameterAt(0.9))
								return result;
						}
						// Up to three probes at t+step with the step halved each time. A positive
						// C'·C'' ends the probing and keeps the tangent unchanged.
						var decreasingCount = 0;
						var equalCount = 0;
						var maxSteps = 3;
						for (var i = 0; i < maxSteps; i++) {
							param = t + step;
							if (param == t)
								break;
							derivs = Evaluate(param, 2);
							var firstDer = derivs[1];
							var secondDer = derivs[2];
							var dot = firstDer * secondDer;
							if (dot > reference)
								break;
							if (dot < reference)
								decreasingCount++;
							else
								equalCount++;
							step *= 0.5;
						}
						// Negates only when every probe gave C'·C'' at or below zero and at least
						// one was strictly below.
						if (decreasingCount > 0 && maxSteps == decreasingCount + equalCount)
							tangent.Negate();
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Delegates with the curve's domain. Returns false with zeros for low and high when the
		/// domain is not increasing.
		/// </summary>
		private bool GetParameterNeighborhood(double t, out double low, out double high) {
			low = 0.0;
			high = 0.0;
			var found = false;
			var domain = new Interval(Domain.Low, Domain.High);
			if (domain.IsIncreasing)
				found = GetParameterNeighborhood(domain.t0, domain.t1, t, out low, out high);
			return found;
		}
		/// <summary>
		/// Clamps t into [t0,t1] and returns a symmetric interval around it. The width scales with
		/// both the domain length and the endpoint magnitudes.
		/// </summary>
		private static bool GetParameterNeighborhood(double t0, double t1, double t, out double low, out double high) {
			low = 0.0;
			high = 0.0;
			var result = t0 < t1;
			if (t0 < t1) {
				if (t < t0)
					t = t0;
				else if (t > t1)
					t = t1;
				// For t0=0, t1=1 this gives 8*1.49e-8 + 2.2e-16, about 1.19e-7.
				var delta = (t1 - t0) * 8.0 * 1.490116119385E-08 + (Math.Abs(t0) + Math.Abs(t1)) * 2.2204460492503131E-16;
				// Caps the half-width at half the domain so the interval never exceeds twice the
				// domain length.
				if (delta >= t1 - t0)
					delta = 0.5 * (t1 - t0);
				var lower = t - delta;
				var upper = t + delta;
				low = lower;
				high = upper;
			}
			return result;
		}
		/// <summary>
		/// Scans interior knots and counts runs of equal adjacent values. For degree 2 and knots
		/// [0,0,0,0.5,0.5,1,1,1] the run at 0.5 reaches 2 and returns true.
		/// </summary>
		internal bool HasFullMultiplicityKnot() {
			var multiplicity = 1;
			for (var i = this.degree + 1; i < this.knotVector.Length - this.degree - 1; i++) {
				if (this.knotVector[i] == this.knotVector[i + 1]) {
					multiplicity++;
				} else {
					multiplicity = 1;
				}
				if (multiplicity == this.degree) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Repeated interior knots split the curve into pieces, one surface each; otherwise a
		/// single surface is built from this curve.
		/// </summary>
		private TabulatedSurface[] CreateTabulatedSurfaces(Vector3D direction) {
			if (this.HasFullMultiplicityKnot())
				return CreateTabulatedSurfacesAtDiscontinuities(this, direction);
			return new TabulatedSurface[] {
				CreateTabulatedSurface(direction, this)
			};
		}
		internal TabulatedSurface CreateTabulatedSurface(Vector3D direction, ICurve generatrix) {
			return CreateTabulatedSurfaceCore(direction, generatrix, true);
		}
		/// <summary>
		/// The surface is degree 1 in v with knots [0,0,L,L], where L is the direction length. Row
		/// 0 copies the control points, and row 1 translates them by direction.
		/// </summary>
		internal TabulatedSurface CreateTabulatedSurfaceCore(Vector3D direction, ICurve generatrix, bool cloneInputs) {
			var controlPoints = new Point4D[this.agcz(), 2];
			for (var i = 0; i < this.agcz(); i++) {
				controlPoints[i, 0] = (Point4D)this.WeightedControlPoints[i].Clone();
				var w = this.WeightedControlPoints[i].W;
				var x = this.WeightedControlPoints[i].X / w + direction.X;
				var y = this.WeightedControlPoints[i].Y / w + direction.Y;
				var z = this.WeightedControlPoints[i].Z / w + direction.Z;
				// Translating in Cartesian space and re-multiplying by w keeps each weight
				// unchanged, so rational shapes stay exact.
				controlPoints[i, 1] = new Point4D(x * w, y * w, z * w, w);
			}
			var length = direction.Length;
			var knots = (double[])this.knotVector.Clone();
			var vector = direction;
			var curve = generatrix;
			// Without cloning, the surface shares the direction vector and generatrix with the
			// caller, so later changes to them show through.
			if (cloneInputs) {
				vector = (Vector3D)direction.Clone();
				curve = (ICurve)generatrix.Clone();
			}
			return new TabulatedSurface(this.degree, knots, 1, new[]
			{
				0.0,
				0.0,
				length,
				length
			}, controlPoints, vector, curve) {
				ColorMethod = base.ColorMethod,
				Color = base.Color,
				LayerName = base.LayerName
			};
		}
		private static TabulatedSurface[] CreateTabulatedSurfacesAtDiscontinuities(Curve curve, Vector3D direction) {
			var pieces = curve.SplitAtDiscontinuities(true);
			var surfaces = new TabulatedSurface[pieces.Length];
			for (var i = 0; i < pieces.Length; i++) {
				var nurbsForm = pieces[i].GetNurbsForm();
				surfaces[i] = nurbsForm.CreateTabulatedSurface(direction, nurbsForm);
			}
			return surfaces;
		}

		/// <summary>
		/// Returns an empty array when the single revolution yields null.
		/// </summary>
		private Surface[] CreateRevolvedSurfaces(double angle, Vector3D axis, Point3D center) {
			if (this.HasFullMultiplicityKnot())
				return CreateRevolvedSurfacesAtDiscontinuities(this, angle, axis, center);
			var surface = CreateRevolvedSurface(angle, axis, center, this);
			if (surface != null)
				return new Surface[] {
					surface
				};
			return new Surface[0];
		}
		/// <summary>
		/// Unlike the overload above, returns null rather than an empty array when no surface
		/// results.
		/// </summary>
		private Surface[] CreateRevolvedSurfaces(double startAngle, double angle, Vector3D axis, Point3D center) {
			if (this.HasFullMultiplicityKnot())
				return CreateRevolvedSurfacesAtDiscontinuities(this, startAngle, angle, axis, center);
			var surface = CreateRevolvedSurface(startAngle, angle, axis, center, this);
			if (surface != null)
				return new Surface[] {
					surface
				};
			return null;
		}
		internal Surface CreateRevolvedSurface(double angle, Vector3D axis, Point3D center, ICurve generatrix) {
			return CreateRevolvedSurface(0.0, angle, axis, center, generatrix);
		}
		internal Surface CreateRevolvedSurface(double startAngle, double angle, Vector3D axis, Point3D center, ICurve generatrix) {
			return CreateRevolvedSurface(startAngle, angle, axis, center, generatrix, true);
		}
		/// <summary>
		/// Builds a degree-2 rational surface by sweeping each profile control point along circular
		/// arcs. The result is specialized to a cylinder, cone, sphere or torus when the profile is
		/// a Line or Circle lying in a plane through the axis. Throws when |angle| is below
		/// Utility.aoad, and returns null when an arc corner cannot be found or the curve lies on
		/// the axis.
		/// </summary>
		internal Surface CreateRevolvedSurface(double startAngle, double angle, Vector3D axis, Point3D center, ICurve generatrix, bool cloneInputs) {
			if (Math.Abs(angle) < Utility.aoad)
				throw new ArgumentOutOfRangeException(StringLookup.GetString(1159806620), StringLookup.GetString(1159806608));
			var angleInterval = Utility.FixRevAngle(startAngle, angle);
			var axisDir = axis;
			if (cloneInputs)
				axisDir = (Vector3D)axis.Clone();
			axisDir.Normalize();
			double[] uKnots;
			int arcCount;
			// Splits the sweep into 1 to 4 arcs, each at most π/2, so every arc's middle control
			// point stays at a finite corner.
			if (Math.Abs(angleInterval.Length) <= 1.5707963267948966) {
				arcCount = 1;
			} else if (Math.Abs(angleInterval.Length) <= 3.1415926535897931) {
				arcCount = 2;
			} else if (Math.Abs(angleInterval.Length) <= 4.71238898038469) {
				arcCount = 3;
			} else {
				arcCount = 4;
			}
			var arcAngle = angleInterval.Length / arcCount;
			var lastU = 2 * arcCount;
			// Middle points of each arc get weight cos(arcAngle/2). For a 180° sweep this makes 2
			// arcs of 90° with a factor of about 0.7071.
			var weightFactor = Math.Cos(arcAngle / 2.0);
			var currentAngle = 0.0;
			var cosines = new double[arcCount + 1];
			var sines = new double[arcCount + 1];
			for (var i = 1; i <= arcCount; i++) {
				currentAngle += arcAngle;
				cosines[i] = Math.Cos(currentAngle);
				sines[i] = Math.Sin(currentAngle);
			}
			var current = new Point3D();
			var controlPoints = new Point4D[lastU + 1, WeightedControlPoints.Length];
			var axisSegment = new Segment3D(center, center + axisDir);
			// For each profile control point, row 0 holds the point itself, even rows hold arc end
			// points, and odd rows hold the tangent-line corners between them.
			for (var j = 0; j < WeightedControlPoints.Length; j++) {
				var weight = WeightedControlPoints[j].W;
				current.X = WeightedControlPoints[j].X / weight;
				current.Y = WeightedControlPoints[j].Y / weight;
				current.Z = WeightedControlPoints[j].Z / weight;
				// The radial and binormal directions form the rotation frame; a point on the axis
				// gets a zero radius and stays in place.
				var onAxis = current.ProjectTo(axisSegment);
				var radial = Vector3D.Subtract(current, onAxis);
				var radius = radial.Length;
				var binormal = new Vector3D();
				if (radius > 0.0)
					radial.Normalize();
				else
					radial = new Vector3D();
				binormal = Vector3D.Cross(axisDir, radial);
				// Arcs are built from angle 0 and then rotated by the interval start t0 about the
				// axis through center.
				controlPoints[0, j] = (Point4D)WeightedControlPoints[j].Clone();
				var rotation = new Rotation(angleInterval.t0, axisDir, center);
				controlPoints[0, j].TransformBy(rotation);
				var prevTangent = binormal;
				var index = 0;
				for (var k = 1; k <= arcCount; k++) {
					var next = new Point3D(onAxis.X + radius * cosines[k] * radial.X + radius * sines[k] * binormal.X, onAxis.Y + radius * cosines[k] * radial.Y + radius * sines[k] * binormal.Y, onAxis.Z + radius * cosines[k] * radial.Z + radius * sines[k] * binormal.Z);
					controlPoints[index + 2, j] = new Point4D(weight * next.X, weight * next.Y, weight * next.Z, weight);
					controlPoints[index + 2, j].TransformBy(rotation);
					var nextTangent = -sines[k] * radial + (cosines[k] * binormal);
					Point3D corner;
					// The corner is where the tangents at consecutive arc ends meet. A result of 1
					// from Intersect3DLines aborts with null.
					if (current != next) {
						if (Utility.Intersect3DLines(current, prevTangent, next, nextTangent, out var param1, out var param2, out corner) == 1)
							return null;
					} else {
						corner = current;
					}
					// The corner is re-homogenized with the profile weight times the arc factor.
					controlPoints[index + 1, j] = new Point4D(weightFactor * weight * corner.X, weightFactor * weight * corner.Y, weightFactor * weight * corner.Z, weightFactor * weight);
					controlPoints[index + 1, j].TransformBy(rotation);
					index += 2;
					if (k < arcCount) {
						current = next;
						prevTangent = nextTangent;
					}
				}
			}
			// Samples five points to pick the in-plane direction for the specialized surfaces and
			// the tolerance scale.
			var farthestDir = GetFarthestProjectionDirection(axisSegment, out var maxDistance);
			// MinValue survives only if no sampled distance compared greater, as with NaN
			// distances.
			if (maxDistance == double.MinValue)
				throw new EyeshotException(StringLookup.GetString(1159806640));
			var lastIndex = 2 * arcCount + 1;
			// Degree-2 knots with double interior knots between arcs. For 2 arcs:
			// [0,0,0,s/2,s/2,s,s,s], then shifted by t0.
			uKnots = new double[lastU + 4];
			var sweep = Math.Abs(angleInterval.Length);
			for (var l = 0; l < 3; l++) {
				uKnots[l] = 0.0;
				uKnots[l + lastIndex] = sweep;
			}
			switch (arcCount) {
			case 2:
				uKnots[3] = uKnots[4] = 0.5 * sweep;
				break;
			case 3:
				uKnots[3] = uKnots[4] = 0.33333333333333331 * sweep;
				uKnots[5] = uKnots[6] = 0.66666666666666663 * sweep;
				break;
			case 4:
				uKnots[3] = uKnots[4] = 0.25 * sweep;
				uKnots[5] = uKnots[6] = 0.5 * sweep;
				uKnots[7] = uKnots[8] = 0.75 * sweep;
				break;
			}
			KnotVectorExtender.Offset(uKnots, angleInterval.t0);
			// A zero direction means every sample lies on the axis.
			if (farthestDir.IsZero)
				return null;
			// The plane spans the farthest radial direction and the axis, so plane X is read as
			// the distance from the axis.
			var plane = new Plane(center, farthestDir, axisDir);
			var polygonLength = 0.0;
			for (var m = 0; m < WeightedControlPoints.Length - 1; m++)
				polygonLength += WeightedControlPoints[m].Euclid.DistanceTo(WeightedControlPoints[m + 1].Euclid);
			var tolerance = Math.Max(maxDistance, polygonLength) * Utility.aoad;
			// Profiles that leave this plane, within a tolerance scaled by the larger of the
			// sample distance and the control polygon length, get a generic Surface.
			if (!IsInPlane(plane, tolerance))
				return new Surface(2, uKnots, degree, (double[])knotVector.Clone(), controlPoints) {
					ColorMethod = base.ColorMethod,
					Color = base.Color,
					LayerName = base.LayerName
				};
			var knots = (double[])knotVector.Clone();
			var profile = generatrix;
			if (cloneInputs)
				profile = (ICurve)generatrix.Clone();
			Surface surface;
			// A line whose in-plane angle from the axis direction is near 0 or π gives a cylinder;
			// any other angle gives a cone with its apex where the line meets the axis.
			if (generatrix is Line) {
				var line = (Line)generatrix;
				var start2D = plane.Project(line.StartPoint);
				var end2D = plane.Project(line.EndPoint);
				var direction2D = new Vector2D(start2D, end2D);
				var coneAngle = Math.Atan2(direction2D.X, direction2D.Y);
				var startX = plane.Project(generatrix.StartPoint).X;
				var endX = plane.Project(generatrix.EndPoint).X;
				plane.Origin = generatrix.StartPoint.ProjectTo(axisSegment);
				if (Math.Abs(coneAngle) < Utility.aoad || 3.1415926535897931 - Math.Abs(coneAngle) < Utility.aoad) {
					surface = new CylindricalSurface(2, uKnots, degree, knots, controlPoints, profile, startX, plane);
				} else {
					Utility.Intersect3DLines(center, axis, line.StartPoint, line.Tangent, out var axisParam, out var lineParam, out var apex);
					// Moves the plane origin to the axis projection of the end farther from the
					// axis.
					if (endX > startX)
						plane.Origin = generatrix.EndPoint.ProjectTo(axisSegment);
					surface = new ConicalSurface(2, uKnots, degree, knots, controlPoints, profile, Math.Max(startX, endX), plane, coneAngle, apex);
				}
			} else if (generatrix is Circle) {
				var circle = (Circle)generatrix;
				plane.Origin = circle.Center.ProjectTo(axisSegment);
				var center2D = plane.Project(circle.Center);
				// A circle centered on the axis, within Diameter * CosineTolerance, gives a
				// sphere; otherwise a torus with major radius center2D.X.
				if (Math.Abs(center2D.X) < circle.Diameter * Utility.CosineTolerance) {
					surface = new SphericalSurface(2, uKnots, degree, knots, controlPoints, profile, circle.Radius, plane);
				} else {
					// Full circles are converted to an Arc spanning 0 to 2π, so the torus profile
					// is always an Arc.
					if (!(circle is Arc))
						profile = new Arc(circle.Plane, Point2D.Origin, circle.Radius, 0.0, 6.2831853071795862);
					surface = new ToroidalSurface(2, uKnots, degree, knots, controlPoints, profile, center2D.X, circle.Radius, plane);
				}
			} else {
				surface = new RevolvedSurface(2, uKnots, degree, knots, controlPoints, profile, plane);
			}
			surface.ColorMethod = base.ColorMethod;
			surface.Color = base.Color;
			surface.LayerName = base.LayerName;
			return surface;
		}
		/// <summary>
		/// Samples the curve at 0, 1/4, 1/2, 3/4 and all of its domain, and returns the unit offset
		/// from the axis of the farthest sample. Returns a zero vector with maxDistance 0 when all
		/// samples lie on the axis.
		/// </summary>
		internal Vector3D GetFarthestProjectionDirection(Segment3D axis, out double maxDistance) {
			maxDistance = double.MinValue;

			var direction = new Vector3D();
			var step = Domain.Length / 4.0;
			for (var i = 0; i < 5; i++) {
				var point = PointAt(Domain.Low + i * step);
				var projected = point.ProjectTo(axis);
				var offset = Vector3D.Subtract(point, projected);
				var distance = offset.Length;
				if (distance > maxDistance) {
					maxDistance = distance;
					offset.Normalize();
					direction = (Vector3D)offset.Clone();
				}
			}
			return direction;
		}
		/// <summary>
		/// Uses GetIndividualCurves; a piece that returns null or throws is left out, so the result
		/// may have fewer surfaces than pieces.
		/// </summary>
		private static Surface[] CreateRevolvedSurfacesAtDiscontinuities(Curve curve, double angle, Vector3D axis, Point3D center) {
			var individualCurves = curve.GetIndividualCurves();
			var surfaces = new List<Surface>(individualCurves.Length);
			for (var i = 0; i < individualCurves.Length; i++) {
				var piece = (Curve)individualCurves[i];
				try {
					var surface = piece.CreateRevolvedSurface(angle, axis, center, piece);
					if (surface != null)
						surfaces.Add(surface);
				} catch (Exception) { }
			}
			return surfaces.ToArray();
		}
		/// <summary>
		/// Uses SplitAtDiscontinuities and the NURBS form of each piece; null results are left out.
		/// </summary>
		private static Surface[] CreateRevolvedSurfacesAtDiscontinuities(Curve curve, double startAngle, double angle, Vector3D axis, Point3D center) {
			var pieces = curve.SplitAtDiscontinuities(true);
			var surfaces = new List<Surface>(pieces.Length);
			for (var i = 0; i < pieces.Length; i++) {
				var nurbsForm = pieces[i].GetNurbsForm();
				var surface = nurbsForm.CreateRevolvedSurface(startAngle, angle, axis, center, nurbsForm);
				if (surface != null)
					surfaces.Add(surface);
			}
			return surfaces.ToArray();
		}
		private Surface[] SweepWithRotationMinimizingFrames(ICurve rail, double tolerance) {
			return SweepAsSurface(rail, tolerance, sweepMethodType.RotationMinimizingFrames);
		}

		#region Trim, Fillet
		/// <summary>
		/// Extends or Trims two compenetrating curves in their intersection point.
		/// </summary>
		/// <param name="C1">First curve</param>
		/// <param name="C2">Second curve</param>
		/// <param name="flip1">Indicates whether to flip the parameter or not.</param>
		/// <param name="flip2">Indicates whether to flip the parameter or not.</param>
		public static bool Trim(ICurve C1, ICurve C2, bool flip1, bool flip2) {
			// Only the first intersection is used; both curves are trimmed in place at their own
			// parameters.
			var intersections = C1.IntersectWith(C2, 0.0, true);

			if (intersections.Length == 0) { return false; }

			var IP0 = (InterPoint)intersections[0];	// first intersection point

			C1.TrimAt(IP0.u, flip1);
			C2.TrimAt(IP0.s, flip2);

			return true;

		}

		/// <summary>
		/// Creates a circular fillet between two curves and trims them.
		/// </summary>
		/// <param name="C1">First curve</param>
		/// <param name="C2">Second curve</param>
		/// <param name="radius">Fillet arc radius.</param>
		/// <param name="flip1">Set to true to inverse the parameterization direction of the first curve.</param>
		/// <param name="flip2">Set to true to inverse the parameterization direction of the second curve.</param>
		/// <param name="trim1">Set to true to trim C1 at the intersection.</param>
		/// <param name="trim2">Set to true to trim C2 at the intersection.</param>
		/// <param name="fillet">Output fillet</param>
		/// <returns>True if fillet and trims have been properly defined.</returns>
		public static bool Fillet(ICurve C1, ICurve C2, double radius, bool flip1, bool flip2, bool trim1, bool trim2, out Arc fillet) {
			return Fillet(C1, C2, null, radius, flip1, flip2, trim1, trim2, out fillet);
		}

		/// <summary>
		/// Creates a circular fillet between two curves and trims them.
		/// </summary>
		/// <param name="C1">First curve</param>
		/// <param name="C2">Second curve</param>
		/// <param name="planeNormal">Plane in which to calculate the fillet.</param>
		/// <param name="radius">Fillet arc radius.</param>
		/// <param name="flip1">Set to true to inverse the parameterization direction of the first curve.</param>
		/// <param name="flip2">Set to true to inverse the parameterization direction of the second curve.</param>
		/// <param name="trim1">Set to true to trim C1 at the intersection.</param>
		/// <param name="trim2">Set to true to trim C2 at the intersection.</param>
		/// <param name="fillet">Output fillet</param>
		/// <returns>True if fillet and trims have been properly defined.</returns>
		public static bool Fillet(ICurve C1, ICurve C2, Vector3D planeNormal, double radius, bool flip1, bool flip2, bool trim1, bool trim2, out Arc fillet) {
			// Works on copies (clones or NURBS forms), so the flips do not alter C1 and C2. Only
			// the final TrimBy calls modify the inputs, and only when trim1 or trim2 is set.
			fillet = null;

			var nurb1 = (C1 is Curve) ? (Curve)C1.Clone() : C1.GetNurbsForm();
			var nurb2 = (C2 is Curve) ? (Curve)C2.Clone() : C2.GetNurbsForm();

			// calculate minimum bounding box dimension
			nurb1.ControlBoundingBox(out var Min1, out var Max1);
			nurb2.ControlBoundingBox(out var Min2, out var Max2);

			var size1 = new Size3D(Min1, Max1);
			var s = size1.Diagonal;
			var size2 = new Size3D(Min2, Max2);
			var s2 = size2.Diagonal;

			var minDiagonal = Math.Min(s, s2);
			// Coplanarity tolerance is 0.1% of the smaller control box diagonal: diagonals 10 and
			// 4 give 0.004.
			var coincidenceTolerance = minDiagonal * 0.001;

			// The plane passes through the first copy's start point; both original curves must lie
			// in it.
			if (planeNormal == null && !TryGetPlaneNormal(C1, C2, coincidenceTolerance, out planeNormal))
				return false;
			var plane = new Plane(nurb1.StartPoint, planeNormal);

			if (!C1.IsInPlane(plane, coincidenceTolerance) || !C2.IsInPlane(plane, coincidenceTolerance))
				return false;

			if (flip1) nurb1.Reverse();
			if (flip2) nurb2.Reverse();

			var intersections = Utility.aobj(nurb1, nurb2, 0, minDiagonal, false, radius, planeNormal);

			if (intersections.Length == 0)
				return false;

			var IP0 = (InterPoint)intersections[0];
			var pt1 = nurb1.PointAt(IP0.u);
			var pt2 = nurb2.PointAt(IP0.s);
			fillet = new Arc(IP0, pt1, pt2);

			// Tangents come from the possibly reversed copies, so they are negated back to each
			// original curve's direction.
			var t1 = nurb1.TangentAt(IP0.u);
			if (flip1) { t1 *= -1; }

			var t2 = nurb2.TangentAt(IP0.s);
			if (flip2) { t2 *= -1; }

			// The dot with the fillet's start tangent decides whether to keep the arc's direction
			// or reverse it. It also decides which side of pt1 and pt2 each TrimBy keeps.
			if (t1 * fillet.StartTangent >= 0) {
				if (trim1) C1.TrimBy(pt1, false);

				if (trim2) {
					if (t2 * fillet.EndTangent >= 0)
						C2.TrimBy(pt2, true);
					else
						C2.TrimBy(pt2, false);
				}

			} else {
				fillet.Reverse();

				if (trim1) C1.TrimBy(pt1, true);

				if (trim2) {
					if (t2 * fillet.StartTangent >= 0)
						C2.TrimBy(pt2, false);
					else
						C2.TrimBy(pt2, true);
				}
			}

			return true;
		}

		/// <summary>
		/// Tries, in order, a planar first curve, a planar second curve, and the first planar
		/// member of either composite. These return the plane's AxisZ without normalizing it.
		/// </summary>
		private static bool TryGetPlaneNormal(ICurve first, ICurve second, double tolerance, out Vector3D normal) {
			if (first is PlanarEntity) {
				normal = ((PlanarEntity)first).Plane.AxisZ;
				return true;
			}
			if (second is PlanarEntity) {
				normal = ((PlanarEntity)second).Plane.AxisZ;
				return true;
			}
			if (first is CompositeCurve) {
				foreach (var curve in ((CompositeCurve)first).CurveList) {
					if (curve is PlanarEntity) {
						normal = ((PlanarEntity)curve).Plane.AxisZ;
						return true;
					}
				}
			}
			if (second is CompositeCurve) {
				foreach (var curve in ((CompositeCurve)second).CurveList) {
					if (curve is PlanarEntity) {
						normal = ((PlanarEntity)curve).Plane.AxisZ;
						return true;
					}
				}
			}

			// Falls back to the cross of the start tangents, which is zero for parallel tangents.
			normal = Vector3D.Cross(first.StartTangent, second.StartTangent);
			// When Utility.AreEqual with tolerance 1.0 finds the squared length equal to zero, the
			// normal comes from the first two control polygon edges of a curve with more than two
			// control points.
			if (Utility.AreEqual(normal.LengthSquared, 0.0, 1.0)) {
				var firstNurbs = first is Curve ? (Curve)first : first.GetNurbsForm();
				var secondNurbs = second is Curve ? (Curve)second : second.GetNurbsForm();
				if (firstNurbs.ControlPoints.Length > 2) {
					var firstEdge = new Vector3D(firstNurbs.ControlPoints[0].Euclid, firstNurbs.ControlPoints[1].Euclid);
					var secondEdge = new Vector3D(firstNurbs.ControlPoints[1].Euclid, firstNurbs.ControlPoints[2].Euclid);
					normal = Vector3D.Cross(firstEdge, secondEdge);
				} else {
					if (secondNurbs.ControlPoints.Length <= 2)
						return false;
					var firstEdge = new Vector3D(secondNurbs.ControlPoints[0].Euclid, secondNurbs.ControlPoints[1].Euclid);
					var secondEdge = new Vector3D(secondNurbs.ControlPoints[1].Euclid, secondNurbs.ControlPoints[2].Euclid);
					normal = Vector3D.Cross(firstEdge, secondEdge);
				}
				// If still degenerate, each curve's own plane is tried when the other curve also
				// lies in it.
				if (Utility.AreEqual(normal.LengthSquared, 0.0, 1.0)) {
					if (first.IsPlanar(tolerance, out var instancePlane) && second.IsInPlane(instancePlane, tolerance)) {
						normal = instancePlane.AxisZ;
						return true;
					}
					if (second.IsPlanar(tolerance, out instancePlane) && first.IsInPlane(instancePlane, tolerance)) {
						normal = instancePlane.AxisZ;
						return true;
					}
				}
			}
			// Any remaining cross product is normalized and returned with true.
			normal.Normalize();
			return true;
		}
		#endregion
		#endregion
	}
}
