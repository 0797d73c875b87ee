using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// The surface offset by <paramref name="amount"/> along its unit normal (negative amounts go to the other
		/// side). The offset is a cubic (or lower, for few samples) surface interpolating the offset points of a grid
		/// of uniform parameters on the domain (The NURBS Book, A9.4); the grid is refined until the offset points
		/// halfway between the grid points lie within <paramref name="tolerance"/> of the result. The knots keep the
		/// domain of this surface.
		/// </summary>
		/// <param name="amount">The offset distance.</param>
		/// <param name="tolerance">The largest distance allowed between the result and the true offset.</param>
		/// <param name="offset">The offset surface.</param>
		public void Offset(double amount, double tolerance, out Surface offset)
		{
			Interval domU = DomainU, domV = DomainV;

			// Each knot span is sampled at least twice, so the grid follows the shape of the base surface.
			int nu = Math.Max(4, 2 * (adkd.Length - 2 * degree - 1) + 2);
			int nv = Math.Max(4, 2 * (aejb.Length - 2 * aejd - 1) + 2);
			const int maxSamples = 129;

			while (true)
			{
				offset = InterpolateOffset(amount, domU, domV, nu, nv);

				if (nu >= maxSamples && nv >= maxSamples)
					return;

				// The deviations are measured at the midpoints of the grid, where the interpolation is loosest.
				double errU = 0, errV = 0;
				for (int i = 0; i < nu - 1; i++)
				{
					double u = domU.t0 + (i + 0.5) / (nu - 1) * domU.Length;
					double uOnGrid = domU.t0 + (double)i / (nu - 1) * domU.Length;
					for (int j = 0; j < nv - 1; j++)
					{
						double v = domV.t0 + (j + 0.5) / (nv - 1) * domV.Length;
						double vOnGrid = domV.t0 + (double)j / (nv - 1) * domV.Length;
						errU = Math.Max(errU, OffsetPointAt(u, vOnGrid, amount, domU, domV).DistanceTo(offset.PointAt(u, vOnGrid)));
						errV = Math.Max(errV, OffsetPointAt(uOnGrid, v, amount, domU, domV).DistanceTo(offset.PointAt(uOnGrid, v)));
						double err = OffsetPointAt(u, v, amount, domU, domV).DistanceTo(offset.PointAt(u, v));
						errU = Math.Max(errU, err);
						errV = Math.Max(errV, err);
					}
				}

				if (errU <= tolerance && errV <= tolerance)
					return;

				if ((errU > tolerance || nv >= maxSamples) && nu < maxSamples)
					nu = 2 * nu - 1;
				if ((errV > tolerance || nu >= maxSamples) && nv < maxSamples)
					nv = 2 * nv - 1;
			}
		}

		/// <summary>
		/// The surface interpolating the offset points of an <paramref name="nu"/> by <paramref name="nv"/> grid of
		/// uniform parameters: the rows are interpolated along u, then their control points along v.
		/// </summary>
		private Surface InterpolateOffset(double amount, Interval domU, Interval domV, int nu, int nv)
		{
			int degU = Math.Min(3, nu - 1);
			int degV = Math.Min(3, nv - 1);

			double[] uk = new double[nu];
			for (int i = 0; i < nu; i++)
				uk[i] = (double)i / (nu - 1);
			double[] vl = new double[nv];
			for (int j = 0; j < nv; j++)
				vl[j] = (double)j / (nv - 1);

			double[] knotU = new double[nu + degU + 1];
			NurbsBase.AveragedKnots(uk, degU, ref knotU);
			double[] knotV = new double[nv + degV + 1];
			NurbsBase.AveragedKnots(vl, degV, ref knotV);

			// Control points of the rows interpolated along u, one row per v sample.
			Point3D[,] rows = new Point3D[nu, nv];
			Point3D[] q = new Point3D[nu];
			for (int j = 0; j < nv; j++)
			{
				double v = domV.t0 + vl[j] * domV.Length;
				for (int i = 0; i < nu; i++)
					q[i] = OffsetPointAt(domU.t0 + uk[i] * domU.Length, v, amount, domU, domV);

				Point4D[] cp = Curve.InterpolatePoints(q, uk, knotU, degU).ControlPoints;
				for (int i = 0; i < nu; i++)
					rows[i, j] = new Point3D(cp[i].X, cp[i].Y, cp[i].Z);
			}

			Point4D[,] controlPoints = new Point4D[nu, nv];
			Point3D[] r = new Point3D[nv];
			for (int i = 0; i < nu; i++)
			{
				for (int j = 0; j < nv; j++)
					r[j] = rows[i, j];

				Point4D[] cp = Curve.InterpolatePoints(r, vl, knotV, degV).ControlPoints;
				for (int j = 0; j < nv; j++)
					controlPoints[i, j] = new Point4D(cp[j].X, cp[j].Y, cp[j].Z);
			}

			// The knots are mapped back onto the domain of this surface.
			for (int k = 0; k < knotU.Length; k++)
				knotU[k] = domU.t0 + knotU[k] * domU.Length;
			for (int k = 0; k < knotV.Length; k++)
				knotV[k] = domV.t0 + knotV[k] * domV.Length;

			return new Surface(degU, knotU, degV, knotV, controlPoints);
		}

		/// <summary>
		/// The point at (u, v) moved by <paramref name="amount"/> along the unit normal. Where the normal is not
		/// defined (a pole or an apex, where a first derivative vanishes), the normal of a point a little nearer
		/// the middle of the domain is used.
		/// </summary>
		private Point3D OffsetPointAt(double u, double v, double amount, Interval domU, Interval domV)
		{
			Vector3D[,] ders = Evaluate(u, v, 1);
			Vector3D normal = Vector3D.Cross(ders[1, 0], ders[0, 1]);
			Point3D point = new Point3D(ders[0, 0].X, ders[0, 0].Y, ders[0, 0].Z);

			// The cross product is compared with the size of the derivatives, so a derivative that vanishes up to
			// round-off counts as vanishing.
			double size = ders[1, 0].Length + ders[0, 1].Length;
			for (int k = 1; k <= 4 && normal.Length <= 1e-9 * size * size; k++)
			{
				double f = Math.Pow(10, -8 + k);
				double un = u + (domU.Mid - u) * f;
				double vn = v + (domV.Mid - v) * f;
				Vector3D[,] near = Evaluate(un, vn, 1);
				normal = Vector3D.Cross(near[1, 0], near[0, 1]);
			}

			normal.Normalize();
			return point + normal * amount;
		}
	}
}
