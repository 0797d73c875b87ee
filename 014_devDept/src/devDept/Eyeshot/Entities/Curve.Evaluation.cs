using devDept.Geometry;
using System;
using System.Collections.Generic;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve : NurbsBase, ICurve
	{

		#region Geometry

		/// <summary>
		/// Subdivides the convex hulls of F and G until no overlapping piece can be split further.
		/// CurveF and CurveG end up holding only pieces whose control boxes overlap a piece of the
		/// other curve. Returns false when either list is empty, so no candidate region is left.
		/// </summary>
		private static bool StepAhead(Curve F, Curve G, double t2, 
			out LinkedList<TCurve> CurveF, out LinkedList<TCurve> CurveG, double eps)
		{
			// Pieces are split at a hundredth of the overlap tolerance, e.g. eps 1e-3 gives 1e-5.
			double totalTol = eps * 0.01;

			TCurve CTtempcurve;           // temporary element
			CTtempcurve = F.GetConvexHull();

			TCurve BernsteinCurve;
			BernsteinCurve = G.GetConvexHull();

			// For F
			LinkedListNode<TCurve> FNode;

			// For G
			LinkedListNode<TCurve> GNode;
			LinkedListNode<TCurve> TNode;            // temporary node for curve

			// For the Curvelists
			CurveF = new LinkedList<TCurve>();
			CurveG = new LinkedList<TCurve>();

			// Create both Curvelists
			CurveF.AddLast(CTtempcurve);
			CurveG.AddLast(BernsteinCurve);

			Point3D CTlo;
			Point3D CThi;
			Point3D BCTlo;
			Point3D BCThi;

			bool isFCrucial;
			bool isGCrucial;
			do
			{
				//For Testing overlapping
				foreach (TCurve actDouble in CurveG)
				{
					actDouble.ControlBoundingBox(t2, out CTlo, out CThi);

					//BoundingBox is ok for 2d
					foreach (TCurve actCTTemp in CurveF)
					{
						actCTTemp.ControlBoundingBox(t2, out BCTlo, out BCThi);

						if (Utility.DoOverlapOrTouch(CTlo, CThi, BCTlo, BCThi, eps))
						{
							actDouble.IsCrucial = true;        // Mark the element for inserting later   
							actCTTemp.IsCrucial = true;        // Mark the element for inserting later 
						}
					}
				}

				isGCrucial = false;

				// The split loops below dereference First, so an empty list has to leave here.
				if (CurveG.Count == 0 || CurveF.Count == 0)
					return false;

				LinkedList<TCurve> tempG = new LinkedList<TCurve>();
				GNode = CurveG.First;
				do
				{                 // Insert midpoints      
					TCurve GCurve = GNode.Value;    // Dereference

					if (GCurve.IsCrucial)
					{
						TCurve GMinCurve;
						TCurve GMaxCurve;
						if (GCurve.GetNurbsPair(totalTol, out GMinCurve, out GMaxCurve))
						{
							tempG.AddLast(GMinCurve);
							tempG.AddLast(GMaxCurve);
							isGCrucial = true;
						}
						else
						{
							tempG.AddLast(GCurve);
						}
						GNode = GNode.Next;
					}
					else
					{
						TNode = GNode.Next;
						CurveG.Remove(GNode);
						GNode = TNode;
					}
				} while (GNode != null);

				// When no G piece could be split, tempG is dropped and CurveG keeps only its
				// marked pieces, already filtered in place above.
				if (isGCrucial)
					CurveG = new LinkedList<TCurve>(tempG);   // take over the temporary list and continue   

				isFCrucial = false;

				LinkedList<TCurve> tempF = new LinkedList<TCurve>();
				FNode = CurveF.First;
				do
				{                 // Insert midpoints      
					TCurve FCurve = FNode.Value;    // Dereference

					if (FCurve.IsCrucial)
					{
						TCurve FMinCurve;
						TCurve FMaxCurve;
						if (FCurve.GetNurbsPair(totalTol, out FMinCurve, out FMaxCurve))
						{
							tempF.AddLast(FMinCurve);
							tempF.AddLast(FMaxCurve);
							isFCrucial = true;
						}
						else
						{
							tempF.AddLast(FCurve);
						}
						FNode = FNode.Next;
					}
					else
					{
						TNode = FNode.Next;
						CurveF.Remove(FNode);
						FNode = TNode;
					}
				} while (FNode != null);

				if (isFCrucial)
					CurveF = new LinkedList<TCurve>(tempF);   // take over the temporary list and continue   

			} while (isFCrucial | isGCrucial);  // loop until no interval can be split any more

			#region Core and Intersect is empty between midpoints
			// This last pass clears all marks and retests without eps, so only pieces whose boxes
			// overlap or touch survive.
			foreach (TCurve actCurve in CurveF)
			{
				actCurve.IsCrucial = false;
			}

			foreach (TCurve actCurve in CurveG)
			{
				actCurve.IsCrucial = false;
			}

			// For Testing overlapping
			foreach (TCurve actDouble in CurveF)
			{
				actDouble.ControlBoundingBox(t2, out CTlo, out CThi);

				//BOUNDING BOX IS OK FOR 2D
				foreach (TCurve actCTTemp in CurveG)
				{
					actCTTemp.ControlBoundingBox(t2, out BCTlo, out BCThi);

					if (Utility.DoOverlapOrTouch(CTlo, CThi, BCTlo, BCThi))
					{
						actDouble.IsCrucial = true;        // Mark the element for inserting later   
						actCTTemp.IsCrucial = true;        // Mark the element for inserting later 
					}
				}
			}

			if (CurveF.Count == 0 || CurveG.Count == 0)
				return false;                                                // It's different 

			FNode = CurveF.First;
			do
			{
				if (FNode.Value.IsCrucial)
					FNode = FNode.Next;
				else
				{
					TNode = FNode.Next;
					CurveF.Remove(FNode);
					FNode = TNode;
				}

			} while (FNode != null);

			GNode = CurveG.First;
			do
			{
				if (GNode.Value.IsCrucial)
					GNode = GNode.Next;
				else
				{
					TNode = GNode.Next;
					CurveG.Remove(GNode);
					GNode = TNode;
				}

			} while (GNode != null);

			return true;       // It's equal

			#endregion
		}

		/// <summary>
		/// Does intersect with other curve.
		/// </summary>
		/// <param name="C2">Curve to intersect with.</param>
		public Point3D[] IntersectWith(ICurve C2)
		{
			return Intersection(this, C2);
		}

		/// <summary>
		/// Finds stationary solution of the minimum distance between two curves.
		/// </summary>
		/// <param name="F">Curve.</param>
		/// <param name="G">Curve.</param>
		/// <param name="tol">Precision tolerance.</param>
		/// <param name="u">In/Out parameter. In input it contains the initial guess for the first curve. In output it contains local optimum result for the first curve.</param>
		/// <param name="s">In/Out parameter. In input it contains the initial guess for the second curve. In output it contains local optimum result for the second curve.</param>
		/// <param name="distance">Distance between the two points on the curves.</param>
		/// <returns>False if unsuccessful.</returns>
		public static bool MinimumDistance(Curve F, Curve G, double tol, ref double u, ref double s, out double distance)
		{
			double u1, s1;

			bool Fclosed = F.IsClosed;
			var dom1 = F.Domain;
			double u0 = dom1.Low, u3 = dom1.High;
			bool Gclosed = G.IsClosed;
			var dom2 = G.Domain;
			double s0 = dom2.Low, s3 = dom2.High;

			int i = 0;

			distance = 0;

			// i starts at 0 and the test is post-increment, so at most 33 passes run.
			do
			{
				Vector3D[] der1 = F.Evaluate(u, 2);
				Point3D P = der1[0]; var F1 = der1[1]; var F2 = der1[2];

				Vector3D[] der2 = G.Evaluate(s, 2);
				Point3D Q = der2[0]; var G1 = der2[1]; var G2 = der2[2];

				var S = new Vector3D(P, Q);
				var T = new Vector3D(Q, P);

				// Newton step on the stationary conditions (P-Q)·F' = 0 and (Q-P)·G' = 0 of the
				// squared distance. Any count other than 2 from Solve2x2 ends the search with
				// false.
				if (Utility.Solve2x2(G2 * S + G1 * G1, -(G1 * F1), -(F1 * G1), F2 * T + F1 * F1, -(G1 * S), -(F1 * T), out double ds, out double du, out double d) != 2)
					return false;

				u1 = u + du;
				s1 = s + ds;

				// On a closed curve the parameter wraps instead of leaving the domain, e.g. domain
				// [0, 1] and u1 = -0.1 gives 0.9.
				if (Fclosed)
				{
					if (u1 < u0)
						u1 = u3 - (u0 - u1);
					else if (u1 > u3)
						u1 = u0 + u1 - u3;
				}

				if (Gclosed)
				{
					if (s1 < s0)
						s1 = s3 - (s0 - s1);
					else if (s1 > s3)
						s1 = s0 + s1 - s3;
				}

				// Convergence is measured by how far the points move in space, not the parameters,
				// so tol is a length.
				if (F.PointAt(u).DistanceTo(F.PointAt(u1)) < tol && G.PointAt(s).DistanceTo(G.PointAt(s1)) < tol)
				{
					distance = T.Length;
					return true;
				}

				u = u1;
				s = s1;

				distance = T.Length;

			} while (i++ < 32);

			return false;

		}

		private static double tangentLength(double t, TPair pair)
		{
			return pair.un.tangentLength(t);
		}

		// Define the integrand function for integrating the tangent
		private double tangentLength(double t)
		{
			return this.Evaluate(t, 1)[1].Length;
		}

		// Compute the length of a NURBS curve
		internal double length()
		{
			int i;
			double length;

			const int acc = 55;
			const double tol = 1.0e-6;

			// The multipliers are computed once and reused by every later call.
			if (_gaussMult == null)
			{
				_gaussMult = new double[acc];
				ComputeGaussMultipliers(_gaussMult);
			}

			TPair pair = new TPair(this);

			length = 0;

			// Span i runs from _knots[i] to _knots[i + 1]; zero-length spans from repeated knots
			// add no length and are skipped.
			for (i = degree; i < Pw.Length; i++)
			{               /* piecewise Gauss integration */
				if (_knots[i] < _knots[i + 1])
				{
					pair.u = i;
					double dummy;
					length += Integrate(tangentLength, pair, _knots[i], _knots[i + 1], tol, _gaussMult, out dummy);
				}
			}

			return length;
		}

		/// <summary>
		/// Adaptive Gauss-type quadrature of eval over [low, high]. Weights are read from index N
		/// downward, while the low entries of gMult are overwritten as scratch for sampled values.
		/// Each call therefore modifies the caller's array.
		/// </summary>
		private double Integrate(IntegrateEvaluator eval, TPair pair, double low, double high, double tol, double[] gMult, out double accH)
		{
			int n;
			int k;

			const double tolFactor = 10.0;

			int N = gMult.Length - 1;

			double mid = 0.5 * (high - low);   // Half distance between limits

			double G2 = 2.0 * gMult[N];
			double h = mid * gMult[N];

			double u;

			gMult[0] = 0.5 * eval(low, pair);
			gMult[3] = 0.5 * eval(high, pair);

			gMult[2] = eval(low + h, pair);
			gMult[4] = eval(high - h, pair);
			gMult[1] = eval(low + mid, pair);

			// ga is half the sum of the magnitudes of the first five samples. It scales both error
			// limits, so the tolerance is relative to the size of the integrand.
			double ga = 0.5 * (Math.Abs(gMult[0]) + Math.Abs(gMult[1]) + Math.Abs(gMult[2]) + Math.Abs(gMult[3]) + Math.Abs(gMult[4]));

			// the sum of all functionvalues in this subinterval
			gMult[0] += gMult[3];
			gMult[2] += gMult[4];
			double thisSum = gMult[0] + gMult[1] + gMult[2];         // Gaussian sum at this level
			double G = gMult[0] * gMult[N - 1] + gMult[1] * gMult[N - 2] + gMult[2] * gMult[N - 3];

			// With tol 1e-6, the change between Gauss sums may reach ga·1e-3 while the sum
			// difference must stay under ga·1e-6.
			double GADE = ga * Math.Sqrt(tol);
			ga = ga * tol;

			double nsum = 0.25;
			double err;
			n = 2;
			k = N - 5;
			do
			{
				double sumOld = G;
				double thisSumOld = thisSum;
				h = mid * gMult[k + 1];
				u = 0;
				G = gMult[0] * gMult[k];

				for (int p = 1; p <= n; p++)
				{
					h += u;
					u += G2 * (mid - h);

					double g = eval(low + h, pair) + eval(high - h, pair);

					thisSum += g;
					G += gMult[p] * gMult[k - p] + g * gMult[k - p - n];
					gMult[p + n] = g;     // store the corresponding control value for subsequent steps
				}

				G2 = 2.0 * gMult[k + 1];

				accH = tolFactor * n * Math.Abs(G - sumOld);
				nsum *= 0.25;
				err = nsum * Math.Abs(thisSum - 2.0 * thisSumOld);

				// Each level doubles the number of new sample pairs. Refinement stops once k drops
				// to 4n or below, whether or not the tolerance was met.
				n *= 2;
				k -= (n + 2);

				if (!(accH > GADE || err > ga)) break;   // error is in tolerance -> break the loop

			} while (k > (n * 4));

			// The sums were built over half-widths, so scaling by the full interval length gives
			// the integral.
			G = G * (high - low);
			if (accH > GADE || err > ga)
				accH = accH * -Math.Abs((high - low)); // a negative value signals that the tolerance was not reached
			else
				accH = ga * Math.Abs((high - low));

			return G;

		}

		#endregion

		#region NURBS curve projection analytic method
		// Project on NURBS curve using Newton method in analytical way
		internal bool ProjectOnNURBS(Point3D pt, ref double u, bool constrained, out Vector3D fvec, out Vector3D blas)
		{
			// Newton iteration on f(u) = C'(u)·(C(u) - pt), whose root is the foot of the
			// perpendicular from pt; f' = C''·(C - pt) + C'·C'. Closed curves (npi) always wrap.
			// Otherwise constrained = true lets u leave the domain and false clamps it.
			double low = Domain.Low;
			double high = Domain.High;
			double u1;
			double tLength;

			int i = 0;

			do
			{
				Vector3D[] der = Evaluate(u, 2);
				Point3D P = der[0];
				blas = der[1];
				Vector3D D2P = der[2];

				fvec = new Vector3D(pt, P);
				double tempV = blas * fvec;

				tLength = D2P * fvec + blas * blas;

				u1 = u - tempV / tLength;

				if (npi)
				{
					if (u1 < low)
						u1 = high - (low - u1);
					else if (u1 > high)
						u1 = low + u1 - high;
				}
				else if (!constrained)
				{
					if (u1 < low)
						u1 = low;
					else if (u1 > high)
						u1 = high;
				}

				// Only exact equality stops early; otherwise up to nine steps are taken.
				if (u == u1)
					break;

				u = u1;

			} while (i++ < 8);

			// A zero denominator with a zero numerator yields NaN, which is reported as failure.
			if (double.IsNaN(u)) return false;

			// result testing
			{
				// The loop's fvec belongs to the previous u, so the offset is recomputed at the
				// final parameter.
				Point3D S = this.PointAt(u);
				fvec = new Vector3D(pt, S);

				return true;
			}
		}

		/// <summary>
		/// Accepts the point when it lies within coincTol of the curve, or when the offset is
		/// perpendicular to the tangent within a cosine of 1e-5. A zero tangent fails the second
		/// test.
		/// </summary>
		private bool IsIntersectionPoint(double coincTol, Vector3D fvec, Vector3D blas)
		{
			if (fvec.Length < coincTol)
				return true;

			// Vector3D is a reference type here (it is assigned null elsewhere), so the caller's
			// fvec and blas come back normalized.
			fvec.Normalize();

			if (blas.Normalize())
				if (Math.Abs(blas * fvec) < 1.0e-5)
					return true;

			return false;
		}

		/// <summary>
		/// Finds point projection on curve.
		/// </summary>
		/// <param name="point">Target point.</param>
		/// <param name="t">Parameter of point on curve. If point is not projectable on curve, t parameter is internally set to 0.</param>
		public void ClosestPointTo(Point3D point, out double t)
		{
			var dom = Domain;
			t = dom.Low;

			// project on NURBS curve  
			var tol = ControlBoundingBox().Diagonal * 1e-06;
			if (tol < 1e-12)
				tol = 1e-12;

			var pieces = SplitAtDiscontinuities(false);

			List<double> candidates = new List<double>();

			foreach (var subCurve in pieces)
			{
				Curve c1 = (Curve)subCurve;

				c1.Project(point, tol, false, false, out t);

				var d1 = Point3D.DistanceSquared(point, PointAt(t));
				var d2 = Point3D.DistanceSquared(point, c1.EndPoint);

				// check end point
				if (d2 < d1)
				{
					if (Point3D.DistanceSquared(point, c1.StartPoint) <= d2)
						candidates.Add(c1.Domain.Low);
					else
						candidates.Add(c1.Domain.High);
				}
				else if (Point3D.DistanceSquared(point, c1.StartPoint) <= d1)
					candidates.Add(c1.Domain.Low);
				else
					candidates.Add(t);
			}

			// find closest point
			var minDist = double.MaxValue;

			foreach (var u in candidates)
			{
				var dist = Point3D.DistanceSquared(point, PointAt(u));
				if (dist < minDist)
				{
					minDist = dist;
					t = u;
				}
			}
		}

		/// <summary>
		/// Finds point projections on curve.
		/// </summary>
		/// <param name="point">Target point.</param>
		/// <param name="t">Parameter of point on curve. Returned false if point is not projectable on curve.</param>
		public bool Project(Point3D point, out double t)
		{
			return Project(point, true, out t);
		}

		internal bool Project(Point3D pt, bool constrained, out double t)
		{
			var tol = ControlBoundingBox().Diagonal * 1e-06;

			if (tol < 1e-12)
				tol = 1e-12;

			return Project(pt, tol, constrained, out t);
		}

		// Project on NURBS curve to recover one (desired) intersection point
		public bool Project(Point3D P, double coincTol, bool allowOutside, double prevU, out double u)
		{

			// prevU serves as a warm start; the full search runs when that result is not accepted.
			Vector3D fvec = null;
			Vector3D blas = null;
			u = prevU;

			if (ProjectOnNURBS(P, ref u, allowOutside, out fvec, out blas))
			{
				if (IsIntersectionPoint(coincTol, fvec, blas))
					return true;
			}

			return Project(P, coincTol, allowOutside, out u);
		}

		internal override void geometricAttributesChange()
		{
			// The flag is cleared first because npi and npj are both rebuilt below.
			geometricalAttributesDirty = false;

			if (IsLine)
			{
				npi = false;
			}
			else
			{
				var tol = ControlBoundingBox().Diagonal * 1e-09;

				npi = true;
				// npi marks a closed curve: first and last control points lie within 1e-9 of the
				// box diagonal. Lines are never treated as closed.
				if (Point3D.Distance(Pw[0].Euclid, Pw[GetNumberOfControlPoints() - 1].Euclid) > tol)
					npi = false;

				if (npi)
					seam = new Point(Pw[0].Euclid);
			}

			// calculate isRational
			npj = false;
			for (int i = 0; i < GetNumberOfControlPoints(); i++)
			{
				// Weights within 1e-6 of 1 count as 1, so such curves take the non-rational
				// evaluation path.
				if (Math.Abs(Pw[i].W - 1.0) > 1e-06)
				{
					npj = true;
					return;
				}
			}
		}

		// Project on NURBS curve, to recover one (desired) intersection point
		public virtual bool Project(Point3D P, double coincTol, bool allowOutside, out double u)
		{
			return Project(P, coincTol, allowOutside, true, out u);
		}

		internal bool Project(Point3D P, double coincTol, bool allowOutside, bool onlyThisSpan, out double u)
		{
			if (lastProjection == LastProjection.None)
				FindLastProjectionType();

			Interval dom = Domain;
			u = dom.Low;

			Vector3D fvec = null;
			Vector3D blas = null;
			bool ret = false;

			switch (lastProjection)
			{
				case LastProjection.Line:
					// Lines start Newton at the middle of the domain; one start is enough on a
					// line.
					u = Domain.Low + Domain.Length / 2;

					if (ProjectOnNURBS(P, ref u, false, out fvec, out blas) && onlyThisSpan)
					{
						ret = IsIntersectionPoint(coincTol, fvec, blas);

						if (!ret && allowOutside)
						{
							u = Domain.Low + Domain.Length / 2;
							ProjectOnNURBS(P, ref u, true, out fvec, out blas);

							// check if it is coincident
							ret = IsIntersectionPoint(coincTol, fvec, blas);
						}
					}
					break;

				case LastProjection.Bezier:
				case LastProjection.NURBS:
					{
						// decompose curve in bezier curves
						if (npk == null)
							npk = this.Decompose();

						double tempD = double.MaxValue;
						double tempU = 0;
						int numCurve = npk.Length;

						int j;
						for (j = 0; j < numCurve; j++)
						{
							var crv = npk[j];

							// Five starts per piece, at 0, 1/4, 1/2, 3/4 and 1 of its domain; the
							// closest accepted result is kept.
							for (int i = 0; i < 5; i++)
							{
								dom = crv.Domain;
								u = dom.Low + (double)i * dom.Length / 4;

								if (crv.ProjectOnNURBS(P, ref u, false, out Vector3D x, out Vector3D dx))
								{
									double temp;
									temp = x.LengthSquared;

									if ((temp < tempD) && (!onlyThisSpan || IsIntersectionPoint(coincTol, x, dx)))
									{
										tempD = temp;
										tempU = u;
										fvec = x;
										blas = dx;
									}
								}
							}
						}

						// one solution has been found
						if (fvec != null)
						{
							u = tempU;

							if (onlyThisSpan)
								ret = IsIntersectionPoint(coincTol, fvec, blas);
						}

						// try again on the first/last curve with constrained false
						if (!ret && allowOutside)
						{
							Curve c;

							c = npk[0];
							for (j = 0; j < 5; j++)
							{
								dom = c.Domain;
								u = dom.Low + (double)j * dom.Length / 4;

								if (c.ProjectOnNURBS(P, ref u, true, out Vector3D x, out Vector3D dx))
								{
									double temp = x.LengthSquared;
									if (u > dom.High) temp = double.MaxValue;
									if ((temp < tempD) && IsIntersectionPoint(coincTol, x, dx))
									{
										tempD = temp;
										tempU = u;
										fvec = x;
										blas = dx;
									}
								}
							}

							c = npk[numCurve - 1];
							for (j = 0; j < 5; j++)
							{
								dom = c.Domain;
								u = dom.Low + (double)j * dom.Length / 4;

								if (c.ProjectOnNURBS(P, ref u, true, out Vector3D x, out Vector3D dx))
								{
									double temp = x.LengthSquared;
									if (u < dom.Low) temp = double.MaxValue;
									if ((temp < tempD) && IsIntersectionPoint(coincTol, x, dx))
									{
										tempD = temp;
										tempU = u;
										fvec = x;
										blas = dx;
									}
								}
							}
						}

						if (fvec != null)
						{
							u = tempU;
							if (onlyThisSpan)
								ret = IsIntersectionPoint(coincTol, fvec, blas);
						}
						break;
					}
			}

			if (!ret && onlyThisSpan) u = Domain.Low;

			return ret;
		}

		/// <summary>
		/// Projects the curve on the target plane.
		/// </summary>
		/// <param name="plane">Plane.</param>
		/// <returns>Projected NURBS curve.</returns>
		public Curve ProjectOn(Plane plane)
		{
			int i;
			double tempW;
			Curve curve = (Curve)this.Clone();
			Point3D output;

			for (i = 0; i < GetNumberOfControlPoints(); i++)
			{
				var v = Pw[i];

				// Projection onto a plane is affine, so moving each control point and keeping its
				// weight gives exactly the projected curve.
				plane.Project(v.Euclid, out double r, out double s);
				output = plane.PointAt(r, s);

				tempW = v.W;
				// Pw stores homogeneous coordinates, hence the multiplication by the weight.
				curve.Pw[i] = new Point4D(output.X * tempW, output.Y * tempW,
					output.Z * tempW, tempW);
			}

			return curve;
		}

		/// <summary>
		/// Determines nearest point on curve.
		/// </summary>
		/// <param name="point">Target point.</param>
		/// <param name="t">Parameter of point on curve.</param>
		/// <returns>Returns false if unsuccessful.</returns>
		internal bool NearestPoint(Point3D point, bool allowOutside, out double t)
		{
			var tol = ControlBoundingBox().Diagonal * 1e-06;

			if (tol < 1e-12)
				tol = 1e-12;

			if (lastProjection == LastProjection.None)
				FindLastProjectionType();

			Interval dom = Domain;
			int j, k;
			double temp, tempD, tempU;
			Vector3D fvec, blas;
			Vector3D bestFvec = null, bestBlas = null;

			t = dom.Low;

			bool ret = false;

			tempD = double.MaxValue;
			tempU = 0;

			switch (lastProjection)
			{
				case LastProjection.Line:
					ret = Project(point, tol, allowOutside, out t);
					break;
				case LastProjection.Bezier:
				case LastProjection.NURBS:
					{
						// decompose curve in bezier curves
						if (npk == null)
							npk = this.Decompose();

						int numCurve = npk.Length;

						for (j = 0; j < numCurve; j++)
						{
							Curve crv = npk[j];
							bool endPiece = j == 0 || j == numCurve - 1;

							for (k = 0; k < 5; k++)
							{
								dom = crv.Domain;
								t = dom.Low + (double)k * dom.Length / 4;

								temp = double.MaxValue;
								if (crv.ProjectOnNURBS(point, ref t, false, out fvec, out blas))
								{
									temp = fvec.LengthSquared;

									if (temp < tempD && IsIntersectionPoint(tol, fvec, blas))
									{
										tempD = temp;
										tempU = t;
										bestFvec = fvec;
										bestBlas = blas;
									}

									// On the first and last piece, Newton continues unclamped from
									// the clamped result to find a foot beyond the curve end.
									if (allowOutside && endPiece && crv.ProjectOnNURBS(point, ref t, true, out fvec, out blas))
									{
										temp = fvec.LengthSquared;
										if (temp < tempD && IsIntersectionPoint(tol, fvec, blas))
										{
											tempD = temp;
											tempU = t;
											bestFvec = fvec;
											bestBlas = blas;
										}
									}
								}
							}
						}

						if (bestFvec != null)
						{
							t = tempU;
							ret = IsIntersectionPoint(tol, bestFvec, bestBlas);
						}

						break;
					}
			}

			if (!ret)
				t = Domain.Low;

			return ret;
		}

		// Sample numApp points in each knot interval
		private Stack<PointU> ApproxPoints(int numApp)
		{
			// Takes numApp samples per non-empty span plus the domain end, e.g. numApp 2 on span
			// [0, 1] samples 0 and 0.5. Being a stack, the points pop in reverse order.
			Point3D t;

			int i, j;
			double H;
			double B, C;
			int intervalCount = _knots.Length;

			var v = new Stack<PointU>();

			for (i = 0; i < intervalCount - 1; i++)
			{
				B = _knots[i];
				C = _knots[i + 1];

				if (B != C)
					for (j = 0; j < numApp; j++)
					{
						H = B + (j * (C - B) / numApp);
						t = Evaluate(H);
						v.Push(new PointU(t.X, t.Y, t.Z, H));
					}
			}

			t = Evaluate(Domain.High);
			v.Push(new PointU(t.X, t.Y, t.Z, Domain.High));

			return v;
		}

		private void FindLastProjectionType()
		{
			if (IsLine)
			{
				lastProjection = LastProjection.Line;
				return;
			}

			// Non-line curves of degree above 1 whose speed varies by at most a factor of 2 are
			// classed Bezier; everything else is NURBS.
			if (degree != 1)
			{
				if (!HasIntervalWithAdequateDeltaValueComparisonForChord())
				{
					lastProjection = LastProjection.Bezier;
					return;
				}
			}
			lastProjection = LastProjection.NURBS;
		}

		// Criterion which decides the type of function for projection
		private bool HasIntervalWithAdequateDeltaValueComparisonForChord()
		{
			double min;
			int divideFactor = 2;
			double maxDivide = 2.0;

			MinMaxEvalChord(divideFactor, out min);

			return (min > maxDivide);
		}

		private void MinMaxEvalChord(int numApp, out double min)
		{
			int i, j;
			double H;
			double B, C;
			int intervalCount = _knots.Length;
			double locMin = double.MaxValue;
			double locMax = double.MinValue;

			for (i = 0; i < intervalCount - 1; i++)
			{
				B = _knots[i];
				C = _knots[i + 1];
				if (B != C)
				{
					for (j = 0; j < numApp; j++)
					{
						H = B + (j * (C - B) / numApp);
						MinMaxEval(H, ref locMin, ref locMax);
					}
				}
			}
			MinMaxEval(Domain.High, ref locMin, ref locMax);
			// Ratio of the largest to the smallest sampled speed, e.g. speeds from 1 to 3 give 3.
			// A zero speed gives infinity, or NaN if all speeds are zero.
			min = locMax / locMin;
		}

		private void MinMaxEval(double par, ref double locMin, ref double locMax)
		{
			double temp = Evaluate(par, 1)[1].Length;

			if (temp < locMin)
				locMin = temp;

			if (temp > locMax)
				locMax = temp;
		}

		/// <summary>
		/// Calculates the 2D NURBS curve obtained by dropping a 3D curve to a specified plane
		/// </summary>
		/// <param name="pln">Input plane.</param>
		/// <param name="curve">Input 3D NURBS curve.</param>
		/// <returns>Resulting 2D NURBS curve.</returns>
		public static Curve Drop(Plane pln, ICurve curve)
		{
			int i;
			double more;

			Curve coincCurve = curve.GetNurbsForm();
			// The child shares the knot array of coincCurve rather than copying it.
			Curve child = new Curve { degree = coincCurve.degree, _knots = coincCurve._knots, Pw = new Point4D[coincCurve.Pw.Length] };

			for (i = 0; i < coincCurve.Pw.Length; i++)
			{
				var v = coincCurve.Pw[i];
				Point3D e = v.Euclid;

				pln.Project(e, out double r, out double s);

				more = v.W;

				// The plane coordinates (r, s) become x and y with z 0. The weight is kept, so the
				// drop is exact for rational curves too.
				child.Pw[i] = new Point4D(r * more, s * more,
				  0, more);
			}

			// Rebuilds npi and npj for the new control points, since Evaluate relies on them.
			child.geometricAttributesChange();

			return child;
		}

		/// <summary>
		/// Computes the 3D point on the curve by specifying its parameter.
		/// </summary>
		/// <param name="u"> Parameter where we want to evaluate the curve.</param>
		/// <returns> Returns the 3D point at parameter u.</returns>
		public Point3D PointAt(double u)
		{
			return Evaluate(u);
		}

		// Calculate the point on the curve at parameter u
		public Point3D Evaluate(double u)
		{
			if (npj)
				return EvaluateIsRational(u);
			else
				return EvaluateIsNotRational(u);
		}

		private Point3D EvaluateIsRational(double u)
		{
			int i = KnotVectorExtender.FindSpan(_knots, GetKnotsLength(), degree, u);
			var b = KnotVectorExtender.BasisFuns(_knots, i, u, degree);

			// For 4D
			Point4D vala = new Point4D();

			for (int j = 0; j <= degree; j++)
			{
				vala += (b[j] * Pw[i - degree + j]);
			}

			return vala.Euclid;
		}

		private Point3D EvaluateIsNotRational(double u)
		{
			int j;

			int i = KnotVectorExtender.FindSpan(_knots, GetKnotsLength(), degree, u);
			var b = KnotVectorExtender.BasisFuns(_knots, i, u, degree);

			// For 3D
			Point3D vala;
			double valb;
			Point3D point = new Point3D();

			for (j = 0; j <= degree; j++)
			{
				vala = Pw[i - degree + j];
				valb = b[j];

				point.X += valb * vala.X;
				point.Y += valb * vala.Y;
				point.Z += valb * vala.Z;
			}

			return point;
		}

		#endregion

		#region Derivative

		/// <summary>
		/// Calculate the derivative of the 3D point on the curve at parameter u.
		/// </summary>
		/// <param name="u">Parameter where we want to evaluate of the curve.</param>
		/// <param name="d">Number of derivatives to evaluate. (For instance the first and the second d=2).</param>
		/// <returns>Returns the point followed by the derivative vectors; derivatives above the degree of the curve are zero.</returns>
		public Vector3D[] Evaluate(double u, int d)
		{
			if (npj)
				return EvaluateRational(u, d);
			else
				return EvaluateIsNotRational(u, d);
		}

		private Vector3D[] EvaluateRational(double u, int d)
		{
			int k;
			Point3D v;
			Vector3D[] result;

			// derivates holds derivatives of the homogeneous point; entries above the degree stay
			// zero.
			Point4D[] derivates = EvaluateCalculateRational(u, d);
			result = new Vector3D[d + 1];

			for (k = 0; k <= d; k++)
			{
				v = new Point3D(derivates[k].X, derivates[k].Y, derivates[k].Z);
				// Removes the weight-derivative terms: C(k) = (A(k) - sum C(k,i)·w(i)·C(k-i)) / w.
				// This needs result[0..k-1] filled first, hence the increasing k.
				for (int i = 1; i <= k; i++)
					v -= BinomialCoefficient(k, i) * derivates[i].W * result[k - i];

				result[k] = new Vector3D(v.X / derivates[0].W, v.Y / derivates[0].W, v.Z / derivates[0].W);
			}
			return result;
		}

		private Point4D[] EvaluateCalculateRational(double u, int d)
		{
			int i, j;

			Point4D[] result;
			int du = Math.Min(d, degree);

			int span = KnotVectorExtender.FindSpan(_knots, GetKnotsLength(), degree, u);
			var ders = KnotVectorExtender.DersBasisFuns(_knots, span, u, degree, du);

			result = new Point4D[d + 1];
			for (i = 0; i < d + 1; i++)
				result[i] = new Point4D();

			int j0 = span - degree;
			for (i = 0; i <= du; i++)
			{
				result[i] = new Point4D();
				for (j = 0; j <= degree; j++)
					result[i] += (ders[i, j] * Pw[j0 + j]);
			}

			return result;
		}

		private Vector3D[] EvaluateIsNotRational(double u, int d)
		{
			int i, j;

			int du = Math.Min(d, degree);

			Vector3D[] result;
			int span = KnotVectorExtender.FindSpan(_knots, GetKnotsLength(), degree, u);
			var ders = KnotVectorExtender.DersBasisFuns(_knots, span, u, degree, du);

			result = new Vector3D[d + 1];
			for (i = 0; i < d + 1; i++)
				result[i] = new Vector3D();

			int j0 = span - degree;
			for (i = 0; i <= du; i++)
			{
				result[i] = new Vector3D();
				for (j = 0; j <= degree; j++)
				{
					var temp = Pw[j0 + j];
					result[i].X += ders[i, j] * temp.X;
					result[i].Y += ders[i, j] * temp.Y;
					result[i].Z += ders[i, j] * temp.Z;
				}
			}
			return result;
		}

		#endregion

		#region Rational and NotRational Point4D

		// Calculate the homogeneous point on the curve at parameter u
		internal Point4D CPTAt(double u)
		{
			// Returns the weighted point without dividing by W.
			int i;

			Point4D point;

			i = KnotVectorExtender.FindSpan(_knots, GetKnotsLength(), degree, u);

			var b = KnotVectorExtender.BasisFuns(_knots, i, u, degree);
			point = new Point4D();

			for (int j = degree; j >= 0; j--)
				point += (b[j] * Pw[i - degree + j]);

			return point;
		}

		#endregion

		#region Curvature

		/// <summary>
		/// Calculate the curvature of the curve at parameter u .
		/// </summary>
		/// <param name="u"> Parameter where we want to evaluate the curve.</param>
		/// <returns>Returns the curvature (the inverse of the radius of curvature).</returns>
		public double Curvature(double u)
		{
			double curvature;
			Vector3D FD1;

			Vector3D[] der = Evaluate(u, 2);
			FD1 = der[1];
			Vector3D FD2 = der[2];
			Vector3D FD1D2 = Vector3D.Cross(FD1, FD2);

			var len = FD1.Length;

			// |C' × C''| / |C'|^3; for a circle of radius 2 by angle this is 4 / 8 = 0.5. A zero
			// first derivative divides by zero.
			curvature = FD1D2.Length / (len * len * len);
			return curvature;
		}

		internal double shootPerCurve(double t, double coefficient, Vector3D normal, out Vector3D tangent)
		{
			Vector3D T;
			Vector3D[] der = Evaluate(t, 3);
			var d1 = der[1];
			Vector3D F = der[2];
			Vector3D K = der[3];

			var S = Vector3D.Cross(d1, F);
			var n1 = d1.Length;

			var n = n1 * n1 * n1;
			var kappa = S.Length / n;

			T = (Vector3D)S.Clone();
			T.Normalize();

			var sgn = -Math.Sign(T * normal);
			var S1 = Vector3D.Cross(d1, K);
			// Derivative of kappa: (S'·T)/|C'|^3 - 3·kappa·(C'·C'')/|C'|^2, with S' = C' × C'''.
			var kappaD = (n1 * n1 * S1 * T - 3.0 * d1 * F * S * T) / (n * n1 * n1);

			// q scales the tangent, and sgn decides whether the normal side adds to or subtracts
			// from it. The return value is the length of the derivative of q·C', i.e. of q·C'' +
			// q'·C'.
			var q = 1.0 + sgn * kappa * coefficient;

			tangent = q * d1;

			return (q * F + sgn * kappaD * coefficient * d1).Length;
		}

		/// <summary>
		/// Calculate the normal of the curve at parameter t.
		/// </summary>
		/// <param name="u"> Parameter where we want to evaluate the curve. The normal is calculated on the plane where the 1st and 2nd derivative lie. If they are aligned 
		/// the  normal cannot be calculated.</param>
		/// <returns> Returns the normal vector (normalized) the principal normal for the curve.</returns>
		public Vector3D NormalAt(double u)
		{
			NormalAtOpt(u, out Vector3D normal);
			return normal;
		}

		internal bool NormalAtOpt(double u, out Vector3D normal)
		{
			Vector3D[] der = Evaluate(u, 2);
			var d1 = der[1];
			var d2 = der[2];

			// Removing the tangent component from C'' leaves the principal normal direction.
			// Normalize fails when C'' is zero or parallel to C'.
			normal = d2 - d2 * d1 / (d1 * d1) * d1;
			return normal.Normalize();
		}

		#endregion

		#region Tangent

		/// <summary>
		/// Tangent vector calculated numerically at the specified position.
		/// </summary>
		/// <param name="t">Point position normalized to the domain interval of the curve.</param>
		/// <returns>Vector representing the tangent at the specified position.</returns>
		public Vector3D TangentAt(double t)
		{
			EvaluateTangent(t, out Point3D first, out Vector3D tangent);
			return tangent;
		}

		/// <summary>
		/// Evalutes position and tangent calculated numerically at the specified position.
		/// </summary>
		/// <param name="t">Point position normalized to the domain interval of the curve.</param>
		/// <param name="point">Point at the specified position.</param>
		/// <param name="tangent">Vector representing the tangent at the specified position.</param>
		/// <returns>Returns false if unsuccessful.</returns>
		public bool EvaluateTangent(double t, out Point3D point, out Vector3D tangent)
		{
			double sign;
			double h;

			bool result = true;

			Vector3D[] F;

			F = Evaluate(t, 1);
			point = F[0];
			tangent = F[1];

			// Where the first derivative vanishes, C'' gives the direction instead.
			if (!tangent.Normalize())
			{
				F = Evaluate(t, 2);
				point = F[0];
				tangent = F[2];

				result = tangent.Normalize();

				if (result)
				{
					var dom = Domain;
					var bbox = new Interval(dom.Low, dom.High);

					if (bbox.IsIncreasing)
					{
						if (this.Curvature(t, out double u0, out double u1))
						{
							h = 0;
							sign = 0;
							int s = 0;

							if ((t < bbox.t1 && s >= 0) || t == bbox.t0)
							{
								h = u1 - t;
								if (h <= 0 || t + h > bbox.ParameterAt(0.1))
									return result;
							}
							else if ((t > bbox.t0 && s < 0) || t == bbox.t1)
							{
								h = u0 - t;
								if (h >= 0 || t + h < bbox.ParameterAt(0.9))
									return result;
							}

							int positive = 0;
							int negative = 0;
							int n = 3;
							// Probes up to three points toward the nearby parameter, halving h
							// each time. The tangent is reversed only when all three probes run,
							// none shows C'·C'' positive, and at least one shows it negative.
							for (int i = 0; i < n; i++)
							{
								if (t + h == t)
									break;
								F = Evaluate(t + h, 2);
								var sense = F[1] * F[2];
								if (sense > sign)
									break;

								if (sense < sign)
									positive++;
								else
									negative++;

								h *= 0.5;
							}

							if (positive > 0 && n == (positive + negative))
								tangent.Negate();
						}
					}
				}
			}
			return result;
		}

		#endregion

	}
}
