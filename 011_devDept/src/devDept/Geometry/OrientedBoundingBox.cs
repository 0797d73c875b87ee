using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// A box around points along their principal directions: the eigenvectors of the covariance of the
	/// points, with the box corner at Origin and the edge lengths in Size.
	/// </summary>
	public class OrientedBoundingBox
	{
		/// <summary>The corner of the box with the smallest coordinates along the three axes.</summary>
		public Point3D Origin;

		public Vector3D AxisX, AxisY, AxisZ;

		/// <summary>The edge lengths along AxisX, AxisY and AxisZ.</summary>
		public Size3D Size;

		/// <summary>True when the box no longer fits the geometry it was made from and must be made again.</summary>
		public bool ShouldComputeBox { get; set; }

		public OrientedBoundingBox(IList<Point2D> points)
		{
			int n = points.Count;
			double cx = 0, cy = 0, cz = 0;
			foreach (Point2D p in points)
			{
				cx += p.X;
				cy += p.Y;
				cz += Z(p);
			}
			cx /= n;
			cy /= n;
			cz /= n;

			double[,] a = new double[3, 3];
			foreach (Point2D p in points)
			{
				double[] d = { p.X - cx, p.Y - cy, Z(p) - cz };
				for (int i = 0; i < 3; i++)
					for (int j = 0; j < 3; j++)
						a[i, j] += d[i] * d[j];
			}
			double[,] v = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
			VolumeProperties.Jacobi(a, v);

			AxisX = new Vector3D(v[0, 0], v[1, 0], v[2, 0]);
			AxisY = new Vector3D(v[0, 1], v[1, 1], v[2, 1]);
			AxisX.Normalize();
			AxisY.Normalize();
			AxisZ = Vector3D.Cross(AxisX, AxisY);

			double[] min = { double.MaxValue, double.MaxValue, double.MaxValue };
			double[] max = { double.MinValue, double.MinValue, double.MinValue };
			Vector3D[] axes = { AxisX, AxisY, AxisZ };
			foreach (Point2D p in points)
			{
				for (int k = 0; k < 3; k++)
				{
					double t = p.X * axes[k].X + p.Y * axes[k].Y + Z(p) * axes[k].Z;
					min[k] = Math.Min(min[k], t);
					max[k] = Math.Max(max[k], t);
				}
			}

			Origin = new Point3D(0, 0, 0) + AxisX * min[0] + AxisY * min[1] + AxisZ * min[2];
			Size = new Size3D(max[0] - min[0], max[1] - min[1], max[2] - min[2]);
		}

		private static double Z(Point2D p)
		{
			return p is Point3D p3 ? p3.Z : 0;
		}
	}
}
