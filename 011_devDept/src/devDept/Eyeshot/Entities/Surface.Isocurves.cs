using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// True when the surface is closed along U and curve runs on its seam, the isocurve at the
		/// start of the U domain: five points of the curve lie within tolerance of it (a tolerance
		/// of zero takes 1e-6 of the control box diagonal).
		/// </summary>
		public bool IsOnSeamU(ICurve curve, double tolerance = 0.0)
		{
			return IsClosedU && LiesOnCurve(curve, IsocurveV(DomainU.t0), tolerance);
		}

		/// <summary>
		/// True when the surface is closed along V and curve runs on its seam, the isocurve at the
		/// start of the V domain (see <see cref="IsOnSeamU"/>).
		/// </summary>
		public bool IsOnSeamV(ICurve curve, double tolerance = 0.0)
		{
			return IsClosedV && LiesOnCurve(curve, IsocurveU(DomainV.t0), tolerance);
		}

		private bool LiesOnCurve(ICurve curve, Curve seam, double tolerance)
		{
			if (tolerance <= 0)
				tolerance = GetControlBoxSize().Diagonal * 1e-6;
			Interval domain = curve.Domain;
			for (int i = 0; i <= 4; i++)
			{
				Point3D point = curve.PointAt(domain.t0 + domain.Length * i / 4);
				seam.ClosestPointTo(point, out double t);
				if (Point3D.Distance(seam.PointAt(t), point) > tolerance)
					return false;
			}
			return true;
		}

		/// <summary>
		/// The curve of the surface at the fixed V value v, running along U: its control points
		/// are the rows of control points combined, in weighted form, by the V basis at v.
		/// </summary>
		public Curve IsocurveU(double v)
		{
			int spanV = KnotVectorExtender.FindSpan(aejb, LastIndexV(), aejd, v);
			double[] nv = KnotVectorExtender.BasisFuns(aejb, spanV, v, aejd);
			Point4D[] controlPoints = new Point4D[CountU()];
			for (int i = 0; i < controlPoints.Length; i++)
			{
				double x = 0, y = 0, z = 0, w = 0;
				for (int l = 0; l <= aejd; l++)
				{
					Point4D p = aejc[i, spanV - aejd + l];
					x += nv[l] * p.X;
					y += nv[l] * p.Y;
					z += nv[l] * p.Z;
					w += nv[l] * p.W;
				}
				controlPoints[i] = new Point4D(x, y, z, w);
			}
			return new Curve(degree, (double[])adkd.Clone(), controlPoints);
		}

		/// <summary>
		/// The curve of the surface at the fixed U value u, running along V (see
		/// <see cref="IsocurveU"/>).
		/// </summary>
		public Curve IsocurveV(double u)
		{
			int spanU = KnotVectorExtender.FindSpan(adkd, LastIndexU(), degree, u);
			double[] nu = KnotVectorExtender.BasisFuns(adkd, spanU, u, degree);
			Point4D[] controlPoints = new Point4D[CountV()];
			for (int j = 0; j < controlPoints.Length; j++)
			{
				double x = 0, y = 0, z = 0, w = 0;
				for (int k = 0; k <= degree; k++)
				{
					Point4D p = aejc[spanU - degree + k, j];
					x += nu[k] * p.X;
					y += nu[k] * p.Y;
					z += nu[k] * p.Z;
					w += nu[k] * p.W;
				}
				controlPoints[j] = new Point4D(x, y, z, w);
			}
			return new Curve(aejd, (double[])aejb.Clone(), controlPoints);
		}

		/// <summary>The size of the box of the control points of the NURBS forms of curves.</summary>
		public static Size3D GetBoundingBoxSize(IList<ICurve> curves)
		{
			Curve.GetBoundingBox(curves, out Point3D min, out Point3D max);
			return new Size3D(min, max);
		}

		/// <summary>The size of the box of the curves (<see cref="GetBoundingBoxSize"/>).</summary>
		internal static Size3D aews(IList<ICurve> curves)
		{
			return GetBoundingBoxSize(curves);
		}
	}
}
