using System;
using System.Linq;
using System.Collections.Generic;
using devDept.Serialization;
using devDept.Geometry;
using devDept.Eyeshot.Translators;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve : NurbsBase, ICurve
	{
		#region Methods

		// From The NURBS Book
		private static Point4D[] ComputeRationalDerivatives(Point4D[] controlPoints, int degree, double span, Point4D[] startDerivatives, Point4D[] endDerivatives, Point4D[] startReparam, Point4D[] endReparam, int startOrder, int endOrder)
		{
			#region LocalVariables
			
			int k;
			int m;
			int o, p;
			int q, r, s;
			int t, u, v;
			Point4D[] points;

			#endregion

			Point4D[] startTerms = new Point4D[startOrder];
			for (o = 1; o <= startOrder; o++)
			{
				startTerms[o - 1] = new Point4D();
				for (u = 1; u <= o; u++)
				{
					foreach(int[] inner in GetMultiIndices(o, u))
					{
						double coeff = Factorial(o);
						for (q = 0; q < o; q++)
						{
							// This is the Faà di Bruno term. Each multi-index contributes the o-th
							// derivative of the reparametrisation product, and startReparam[q+1].X
							// holds the (q+1)-th derivative of the reparametrising function.
							coeff *= Math.Pow(startReparam[q + 1].X, inner[q]) / (Factorial(inner[q]) * Math.Pow(Factorial(q + 1), inner[q]));
						}

						startTerms[o - 1] += startDerivatives[u] * coeff;
					}
				}
			}

			Point4D[] endTerms = new Point4D[endOrder];
			for (p = 1; p <= endOrder; p++)
			{
				endTerms[p - 1] = new Point4D();
				for (v = 1; v <= p; v++)
				{
					foreach (int[] inner in GetMultiIndices(p, v))
					{
						double coeff = Factorial(p);
						for (r = 0; r < p; r++)
						{
							coeff *= Math.Pow(endReparam[r + 1].X, inner[r]) / (Factorial(inner[r]) * Math.Pow(Factorial(r + 1), inner[r]));
						}

						endTerms[p - 1] += endDerivatives[v] * coeff;
					}
				}
			}

			points = new Point4D[degree + 1];
			points[0] = controlPoints[0];
			for (k = 1; k <= startOrder; k++)
			{
				points[k] = new Point4D();
				double coeff = 1;
				for (s = 0; s < k; s++)
				{
					// The accumulated factor is span^k·(degree−k)!/degree!, the scale that links
					// the k-th end derivative to the k-th forward difference of the control
					// points.
					coeff *= span / (degree - s);
					double binomial = Binomial(k, s);
					// Alternating binomial signs invert the forward-difference relation, so that
					// control point k can be solved from the earlier ones.
					if ((k + s - 1) % 2 == 0)
					{
						points[k] += binomial * points[s];
					}
					else
					{
						points[k] -= binomial * points[s];
					}
				}
				points[k] += coeff * startTerms[k - 1];
			}

			// The start loop must not reach degree−endOrder, or the two ends overwrite each other.
			// This needs startOrder+endOrder < degree+1.
			points[degree] = controlPoints.Last();
			for (m = 1; m <= endOrder; m++)
			{
				points[degree - m] = new Point4D();
				double coeff = 1;
				for (t = 0; t < m; t++)
				{
					coeff *= span / (degree - t);
					double binomial = Binomial(m, t);
					if ((m + t - 1) % 2 == 0)
					{
						points[degree - m] += binomial * points[degree - t];
					}
					else
					{
						points[degree - m] -= binomial * points[degree - t];
					}
				}
				// At the end the differences run backward, so odd derivative orders enter with a
				// negative sign.
				if (m % 2 == 0)
				{
					points[degree - m] += coeff * endTerms[m - 1];
				}
				else
				{
					points[degree - m] -= coeff * endTerms[m - 1];
				}
			}

			return points;
		}

		//Formula 3.26 from The NURBS Book
		private static int Factorial(int n)
		{
			int f = 1;
			for (int k = 1; k <= n; k++)
				f = f * k;
			return f;
		}

		//Program A1.9 from The NURBS Book
		private static List<List<int>> GetCompositions(int m, int m_bar)
		{
			List<List<int>> ret = new List<List<int>>();
			FillCompositions(new List<int>(), m_bar, m, ret);
			return ret;
		}

		private static void FillCompositions(List<int> i, int m_bar, int m, List<List<int>> l)
		{
			// Only complete compositions whose parts sum exactly to m_bar are kept. Each partial
			// list is copied because the same list object is reused through backtracking.
			if (i.Count == m)
			{
				if (m_bar == 0) l.Add(new List<int>(i));
				return;
			}

			for (int j = 0; j <= m_bar; j++)
			{
				i.Add(j);
				FillCompositions(i, m_bar - j, m, l);
				i.RemoveAt(i.Count - 1);
			}
		}

		//From Formula 3.27 from The NURBS Book
		private static List<int[]> GetMultiIndices(int m, int m_bar)
		{
			List<int[]> ret = new List<int[]>();
			foreach (List<int> item in GetCompositions(m, m_bar))
			{
				double weight = 0;
				for (int j = 0; j < item.Count; j ++)
				{
					double val = item[j];
					weight += val * (j + 1);
				}
				// This keeps compositions of m_bar into m parts with Σ(j+1)·i_j = m, the index set
				// of Faà di Bruno's formula. For m=3, m_bar=2 the only one is [1,1,0].
				if (weight == m) ret.Add(item.ToArray());
			}
			return ret;
		}

		//Reference: "The NURBS Book" 2nd edition Algorithm A4.1 page.124
		/// <summary>
		/// Evaluate the point on the curve at parameter t.
		/// </summary>
		public Point3D PointAt(double u)
		{
			return Evaluate(u);
		}

		/// <summary>
		/// Evaluate the point on the curve at parameter t.
		/// </summary>
		public Point3D Evaluate(double u)
		{
			if (HasRationalWeights) return EvaluateRational(u);
			return EvaluateNonRational(u);
		}

		private Point3D EvaluateRational(double u)
		{
			// Reference: "The NURBS Book" 2nd edition Algorithm A4.1 page.124

			Point3D CurvePoint;
			int span = KnotVectorExtender.FindSpan(adkd, LastControlIndex(), adkc, u);
			double[] N = KnotVectorExtender.BasisFuns(adkd, span, u, adkc);
			Point4D CurvePoint4D = new Point4D(); 
			for (int j = 0; j <= adkc; j++)
				CurvePoint4D += N[j]* acdr[span - adkc + j];
			CurvePoint = CurvePoint4D.Euclid;
			return CurvePoint;
		}

		private Point3D EvaluateNonRational(double u)
		{
			// Not Rational Curve
			int span = KnotVectorExtender.FindSpan(adkd, LastControlIndex(), adkc, u);
			double[] N = KnotVectorExtender.BasisFuns(adkd, span, u, adkc);
			Point3D CurvePoint = new Point3D();
			for (int j = 0; j <= adkc; j++)
			{
				Point3D p = acdr[span - adkc + j];
				double m = N[j];
				CurvePoint.X += m * p.X;
				CurvePoint.Y += m * p.Y;
				CurvePoint.Z += m * p.Z;
			}

			return CurvePoint;
		}


		//Reference: "The NURBS Book" 2nd edition Algorithm A3.2 page.93
		//Reference: "The NURBS Book" 2nd edition Algorithm A4.1 page.124
		//Reference: "The NURBS Book" 2nd edition Algorithm A4.3 page.137
		/// <summary>
		/// Computes the derivative vectors of a curve from zero (position) to d.
		/// </summary>
		public Vector3D[] Evaluate(double u, int d)
		{
			if (HasRationalWeights) return RationalDerivatives(u, d);
			return NonRationalDerivatives(u, d);
		}

		//Reference: "The NURBS Book" 2nd edition Algorithm A4.1 page.124
		internal Point4D EvaluateHomogeneous(double u)
		{
			Point4D CurvePoint4D;
			int span = KnotVectorExtender.FindSpan(adkd, LastControlIndex(), adkc, u);
			double[] N = KnotVectorExtender.BasisFuns(adkd, span, u, adkc);
			CurvePoint4D = new Point4D();
			// This sums in reverse order. The terms are the same as in forward evaluation, but
			// rounding may differ in the last bits.
			for (int j = adkc; j >= 0; j--)
			{
				CurvePoint4D += N[j] * acdr[span - adkc + j];
			}


			return CurvePoint4D;
		}

		//Reference: "The NURBS Book" 2nd edition Algorithm A3.2 page.93
		//Reference: "The NURBS Book" 2nd edition Algorithm A4.3 page.137
		internal Point4D[] EvaluateHomogeneous(double u, int d)
		{
			int j;
			int k;
			Point4D vk;
			int span = KnotVectorExtender.FindSpan(adkd, LastControlIndex(), adkc, u);
			double[,] ders = KnotVectorExtender.DersBasisFuns(adkd, span, u, adkc, d);
			Point4D[] CK = new Point4D[d + 1];

			for (k = 0; k <= d; k++)
			{
				vk = new Point4D();
				for (j = adkc; j >= 0; j--)
				{
					vk += ders[k, j] * acdr[span - adkc + j];
				}

				CK[k] = vk;
			}
			
			return CK;
		}

		/// <summary>
		/// Computes the curvature of the curve at parameter t.
		/// </summary>
		public double Curvature(double u)
		{
			Vector3D[] d = Evaluate(u, 2);
			Vector3D dx = d[1];
			Vector3D ddx = d[2];
			Vector3D cross = Vector3D.Cross(dx, ddx);

			double dxlen = dx.Length;
			double denom = dxlen * dxlen * dxlen;

			// This divides by zero where the first derivative vanishes, giving NaN or infinity.
			return cross.Length / denom;
		}

		internal double ComputeCurvatureSpeed(double u, double eps, Vector3D sign, out Vector3D curvatureVector)
		{
			Vector3D[] vector = Evaluate(u, 3);
			Vector3D dx = vector[1];
			Vector3D ddx, cross, norm;
			double dxlen, dxlenpow3;
			Vector3D dddx;
			ddx = vector[2];
			dddx = vector[3];

			cross = Vector3D.Cross(dx, ddx);

			dxlen = dx.Length;
			dxlenpow3 = dxlen * dxlen * dxlen;

			double kap = cross.Length / dxlenpow3; // the absolute value of the curvature
			norm = (Vector3D)cross.Clone();
			norm.Normalize();
			// The curvature takes its sign from which side of the reference vector the binormal
			// lies on. A zero cross product gives a zero sign.
			double k = -Math.Sign(norm * sign); // the sign of the curvature

			Vector3D cross2 = Vector3D.Cross(dx, dddx);
			double dkap;
			// This is the derivative of the curvature magnitude with respect to the parameter,
			// obtained from the quotient rule on |d1×d2|/|d1|³ projected on the binormal.
			dkap = (dxlen * dxlen * cross2 * norm - 3 * dx * ddx * cross * norm) / (dxlenpow3 * dxlen * dxlen);

			double r1;
			// This is the speed scale factor for a curve offset by eps along the signed normal.
			// The returned length is the norm of the offset curve's second derivative.
			r1 = 1 + k * kap * eps;
			curvatureVector = r1 * dx;
			return (r1 * ddx + k * dkap * eps * dx).Length;
		}

		/// <summary>
		/// Computes the point at parameter t in the curve.
		/// It returns the normal vector (first and second derivative vectors at point t).
		/// </summary>
		public Vector3D NormalAt(double u)
		{
			Vector3D val;
			TryComputeNormal(u, out val);

			return val;
		}

		internal bool TryComputeNormal(double u, out Vector3D normal)
		{
			Vector3D[] vector = Evaluate(u, 2);
			Vector3D dx = vector[1];
			Vector3D ddx = vector[2];

			// This is the second derivative minus its projection onto the first, which leaves the
			// part perpendicular to the tangent. It is returned unnormalized when Normalize fails,
			// for example on a straight segment.
			normal = ddx - ddx * dx / (dx * dx) * dx;
			return normal.Normalize();
		}

		/// <summary>
		/// Computes the tangent vector to the curve at parameter t.
		/// </summary>
		public Vector3D TangentAt(double t)
		{
			Point3D p;
			Vector3D v;
			EvaluateTangent(t, out p, out v);
			return v;
		}

		/// <summary>
		/// Computes point at parameter t on the curve and the tangent vector to the curve at the given parameter. 
		/// <para>It always returns true.</para>
		/// </summary>
		public bool EvaluateTangent(double t, out Point3D point, out Vector3D tangent)
		{
			bool val = true;

			Vector3D[] v = this.Evaluate(t, 1);
			point = v[0].AsPoint;
			tangent = v[1];

			// The first derivative vanishes here, as at a cusp or a degenerate end, so the second
			// derivative gives the direction. Its sign is then fixed by probing nearby parameters.
			if (!tangent.Normalize())
			{
				v = this.Evaluate(t, 2);
				point = v[0].AsPoint;
				tangent = v[2];
				val = tangent.Normalize();

				if (val)
				{
					Interval dom = this.Domain;
					Interval interval = new Interval(dom.Low, dom.High);

					if (interval.IsIncreasing && TryGetSearchBounds(t, out double low, out double high))
					{
						double step = 0;
						double reference = 0;
						double param = t;
						int direction = 0;

						if (t < interval.t1 && direction >= 0 || t == interval.t0)
						{
							step = high - t;
							// Probing forward is allowed only while the probe stays within the
							// first tenth of the domain; otherwise the second-derivative direction
							// is returned as it is.
							if (step <= 0 || t + step > interval.ParameterAt(0.1)) return val;
						}
						else if (t > interval.t0 && direction < 0 || t == interval.t1)
						{
							step = low - t;
							// Probing backward is allowed only while the probe stays within the
							// last tenth of the domain.
							if (step >= 0 || t + step < interval.ParameterAt(0.9)) return val;
						}

						int decreasing = 0;
						int unchanged = 0;
						int maxSteps = 3;
						int steps = 0;
						while (steps < maxSteps)
						{
							param = t + step;
							// Halving can shrink the step below the resolution of t, and then the
							// probe point would equal t.
							if (param == t) break;

							v = Evaluate(param, 2);
							Vector3D first = v[1];
							Vector3D second = v[2];

							double dot = first * second;
							if (dot > reference) break;
							else if (dot < reference) decreasing++;
							else unchanged++;

							steps ++;
							step *= 0.5;
						}

						// The tangent is negated only when every probe step saw a non-increasing
						// dot product with at least one strict decrease. Any increase breaks the
						// loop early and leaves the sign as it was.
						if (decreasing > 0 && maxSteps == decreasing + unchanged) tangent.Negate();
					}
				}
			}

			return val;
		}

		private bool TryGetSearchBounds(double t, out double low, out double high)
		{
			low = 0;
			high = 0;

			bool val = false;
			Interval dom = Domain;
			Interval interval = new Interval(dom.Low, dom.High);

			if (interval.IsIncreasing) val = TryGetSearchBounds(interval.t0, interval.t1, t, out low, out high);

			return val;
		}

		private static bool TryGetSearchBounds(double t0, double t1, double t, out double low, out double high)
		{
			low = 0;
			high = 0;

			bool val = t0 < t1;
			if (t0 < t1)
			{
				if (t < t0) t = t0;
				else if (t > t1) t = t1;

				// Default step is about 8·sqrt(machine epsilon) of the domain length plus a few
				// ulps of the endpoint magnitudes, so it stays above rounding noise. For domain
				// [0,1] it is about 1.19e-7.
				double delta = (t1 - t0) * 8 * 1.490116119385e-8 + (Math.Abs(t0) + Math.Abs(t1)) * 2.220446049250313E-16;
				// On a domain so short that the step would reach past it, the step is cut to half
				// the domain length.
				if (delta >= t1 - t0) delta = 0.5 * (t1 - t0);

				double lo = t - delta;
				double hi = t + delta;

				low = lo;
				high = hi;
			}

			return val;
		}

		//Reference: "The NURBS Book" 2nd edition Exercise 5.3
		internal bool HasFullMultiplicityKnot()
		{
			int num = 1;
			// This counts runs of equal interior knots, skipping the clamped end knots. A run
			// reaching the degree means the curve is only C0 there and has to be split before
			// extruding or revolving.
			for (int i = this.adkc + 1; i < this.adkd.Length - this.adkc - 1; i++)
			{
				if (this.adkd[i] == this.adkd[i + 1])
				{
					num++;
				}
				else
				{
					num = 1;
				}
				if (num == this.adkc)
				{
					return true;
				}
			}
			return false;
		}

		//Reference: "The NURBS Book" 2nd edition Exercise 5.3
		private TabulatedSurface[] ExtrudeAsSurfaces(Vector3D direction)
		{
			if (HasFullMultiplicityKnot()) return ExtrudeSplitCurves(this, direction);
			return new TabulatedSurface[1]
			{
				ToTabulatedSurface(direction, this)
			};
		}

		//Reference: "The NURBS Book" 2nd edition Exercise 5.3
		internal TabulatedSurface ToTabulatedSurface(Vector3D direction, ICurve curve)
		{
			return this.ToTabulatedSurface(direction, curve, true);
		}

		//Reference: "The NURBS Book" 2nd edition Exercise 5.3
		internal TabulatedSurface ToTabulatedSurface(Vector3D direction, ICurve curve, bool clone)
		{
			Point4D[,] items = new Point4D[this.ControlPointCount(), 2];
			int i = 0;
			while (i < this.ControlPointCount())
			{
				items[i, 0] = (Point4D)this.acdr[i].Clone();
				double w = this.acdr[i].W;
				// Each second-row point is the Euclidean point moved by direction and then
				// weighted again, so rational curves keep their weights.
				items[i, 1] = new Point4D((this.acdr[i].X / w + direction.X) * w, (this.acdr[i].Y / w + direction.Y) * w, (this.acdr[i].Z / w + direction.Z) * w, w);
				i++;
			}
			double length = direction.Length;
			TabulatedSurface tabulatedSurface = new TabulatedSurface(this.adkc, (double[])this.adkd.Clone(), 1, new double[]
			{
				0,
				0,
				length,
				length
			}, items, clone ? ((Vector3D)direction.Clone()) : direction, (ICurve)(clone ? curve.Clone() : curve));

			tabulatedSurface.ColorMethod = this.ColorMethod;
			tabulatedSurface.Color = this.Color;
			tabulatedSurface.LayerName = this.LayerName;

			return tabulatedSurface;
		}

		private static TabulatedSurface[] ExtrudeSplitCurves(Curve curve, Vector3D direction)
		{
			ICurve[] curves = curve.SplitAtDiscontinuities(true);
			TabulatedSurface[] surfaces = new TabulatedSurface[curves.Length];
			for (int i = 0; i < curves.Length; i++)
			{
				Curve piece = curves[i].GetNurbsForm();
				surfaces[i] = piece.ToTabulatedSurface(direction, piece);
			}

			return surfaces;
		}

		//Reference: "The NURBS Book" 2nd edition section 8.9
		//Reference: Krasauskas, R., NURBS Surfaces of Revolution and Canal Surfaces, The Mathematics of Surfaces X 2003 pp 153-170
		//double angle is the angle of rotation in radians
		//Vector3D axis is the vector of the axis of rotation
		//Point3D axisPoint is one point on the axis of rotation
		private Surface[] RevolveAsSurfaces(double angle, Vector3D axis, Point3D axisPoint)
		{
			if (HasFullMultiplicityKnot()) return RevolveIndividualCurves(this, angle, axis, axisPoint);

			Surface val = RevolveSurface(angle, axis, axisPoint, this);
			if (val != null) return new Surface[1] { val };
			return new Surface[0];
		}

		private Surface[] RevolveAsSurfaces(double start, double angle, Vector3D axis, Point3D axisPoint)
		{
			if (HasFullMultiplicityKnot()) return RevolveIndividualCurves(this, start, angle, axis, axisPoint);

			Surface val = RevolveSurface(start, angle, axis, axisPoint, this);
			if (val != null) return new Surface[1] { val };
			// On failure this overload returns null, while the overload without a start angle
			// returns an empty array.
			return null;
		}

		//Reference: "The NURBS Book" 2nd edition section 8.9
		//Reference: Krasauskas, R., NURBS Surfaces of Revolution and Canal Surfaces, The Mathematics of Surfaces X 2003 pp 153-170
		//double angle is the angle of rotation in radians
		//Vector3D axis is the vector of the axis of rotation
		//Point3D axisPoint is one point on the axis of rotation
		internal Surface RevolveSurface(double angle, Vector3D axis, Point3D axisPoint, ICurve curve)
		{
			return this.RevolveSurface(0, angle, axis, axisPoint, curve);
		}

		//Reference: "The NURBS Book" 2nd edition section 8.9
		//Reference: Krasauskas, R., NURBS Surfaces of Revolution and Canal Surfaces, The Mathematics of Surfaces X 2003 pp 153-170
		internal Surface RevolveSurface(double start, double angle, Vector3D axis, Point3D axisPoint, ICurve curve)
		{
			return this.RevolveSurface(start, angle, axis, axisPoint, curve, true);
		}

		//Reference: "The NURBS Book" 2nd edition section 8.9
		//Reference: Krasauskas, R., NURBS Surfaces of Revolution and Canal Surfaces, The Mathematics of Surfaces X 2003 pp 153-170
		//double start is the start angle and startAngle the angle of rotation, in radians
		//Vector3D axis is the vector of the axis of rotation
		//Point3D axisPoint is one point on the axis of rotation
		//ICurve profile is the curve to revolve
		internal Surface RevolveSurface(double start, double startAngle, Vector3D axis, Point3D axisPoint, ICurve profile, bool clone)
		{
			// A zero sweep gives a degenerate surface, so it is rejected before any arrays are
			// built.
			if (Math.Abs(startAngle) < Utility.alsn)
				throw new ArgumentOutOfRangeException("startAngle", "startAngle must not be zero.");

			Vector3D direction = axis;

			if (clone)
			{
				direction = (Vector3D)axis.Clone();
			}

			direction.Normalize();
			
			Interval interval = Utility.FixRevAngle(start, startAngle);

			// number of segments
			int segmentCount = 0;
			// Each segment spans at most 90 degrees, so the quadratic rational arc of each segment
			// keeps a positive middle weight cos(half angle). For a 200 degree sweep this gives 3
			// segments of about 66.7 degrees.
			if (Math.Abs(interval.Length) <= 0.5 * Math.PI)
				segmentCount = 1; // 90 degrees
			else if (Math.Abs(interval.Length) <= Math.PI)
				segmentCount = 2; // 180 degrees
			else if (Math.Abs(interval.Length) <= 1.5 * Math.PI)
				segmentCount = 3; // 270 degrees
			else
				segmentCount = 4; // 360 degrees

			//angle of each segment
			double segmentAngle = interval.Length / segmentCount;

			int np = 2 * segmentCount; // double the number of segments in order to add intermediate points for the circle NURBS arcs
			double um = Math.Cos(segmentAngle / 2);

			// create working arrays
			double theta = 0;
			double[] ck = new double[segmentCount + 1]; //the angle cosines
			double[] dk = new double[segmentCount + 1]; //the angle sines
			for (int i = 1; i <= segmentCount; i++)
			{
				theta += segmentAngle;
				ck[i] = Math.Cos(theta);
				dk[i] = Math.Sin(theta);
			}

			Point3D profilePoint = new Point3D();

			//create the surface's control point's.
			Point4D[,] ControlPoints = new Point4D[np + 1, this.acdr.Length];

			//create the axis segment
			Segment3D seg = new Segment3D(axisPoint, axisPoint + direction);

			for (int i = 0; i < this.acdr.Length; i++)
			{
				double w = this.acdr[i].W;
				profilePoint.X = this.acdr[i].X / w;
				profilePoint.Y = this.acdr[i].Y / w;
				profilePoint.Z = this.acdr[i].Z / w;

				// projects control point on the conic axis
				Point3D axisProjection = profilePoint.ProjectTo(seg);

				// create a vector from Si to Pi
				Vector3D v = Vector3D.Subtract(profilePoint, axisProjection);
				double length = v.Length;
				//handle special case where Pi lies on the revolve axis.
				//if this point does not lie on the axis
				if (length > 0)
				{
					//create a unit vector from Sj to Pj
					v.Normalize();
				}
				else
				{
					v = new Vector3D();
				}
				Vector3D yVec = Vector3D.Cross(direction, v); //vector in the direction of rotation

				//calculate the interior points
				ControlPoints[0, i] = (Point4D)acdr[i].Clone();
				Transformation rotTransform = new Rotation(interval.t0, direction, axisPoint);
				ControlPoints[0, i].TransformBy(rotTransform);

				Vector3D tangentVec = yVec;
				int number = 0;
				for (int j = 1; j <= segmentCount; j++)
				{
					//calculate the interior points that lie between the beginning and end points.
					Point3D arcPoint = new Point3D(axisProjection.X + length * ck[j] * v.X + length * dk[j] * yVec.X, axisProjection.Y + length * ck[j] * v.Y + length * dk[j] * yVec.Y, axisProjection.Z + length * ck[j] * v.Z + length * dk[j] * yVec.Z);
					// Arc end points keep the profile weight w. Only the middle points carry the
					// extra factor um, the cosine of half the segment angle.
					ControlPoints[number + 2, i] = new Point4D(w * arcPoint.X, w * arcPoint.Y, w * arcPoint.Z, w);
					ControlPoints[number + 2, i].TransformBy(rotTransform);

					Vector3D nextTangent = -dk[j] * v + ck[j] * yVec;
					// A profile point on the axis has length 0, so every arc point equals it and
					// the middle control point is simply that point.
					if (profilePoint != arcPoint)
					{
						// A return value of 1 from the line intersection makes the whole revolve
						// give up and return null.
						if (Utility.Intersect3DLines(profilePoint, tangentVec, arcPoint, nextTangent, out _, out _, out var corner) == 1)
							return null;

						// This middle point is the corner where the tangents at the two segment
						// ends meet.
						ControlPoints[number + 1, i] = new Point4D(um * w * corner.X, um * w * corner.Y, um * w * corner.Z, um * w);
						ControlPoints[number + 1, i].TransformBy(rotTransform);
					}
					else
					{
						ControlPoints[number + 1, i] = new Point4D(um * w * profilePoint.X, um * w * profilePoint.Y, um * w * profilePoint.Z, um * w);
						ControlPoints[number + 1, i].TransformBy(rotTransform);
					}
					number += 2;

					//setup for next segment
					if (j < segmentCount)
					{
						profilePoint = arcPoint;
						tangentVec = nextTangent;
					}
				}
			}

			//The Rotation
			Vector3D zAxis = ComputeMaxDeviationDirection(seg, out double maxDistance);
			// This sentinel value remains only if ComputeMaxDeviationDirection evaluated no sample
			// point.
			if (maxDistance == double.MinValue)
				throw new EyeshotException("Unable to calculate maximumDistanceOfPointFromSegment.");

			int lastKnot = 2 * segmentCount + 1;
			// The knot vector is clamped quadratic with doubled interior knots at each segment
			// boundary. For 2 segments it is {0,0,0,r/2,r/2,r,r,r}.
			double[] knotVector = new double[np + 3 + 1];
			double range = Math.Abs(interval.Length);
			for (int l = 0; l < 3; l++)
			{
				knotVector[l] = 0.0;
				knotVector[l + lastKnot] = range;
			}
			if (segmentCount == 2)
			{
				knotVector[3] = (knotVector[4] = 0.5 * range);
			}
			else if (segmentCount == 3)
			{
				knotVector[3] = (knotVector[4] = 1.0 / 3.0 * range);
				knotVector[5] = (knotVector[6] = 2.0 / 3.0 * range);
			}
			else if (segmentCount == 4)
			{
				knotVector[3] = (knotVector[4] = 0.25 * range);
				knotVector[5] = (knotVector[6] = 0.5 * range);
				knotVector[7] = (knotVector[8] = 0.75 * range);
			}

			//Offsetting the Knot Vector with the Start Angle
			KnotVectorExtender.Offset(knotVector, interval.t0);

			// A zero direction means the whole profile lies on the axis, and then no plane can be
			// built.
			if (zAxis.IsZero)
			{
				return null;
			}
			//The Plane
			Plane plane = new Plane(axisPoint, zAxis, direction);

			double polygonLength = 0.0;
			for (int m = 0; m < (this.acdr.Length - 1); m ++)
			{
				polygonLength += acdr[m].Euclid.DistanceTo(acdr[m + 1].Euclid);
			}
			// The tolerance grows with the larger of the profile's distance from the axis and its
			// control polygon length, so recognition scales with model size.
			double epsilon = Math.Max(maxDistance, polygonLength) * Utility.alsn;
			
			// Check co-planarity. If not -> just create a generic surface
			if (!IsInPlane(plane, epsilon))
			{
				Surface generic = new Surface(2, knotVector, adkc, (double[])this.adkd.Clone(), ControlPoints);

				generic.ColorMethod = ColorMethod;
				generic.Color = Color;
				generic.LayerName = LayerName;

				return generic;
			}

            var knots = (double[])adkd.Clone();
			ICurve directrix = profile;

			//Duplicate the profile curve.
			if (clone) directrix = (ICurve)profile.Clone();

			RevolvedSurface surface;

			//Check for cylindrical surface
			if (profile is Line)
			{
				#region Cylinder

				Line line = (Line)(object)profile;

				Point2D startPoint = plane.Project(line.StartPoint);
				Point2D end = plane.Project(line.EndPoint);

				Vector2D lineVector = new Vector2D(startPoint, end);

				// An angle near 0 or π means the line is parallel to the axis, which gives a
				// cylinder. Any other angle gives a cone.
				double alpha = Math.Atan2(lineVector.X, lineVector.Y);
                var startX = plane.Project(profile.StartPoint).X;
				var endX = plane.Project(profile.EndPoint).X;

				plane.Origin = profile.StartPoint.ProjectTo(seg);
				if (Math.Abs(alpha) < Utility.alsn || Math.PI - Math.Abs(alpha) < Utility.alsn)
					surface = new CylindricalSurface(2, knotVector, adkc, knots, ControlPoints, directrix, startX, plane);
				else
				{
					Utility.Intersect3DLines(axisPoint, axis, line.StartPoint, line.StartTangent, out _, out _, out var apex);

					// The ConicalSurface constructor requires that Origin point is the smallest radius.
					if (endX > startX)
						plane.Origin = profile.EndPoint.ProjectTo(seg);

					surface = new ConicalSurface(2, knotVector, adkc, knots, ControlPoints, directrix, Math.Max(startX, endX), plane, alpha, apex);
				}

				#endregion
			}
			else if (profile is Circle)
			{
				Circle circle = (Circle)(object)profile;
				plane.Origin = circle.Center.ProjectTo(seg);

				Point2D projectedCenter = plane.Project(circle.Center);

				//Check for spherical surface
				if (Math.Abs(projectedCenter.X) < circle.Diameter * Utility.also)
				{
					#region Sphere

					surface = new SphericalSurface(2, knotVector, adkc, knots, ControlPoints, directrix, circle.Radius, plane);

					#endregion
				}
				else
				{
					#region Torus

					// If segment in curve is not an Arc we need to change it to Arc so the generated torus is smooth.
					// Instead of using the clone of the profile as the directrix we use a circle with radius equal to the one of the current segment.

					if (!(circle is Arc))
					{
						directrix = new Arc(circle.Plane, new Point2D(0, 0), circle.Radius, 0, 2 * Math.PI);
					}

					surface = new ToroidalSurface(2, knotVector, adkc, knots, ControlPoints, directrix, projectedCenter.X, circle.Radius, plane);

					#endregion
				}
			}
			else
			{
				#region RevolvedSurface
			
				surface = new RevolvedSurface(2, knotVector, adkc, knots, ControlPoints, directrix, plane);

				#endregion
			}

			surface.ColorMethod = ColorMethod;
			surface.Color = Color;
			surface.LayerName = LayerName;
			return surface;
		}

		//Helper method for Revolve() and Offset()
		//From The NURBS Book - Exercise (Hint 5.3)
		internal Vector3D ComputeMaxDeviationDirection(Segment3D axisSegment, out double maxDistance)
		{
			maxDistance = double.MinValue;
			Vector3D zero = new Vector3D();
			int i = 0;
			while (i < 5)
			{
				// This samples five evenly spaced parameters, the ends and the quarters, and keeps
				// the direction of the sample farthest from the axis.
				Point3D point = this.PointAt(this.Domain.ParameterAt((double)i / 4.0));
				Point3D projected = point.ProjectTo(axisSegment);
				Vector3D deviation = Vector3D.Subtract(point, projected);
				double length = deviation.Length;
				if (length > maxDistance)
				{
					maxDistance = length;
					deviation.Normalize();
					zero = (Vector3D)deviation.Clone();
				}
				i++;
			}
			return zero;
		}

		private static Surface[] RevolveIndividualCurves(Curve curve, double angle, Vector3D axis, Point3D axisPoint)
		{
			ICurve[] individualCurves = curve.GetIndividualCurves();
			var res = new List<Surface>(individualCurves.Length);

			for (int i = 0; i < individualCurves.Length; i++)
			{
				Curve individual = (Curve) individualCurves[i];
				try
				{
					var surf = individual.RevolveSurface(angle, axis, axisPoint, individual);
					if (surf != null)
						res.Add(surf);
				}
				catch (Exception)
				{
				}
			}

			return res.ToArray();
		}

		private static Surface[] RevolveIndividualCurves(Curve curve, double start, double angle, Vector3D axis, Point3D axisPoint)
		{
			ICurve[] pieces = curve.SplitAtDiscontinuities(true);
			var res = new List<Surface>(pieces.Length);

			for (int i = 0; i < pieces.Length; i++)
			{
				Curve piece = pieces[i].GetNurbsForm();
				var surf = piece.RevolveSurface(start, angle, axis, axisPoint, piece);
				if (surf != null)
					res.Add(surf);
			}

			return res.ToArray();
		}

		private Surface[] SweepWithRotationMinimizingFrames(ICurve rail, double startRailParam)
		{
			return SweepAsSurface(rail, startRailParam, sweepMethodType.RotationMinimizingFrames);
		}

		/// <summary>
		/// Trim two open curved so that they intersect at first intersection point.
		/// </summary>
		/// <param name="C1"></param>
		/// <param name="C2"></param>		
		/// <param name="flip1">true if the start of C1 is close to the second curve. The trimming is then kept on the region that does not contain the start.</param>
		/// <param name="flip2">true if the end of C1 is close to the second curve. The trimming is then kept on the region that does not contain the start.</param>
		/// <returns>true if the two curves have an intersection point.</returns>
		public static bool Trim(ICurve C1, ICurve C2, bool flip1, bool flip2)
		{
			Point3D[] intersections = C1.IntersectWith(C2, 0.0, true);

			if (intersections.Length > 0)
			{
				// Only the first intersection is used. Its u belongs to C1 and s to C2.
				InterPoint intPt = (InterPoint)intersections[0]; // first InterPoint encountered
				C1.TrimAt(intPt.u, flip1);
				C2.TrimAt(intPt.s, flip2);
				return true;
			}
			return false;
		}

		public static bool Fillet(ICurve C1, ICurve C2, double radius, bool flip1, bool flip2, bool trim1, bool trim2, out Arc fillet)
		{
			return Fillet(C1, C2, null, radius, flip1, flip2, trim1, trim2, out fillet);
		}

		public static bool Fillet(ICurve C1, ICurve C2, Vector3D planeNormal, double radius, bool flip1, bool flip2, bool trim1, bool trim2, out Arc fillet)
		{
			return FilletCore(C1, C2, planeNormal, radius, flip1, flip2, trim1, trim2, out fillet, out _, out _);
		}

		//Reference: "The NURBS Book" 2nd edition pages 641-643 Algorithm A7.2 and A7.3
		//planeNormal is optional
		internal static bool FilletCore(ICurve first, ICurve second, Vector3D planeNormal, double radius, bool flipCurve1, bool flipCurve2, bool trimCurve1, bool trimCurve2, out Arc fillet, out bool failedCurve1, out bool failedCurve2)
		{
			fillet = null;
			failedCurve1 = false;
			failedCurve2 = false;

			// if both curves are lines call the appropriate method
			if (first is Line && second is Line)
				return BuildChamferArc((Line)first, (Line)second, planeNormal, radius, flipCurve1, flipCurve2, trimCurve1, trimCurve2, out fillet, out failedCurve1, out failedCurve2);

			#region if a and b are NurbsCurves

			// We clone them because we may flip their direction (if specified).
			Curve curve = first is Curve ? (Curve)first.Clone() : first.GetNurbsForm();
			Curve curve2 = second is Curve ? (Curve)second.Clone() : second.GetNurbsForm();

			// Calculate an estimate of the diameter, which is the smaller of the
			//bounding box diagonals of the control points of the two curves:

			// Upper left and lower right corner of bounding box
			curve.ControlBoundingBox(out var min1, out var max1);
			Size3D bbSize = new Size3D(min1, max1);
			// Upper left and lower right corner of bounding box
			curve2.ControlBoundingBox(out var min2, out var max2);
			Size3D bbSize2 = new Size3D(min2, max2);

			double diagonal1 = bbSize.Diagonal; 
			double diagonal2 = bbSize2.Diagonal; 

			// Tolerance is calculated on the smaller of the 2 boxes
			double size = Math.Min(diagonal1, diagonal2);

			// The tolerance is 0.1% of the smaller control-box diagonal, so a small curve sets it
			// for both curves.
			double tolerance = size * 0.001;

			// If no normal must be specified try to get an unique normal based on the point clouds of the two curves.
			if (planeNormal == null)
			{
				if (!FindCommonNormal(first, second, tolerance, out planeNormal)) return false;
			}

			Plane plane = new Plane(curve.StartPoint, planeNormal);
			// Check co-planarity
			if (!first.IsInPlane(plane, tolerance) || !second.IsInPlane(plane, tolerance))
			{
				return false;
			}

			if (flipCurve1) curve.Reverse(); //flip the direction of this curve
			if (flipCurve2) curve2.Reverse(); //flip the direction of this curve

			Point3D[] intersections = Utility.SearchIntersections(curve, curve2, 0.0, size, false, radius, planeNormal);

			if (intersections.Length == 0) return false;

			InterPoint intPt = (InterPoint)intersections[0];

			Point3D start = curve.PointAt(intPt.u);		// intersection point for C1
			Point3D end = curve2.PointAt(intPt.s);			// intersection point for C2

			//create the Fillet Arc.
			fillet = new Arc(intPt, start, end);

			Vector3D curve1EndTangent = curve.TangentAt(intPt.u);
			// The tangent is reversed back so that it follows the caller's original orientation,
			// because trimming runs on the unflipped input curves.
			if (flipCurve1) curve1EndTangent *= -1.0;

			Vector3D curve2EndTangent = curve2.TangentAt(intPt.s);
			if (flipCurve2) curve2EndTangent *= -1.0;

			// Trims the curves. If trimming fails indicates to do so on a flipped version of the curve
			if (curve1EndTangent * fillet.StartTangent >= 0)
			{
				// Trimming acts on the caller's curves, not on the working clones. A failure is
				// reported through the out flags, while the method still returns true.
				if (trimCurve1 && !first.TrimBy(start, false))
					failedCurve1 = true;

				if (trimCurve2)
				{
					if (curve2EndTangent * fillet.EndTangent >= 0)
					{
						if (!second.TrimBy(end, true))
							failedCurve2 = true;
					}
					else if (!second.TrimBy(end, false))
						failedCurve2 = true;
				}
			}
			else
			{
				fillet.Reverse();
				if (trimCurve1 && !first.TrimBy(start, true))
					failedCurve1 = true;

				if (trimCurve2)
				{
					if (curve2EndTangent * fillet.StartTangent >= 0)
					{
						if (!second.TrimBy(end, false))
							failedCurve2 = true;
					}
					else if (!second.TrimBy(end, true))
						failedCurve2 = true;
				}
			}

			return true;

			#endregion  if a and b are NurbsCurves
		}

		#endregion
	}
}
