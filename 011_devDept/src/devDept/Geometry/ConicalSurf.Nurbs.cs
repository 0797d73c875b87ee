using System;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry
{
	public partial class ConicalSurf
	{
		/// <summary>
		/// The cone as a NURBS surface: a full turn in U (rational quadratic, domain 0 to 2π, starting on the
		/// frame's X axis) by a straight line in V over the heights along the axis that the trim curves span.
		/// </summary>
		public void ToNurbs(ICurve[] trimCurves, out Surface nurbs)
		{
			double low = double.MaxValue, high = double.MinValue;
			const int samples = 16;
			foreach (ICurve curve in trimCurves)
			{
				for (int k = 0; k <= samples; k++)
				{
					Point3D p = curve.PointAt(curve.Domain.t0 + (curve.Domain.t1 - curve.Domain.t0) * k / samples);
					double h = new Vector3D(Plane.Origin, p) * Plane.AxisZ;
					low = Math.Min(low, h);
					high = Math.Max(high, h);
				}
			}
			if (low >= high)
			{
				low = 0;
				high = Radius;
			}

			double c = Math.Sqrt(2) / 2;
			double[] cx = { 1, 1, 0, -1, -1, -1, 0, 1, 1 };
			double[] cy = { 0, 1, 1, 1, 0, -1, -1, -1, 0 };
			double[] weights = { 1, c, 1, c, 1, c, 1, c, 1 };
			double[] heights = { low, high };
			double tan = Math.Tan(HalfAngle);

			Point4D[,] controlPoints = new Point4D[9, 2];
			for (int i = 0; i < 9; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					double r = Radius + heights[j] * tan;
					Point3D p = Plane.Origin + Plane.AxisX * (r * cx[i]) + Plane.AxisY * (r * cy[i]) + Plane.AxisZ * heights[j];
					double w = weights[i];
					controlPoints[i, j] = new Point4D(p.X * w, p.Y * w, p.Z * w, w);
				}
			}

			double h2 = Math.PI / 2;
			double[] knotsU = { 0, 0, 0, h2, h2, Math.PI, Math.PI, 3 * h2, 3 * h2, 2 * Math.PI, 2 * Math.PI, 2 * Math.PI };
			double[] knotsV = { low, low, high, high };
			nurbs = new Surface(2, knotsU, 1, knotsV, controlPoints);
		}
	}
}
