using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// A box around points along their principal directions: the eigenvectors of the covariance of the
	/// points, with the box corner at Origin and the edge lengths in Size.
	/// </summary>
	public class OrientedBoundingBox : OrientedBoundingRect
	{
		public Vector3D AxisZ;

		/// <summary>
		/// A box from its corner and its sizes along the X, Y and Z axes.
		/// </summary>
		public OrientedBoundingBox(Point3D origin, double sizeX, double sizeY, double sizeZ) : base(origin, sizeX, sizeY)
		{
			AxisZ = Vector3D.AxisZ;
			Size = new Size3D(sizeX, sizeY, sizeZ);
		}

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

		internal override Point3D[] GetCorners()
		{
			Point3D[] corners = new Point3D[8];
			for (int i = 0; i < 8; i++)
				corners[i] = Place(Origin + AxisX * (Size.X * (i & 1)) + AxisY * (Size.Y * ((i >> 1) & 1)) + AxisZ * (Size.Z * ((i >> 2) & 1)));
			return corners;
		}

		/// <summary>
		/// True when the two boxes share some volume (a flat box: some area inside the other box).
		/// </summary>
		public static bool DoOverlap(OrientedBoundingBox first, OrientedBoundingBox second)
		{
			return Overlap3D(first, second, false);
		}

		/// <summary>
		/// True when the two boxes share some volume or touch on a face, an edge or a corner.
		/// </summary>
		public static bool DoOverlapOrTouch(OrientedBoundingBox first, OrientedBoundingBox second)
		{
			return Overlap3D(first, second, true);
		}

		/// <summary>
		/// Separating axis test of two placed boxes: the axes tried are the face normals of both and
		/// the cross products of an edge of one with an edge of the other.
		/// </summary>
		private static bool Overlap3D(OrientedBoundingBox first, OrientedBoundingBox second, bool touch)
		{
			Point3D[] a = first.GetCorners();
			Point3D[] b = second.GetCorners();
			double tol = Tolerance(a, b);
			Vector3D[] edgesA = Edges(a);
			Vector3D[] edgesB = Edges(b);
			var axes = new System.Collections.Generic.List<Vector3D>();
			foreach (Vector3D[] edges in new[] { edgesA, edgesB })
				for (int i = 0; i < 3; i++)
					axes.Add(Vector3D.Cross(edges[i], edges[(i + 1) % 3]));
			foreach (Vector3D ea in edgesA)
				foreach (Vector3D eb in edgesB)
					axes.Add(Vector3D.Cross(ea, eb));

			foreach (Vector3D axis in axes)
			{
				if (axis.Length <= tol * tol)
					continue;
				axis.Normalize();
				if (Separated(a, b, axis, tol, touch))
					return false;
			}
			return true;
		}

		/// <summary>
		/// The three edge directions of the placed box, a zero edge replaced by a direction square to
		/// the others so that a flat box still has its normal among the axes.
		/// </summary>
		private static Vector3D[] Edges(Point3D[] corners)
		{
			Vector3D[] edges = { new Vector3D(corners[0], corners[1]), new Vector3D(corners[0], corners[2]), new Vector3D(corners[0], corners[4]) };
			for (int i = 0; i < 3; i++)
			{
				if (edges[i].Length > 0)
					continue;
				Vector3D u = edges[(i + 1) % 3], v = edges[(i + 2) % 3];
				Vector3D n = Vector3D.Cross(u, v);
				if (n.Length == 0)
				{
					// Two zero edges (a segment) or all three (a point): any direction square to the one left.
					n = Vector3D.Cross(u.Length > 0 ? u : v, Vector3D.AxisX);
					if (n.Length == 0)
						n = Vector3D.Cross(u.Length > 0 ? u : v, Vector3D.AxisY);
					if (n.Length == 0)
						n = Vector3D.AxisZ;
				}
				edges[i] = n;
			}
			return edges;
		}

		private static double Z(Point2D p)
		{
			return p is Point3D p3 ? p3.Z : 0;
		}
	}
}
