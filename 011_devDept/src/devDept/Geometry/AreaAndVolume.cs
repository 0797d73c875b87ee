using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	/// <summary>
	/// Sums a property (area or volume) with its centroid over triangles added one set at a time.
	/// </summary>
	public abstract partial class AreaAndVolume
	{
		/// <summary>Adds triangles given by vertex indices.</summary>
		public abstract void Add(IList<Point3D> vertices, IList<IndexTriangle> triangles);
	}

	/// <summary>
	/// Area and area centroid of triangles and planar polygons.
	/// </summary>
	public partial class AreaProperties : AreaAndVolume
	{
		private double sx, sy, sz;

		public AreaProperties()
		{
		}

		public double Area { get; private set; }

		/// <summary>The area centroid (the origin while the area is zero).</summary>
		public Point3D Centroid
		{
			get { return Area > 0 ? new Point3D(sx / Area, sy / Area, sz / Area) : new Point3D(); }
		}

		public override void Add(IList<Point3D> vertices, IList<IndexTriangle> triangles)
		{
			foreach (IndexTriangle t in triangles)
				AddTriangle(vertices[t.V1], vertices[t.V2], vertices[t.V3], null);
		}

		/// <summary>
		/// Adds a planar polygon (a closing point equal to the first one is allowed), fanned from
		/// its first point; triangles turning against the polygon normal count negative, so
		/// concave polygons come out right.
		/// </summary>
		public void Add(IList<Point3D> polygon)
		{
			Vector3D normal = new Vector3D(0, 0, 0);
			for (int i = 0; i < polygon.Count; i++)
			{
				Point3D a = polygon[i], b = polygon[(i + 1) % polygon.Count];
				normal.X += (a.Y - b.Y) * (a.Z + b.Z);
				normal.Y += (a.Z - b.Z) * (a.X + b.X);
				normal.Z += (a.X - b.X) * (a.Y + b.Y);
			}
			for (int i = 1; i < polygon.Count - 1; i++)
				AddTriangle(polygon[0], polygon[i], polygon[i + 1], normal);
		}

		private void AddTriangle(Point3D a, Point3D b, Point3D c, Vector3D normal)
		{
			Vector3D cross = Vector3D.Cross(new Vector3D(a, b), new Vector3D(a, c));
			double area = cross.Length / 2;
			if (normal != null && Vector3D.Dot(cross, normal) < 0)
				area = -area;

			Area += area;
			sx += area * (a.X + b.X + c.X) / 3;
			sy += area * (a.Y + b.Y + c.Y) / 3;
			sz += area * (a.Z + b.Z + c.Z) / 3;
		}
	}

	/// <summary>
	/// Volume, centroid and inertia of closed, outward-oriented triangle shells, from the signed
	/// tetrahedra each triangle makes with the origin.
	/// </summary>
	public partial class VolumeProperties : AreaAndVolume
	{
		// integrals of 1, x, y, z, x², y², z², xy, yz, zx over the volume
		private readonly double[] integral = new double[10];

		public VolumeProperties()
		{
		}

		public double Volume
		{
			get { return integral[0]; }
		}

		/// <summary>The volume centroid (the origin while the volume is zero).</summary>
		public Point3D Centroid
		{
			get { return Volume != 0 ? new Point3D(integral[1] / Volume, integral[2] / Volume, integral[3] / Volume) : new Point3D(); }
		}

		public override void Add(IList<Point3D> vertices, IList<IndexTriangle> triangles)
		{
			foreach (IndexTriangle t in triangles)
				AddTriangle(vertices[t.V1], vertices[t.V2], vertices[t.V3]);
		}

		private void AddTriangle(Point3D p0, Point3D p1, Point3D p2)
		{
			// Polyhedral mass properties over the tetrahedron (origin, p0, p1, p2), summed with
			// the sign of its orientation.
			double d0 = (p1.Y - p0.Y) * (p2.Z - p0.Z) - (p2.Y - p0.Y) * (p1.Z - p0.Z);
			double d1 = (p2.X - p0.X) * (p1.Z - p0.Z) - (p1.X - p0.X) * (p2.Z - p0.Z);
			double d2 = (p1.X - p0.X) * (p2.Y - p0.Y) - (p2.X - p0.X) * (p1.Y - p0.Y);

			Subexpressions(p0.X, p1.X, p2.X, out double f1x, out double f2x, out double f3x, out double g0x, out double g1x, out double g2x);
			Subexpressions(p0.Y, p1.Y, p2.Y, out double f1y, out double f2y, out double f3y, out double g0y, out double g1y, out double g2y);
			Subexpressions(p0.Z, p1.Z, p2.Z, out double f1z, out double f2z, out double f3z, out double g0z, out double g1z, out double g2z);

			integral[0] += d0 * f1x / 6;
			integral[1] += d0 * f2x / 24;
			integral[2] += d1 * f2y / 24;
			integral[3] += d2 * f2z / 24;
			integral[4] += d0 * f3x / 60;
			integral[5] += d1 * f3y / 60;
			integral[6] += d2 * f3z / 60;
			integral[7] += d0 * (p0.Y * g0x + p1.Y * g1x + p2.Y * g2x) / 120;
			integral[8] += d1 * (p0.Z * g0y + p1.Z * g1y + p2.Z * g2y) / 120;
			integral[9] += d2 * (p0.X * g0z + p1.X * g1z + p2.X * g2z) / 120;
		}

		private static void Subexpressions(double w0, double w1, double w2, out double f1, out double f2, out double f3, out double g0, out double g1, out double g2)
		{
			double temp0 = w0 + w1;
			double temp1 = w0 * w0;
			double temp2 = temp1 + w1 * temp0;
			f1 = temp0 + w2;
			f2 = temp2 + w2 * f1;
			f3 = w0 * temp1 + w1 * temp2 + w2 * f2;
			g0 = f2 + w0 * (f1 + w0);
			g1 = f2 + w1 * (f1 + w1);
			g2 = f2 + w2 * (f1 + w2);
		}

		/// <summary>
		/// The principal axes of inertia about the centroid and the moments about them (unit
		/// density), sorted from the smallest moment to the largest; axisZ completes a
		/// right-handed triple.
		/// </summary>
		public void GetPrincipalAxes(double volume, Point3D centroid, out Vector3D axisX, out Vector3D axisY, out Vector3D axisZ, out double ix, out double iy, out double iz)
		{
			double cx = centroid.X, cy = centroid.Y, cz = centroid.Z;
			double xx = integral[4] - volume * cx * cx;
			double yy = integral[5] - volume * cy * cy;
			double zz = integral[6] - volume * cz * cz;
			double xy = integral[7] - volume * cx * cy;
			double yz = integral[8] - volume * cy * cz;
			double zx = integral[9] - volume * cz * cx;

			double[,] a =
			{
				{ yy + zz, -xy, -zx },
				{ -xy, zz + xx, -yz },
				{ -zx, -yz, xx + yy }
			};
			double[,] v = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
			Jacobi(a, v);

			int[] order = { 0, 1, 2 };
			Array.Sort(new[] { a[0, 0], a[1, 1], a[2, 2] }, order);

			Vector3D[] axes = new Vector3D[3];
			for (int k = 0; k < 3; k++)
				axes[k] = new Vector3D(v[0, order[k]], v[1, order[k]], v[2, order[k]]);

			axisX = axes[0];
			axisY = axes[1];
			// right-handed triple
			axisZ = Vector3D.Cross(axisX, axisY);
			ix = a[order[0], order[0]];
			iy = a[order[1], order[1]];
			iz = a[order[2], order[2]];
		}

		/// <summary>Diagonalizes the symmetric matrix a by rotations; the eigenvectors end in the columns of v.</summary>
		internal static void Jacobi(double[,] a, double[,] v)
		{
			for (int sweep = 0; sweep < 50; sweep++)
			{
				double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
				double scale = Math.Abs(a[0, 0]) + Math.Abs(a[1, 1]) + Math.Abs(a[2, 2]);
				if (off <= 1e-15 * scale || off == 0)
					return;

				for (int p = 0; p < 2; p++)
				{
					for (int q = p + 1; q < 3; q++)
					{
						if (a[p, q] == 0)
							continue;

						double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
						double t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
						double c = 1 / Math.Sqrt(t * t + 1), s = t * c;

						for (int k = 0; k < 3; k++)
						{
							double akp = a[k, p], akq = a[k, q];
							a[k, p] = c * akp - s * akq;
							a[k, q] = s * akp + c * akq;
						}
						for (int k = 0; k < 3; k++)
						{
							double apk = a[p, k], aqk = a[q, k];
							a[p, k] = c * apk - s * aqk;
							a[q, k] = s * apk + c * aqk;
						}
						for (int k = 0; k < 3; k++)
						{
							double vkp = v[k, p], vkq = v[k, q];
							v[k, p] = c * vkp - s * vkq;
							v[k, q] = s * vkp + c * vkq;
						}
					}
				}
			}
		}
	}
}
