using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// The derivatives of the surface at (u, v) up to order d: result[k, l] is the k-th
		/// derivative along U and the l-th along V, for k + l not above d; result[0, 0] is the
		/// point itself. Rational surfaces are differentiated by The NURBS Book, A3.6 on the
		/// weighted points followed by A4.4.
		/// </summary>
		public Vector3D[,] Evaluate(double u, double v, int d)
		{
			int spanU = KnotVectorExtender.FindSpan(adkd, LastIndexU(), degree, u);
			int spanV = KnotVectorExtender.FindSpan(aejb, LastIndexV(), aejd, v);
			int du = Math.Min(d, degree), dv = Math.Min(d, aejd);
			double[,] nu = KnotVectorExtender.DersBasisFuns(adkd, spanU, u, degree, du);
			double[,] nv = KnotVectorExtender.DersBasisFuns(aejb, spanV, v, aejd, dv);

			// Derivatives of the weighted (homogeneous) surface, A3.6.
			double[,,] a = new double[d + 1, d + 1, 4];
			double[,] temp = new double[aejd + 1, 4];
			for (int k = 0; k <= du; k++)
			{
				for (int s = 0; s <= aejd; s++)
				{
					temp[s, 0] = temp[s, 1] = temp[s, 2] = temp[s, 3] = 0;
					for (int r = 0; r <= degree; r++)
					{
						Point4D p = aejc[spanU - degree + r, spanV - aejd + s];
						temp[s, 0] += nu[k, r] * p.X;
						temp[s, 1] += nu[k, r] * p.Y;
						temp[s, 2] += nu[k, r] * p.Z;
						temp[s, 3] += nu[k, r] * p.W;
					}
				}
				int dd = Math.Min(d - k, dv);
				for (int l = 0; l <= dd; l++)
					for (int s = 0; s <= aejd; s++)
						for (int c = 0; c < 4; c++)
							a[k, l, c] += nv[l, s] * temp[s, c];
			}

			// Rational derivatives from the weighted ones, A4.4.
			Vector3D[,] skl = new Vector3D[d + 1, d + 1];
			for (int k = 0; k <= d; k++)
			{
				for (int l = 0; l <= d - k; l++)
				{
					Vector3D w = new Vector3D(a[k, l, 0], a[k, l, 1], a[k, l, 2]);
					for (int j = 1; j <= l; j++)
						w -= Binomial(l, j) * a[0, j, 3] * skl[k, l - j];
					for (int i = 1; i <= k; i++)
					{
						w -= Binomial(k, i) * a[i, 0, 3] * skl[k - i, l];
						Vector3D w2 = new Vector3D(0, 0, 0);
						for (int j = 1; j <= l; j++)
							w2 += Binomial(l, j) * a[i, j, 3] * skl[k - i, l - j];
						w -= Binomial(k, i) * w2;
					}
					skl[k, l] = w / a[0, 0, 3];
				}
			}
			return skl;
		}

		/// <summary>The unit normal at (u, v): the cross product of the first derivatives.</summary>
		public Vector3D NormalAt(double u, double v)
		{
			Vector3D[,] ders = Evaluate(u, v, 1);
			Vector3D normal = Vector3D.Cross(ders[1, 0], ders[0, 1]);
			normal.Normalize();
			return normal;
		}

		/// <summary>The unit normal at the parameters (uv.X, uv.Y).</summary>
		public Vector3D NormalAt(Point2D uv)
		{
			return NormalAt(uv.X, uv.Y);
		}

		/// <summary>
		/// Finds the parameters (uv.X, uv.Y) of the surface point nearest to p (see the overload
		/// with u and v). True when that point is within tol of p.
		/// </summary>
		public bool PointInversion(Point3D p, double tol, out Point2D uv)
		{
			bool found = PointInversion(p, tol, out double u, out double v);
			uv = new Point2D(u, v);
			return found;
		}

		/// <summary>
		/// Finds the parameters (u, v) of the surface point nearest to p: the nearest point of a
		/// grid over the domain (two samples a control point in each direction, 16 to 32),
		/// refined by Newton steps on the true derivatives (The NURBS Book, 6.1). Steps that
		/// leave the domain are wrapped on a closed direction and clamped on an open one. True
		/// when the point found is within tol of p.
		/// </summary>
		public bool PointInversion(Point3D p, double tol, out double u, out double v)
		{
			Interval domU = DomainU, domV = DomainV;
			int nu = Math.Min(32, Math.Max(16, 2 * CountU())), nv = Math.Min(32, Math.Max(16, 2 * CountV()));
			u = domU.t0;
			v = domV.t0;
			double best = double.MaxValue;
			for (int i = 0; i <= nu; i++)
			{
				double su = domU.t0 + (domU.t1 - domU.t0) * i / nu;
				for (int j = 0; j <= nv; j++)
				{
					double sv = domV.t0 + (domV.t1 - domV.t0) * j / nv;
					double dist = Point3D.DistanceSquared(PointAt(su, sv), p);
					if (dist < best)
					{
						best = dist;
						u = su;
						v = sv;
					}
				}
			}

			RefineInversion(p, ref u, ref v, true);
			return Point3D.Distance(PointAt(u, v), p) <= tol;
		}

		/// <summary>
		/// Newton steps on the true derivatives (The NURBS Book, 6.1) from (u, v) towards the
		/// surface point nearest to p; with fit, steps that leave the domain are wrapped on a
		/// closed direction and clamped on an open one. False when a singular point stopped them.
		/// </summary>
		private bool RefineInversion(Point3D p, ref double u, ref double v, bool fit)
		{
			Interval domU = DomainU, domV = DomainV;
			bool closedU = IsClosedU, closedV = IsClosedV;
			double paramTol = 1e-12 * Math.Max(domU.Length, domV.Length);
			for (int it = 0; it < 50; it++)
			{
				Vector3D[,] s = Evaluate(u, v, 2);
				Vector3D r = s[0, 0] - new Vector3D(p);
				double f = Vector3D.Dot(r, s[1, 0]), g = Vector3D.Dot(r, s[0, 1]);
				double j11 = Vector3D.Dot(s[1, 0], s[1, 0]) + Vector3D.Dot(r, s[2, 0]);
				double j12 = Vector3D.Dot(s[1, 0], s[0, 1]) + Vector3D.Dot(r, s[1, 1]);
				double j22 = Vector3D.Dot(s[0, 1], s[0, 1]) + Vector3D.Dot(r, s[0, 2]);
				double det = j11 * j22 - j12 * j12;
				if (Math.Abs(det) < 1e-300)
					return false;
				double stepU = -(f * j22 - g * j12) / det, stepV = -(j11 * g - j12 * f) / det;
				double nextU = fit ? Fit(u + stepU, domU, closedU) : u + stepU, nextV = fit ? Fit(v + stepV, domV, closedV) : v + stepV;
				double moved = (s[1, 0] * (nextU - u) + s[0, 1] * (nextV - v)).Length;
				u = nextU;
				v = nextV;
				if (moved < 1e-12 || Math.Abs(stepU) + Math.Abs(stepV) < paramTol)
					break;
			}
			return true;
		}

		/// <summary>A parameter brought back into the domain: wrapped when closed, else clamped.</summary>
		private static double Fit(double t, Interval domain, bool closed)
		{
			if (t >= domain.t0 && t <= domain.t1)
				return t;
			if (closed && domain.Length > 0)
			{
				double wrapped = domain.t0 + (t - domain.t0) % domain.Length;
				return wrapped < domain.t0 ? wrapped + domain.Length : wrapped;
			}
			return Math.Max(domain.t0, Math.Min(domain.t1, t));
		}

		/// <summary>The parameters (s, t) of the surface point nearest to point.</summary>
		public void ClosestPointTo(Point3D point, out double s, out double t)
		{
			PointInversion(point, 0, out s, out t);
		}

		/// <summary>The parameters (u, v) of the surface point nearest to point.</summary>
		public void Project(Point3D point, out double u, out double v)
		{
			PointInversion(point, 0, out u, out v);
		}

		/// <summary>The parameters (uv.X, uv.Y) of the surface point nearest to point.</summary>
		public void Project(Point3D point, out Point2D uv)
		{
			PointInversion(point, 0, out uv);
		}

		/// <summary>The point at (u, v), the first derivatives there and the unit normal.</summary>
		public void PointAt(double u, double v, out Point3D point, out Vector3D derivativeU, out Vector3D derivativeV, out Vector3D normal)
		{
			Vector3D[,] ders = Evaluate(u, v, 1);
			point = new Point3D(ders[0, 0].X, ders[0, 0].Y, ders[0, 0].Z);
			derivativeU = ders[1, 0];
			derivativeV = ders[0, 1];
			normal = Vector3D.Cross(derivativeU, derivativeV);
			normal.Normalize();
		}

		/// <summary>The box of the control points grown by offset on every side.</summary>
		public void ControlBoundingBox(double offset, out Point3D min, out Point3D max)
		{
			ControlBoundingBox(out min, out max);
			min = new Point3D(min.X - offset, min.Y - offset, min.Z - offset);
			max = new Point3D(max.X + offset, max.Y + offset, max.Z + offset);
		}

		/// <summary>True when point lies on the surface within tolerance.</summary>
		public bool ContainsPoint(Point3D point, double tolerance)
		{
			return PointInversion(point, tolerance, out double _, out double _);
		}

		/// <summary>True when point lies on the surface within tolerance.</summary>
		public bool IsPointOn(Point3D point, double tolerance)
		{
			return ContainsPoint(point, tolerance);
		}

		/// <summary>
		/// True when the surface closes on itself along U: the first and last rows of control
		/// points (those at the two ends of the U domain) coincide.
		/// </summary>
		public bool IsClosedU
		{
			get
			{
				int last = LastIndexU();
				for (int j = 0; j <= LastIndexV(); j++)
					if (!SamePoint(aejc[0, j], aejc[last, j]))
						return false;
				return true;
			}
		}

		/// <summary>
		/// True when the surface closes on itself along V: the first and last columns of control
		/// points coincide.
		/// </summary>
		public bool IsClosedV
		{
			get
			{
				int last = LastIndexV();
				for (int i = 0; i <= LastIndexU(); i++)
					if (!SamePoint(aejc[i, 0], aejc[i, last]))
						return false;
				return true;
			}
		}

		private static bool SamePoint(Point4D a, Point4D b)
		{
			return Point3D.Distance(a.Euclid, b.Euclid) <= Utility.TOL9 * Math.Max(1.0, Math.Max(a.MaximumCoordinate, b.MaximumCoordinate));
		}

		/// <summary>
		/// Reverses the U direction: the U knots are mirrored in the domain and the rows of
		/// control points taken in the opposite order; the shape stays.
		/// </summary>
		public void ReverseU()
		{
			KnotVectorExtender.Reverse(adkd);
			int last = LastIndexU();
			for (int i = 0; i < (last + 1) / 2; i++)
			{
				for (int j = 0; j <= LastIndexV(); j++)
				{
					Point4D t = aejc[i, j];
					aejc[i, j] = aejc[last - i, j];
					aejc[last - i, j] = t;
				}
			}
		}

		/// <summary>Exchanges the U and V directions: degrees, knots, and the control grid transposed.</summary>
		public void SwapUV()
		{
			int d = degree;
			degree = aejd;
			aejd = d;
			double[] knots = adkd;
			adkd = aejb;
			aejb = knots;
			Point4D[,] swapped = new Point4D[CountV(), CountU()];
			for (int i = 0; i < CountU(); i++)
				for (int j = 0; j < CountV(); j++)
					swapped[j, i] = aejc[i, j];
			aejc = swapped;
		}

		/// <summary>The size of the box of the control points, which holds the surface.</summary>
		internal Size3D Unsafe_GetBoundigBox()
		{
			return GetControlBoxSize();
		}
	}
}
