using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A mesh vertex with a normal (Nx, Ny, Nz) and texture coordinates (U, V).
	/// </summary>
	[Serializable]
	public class PointNormalUv : Point3D
	{
		/// <summary>X component of the normal.</summary>
		public double Nx;

		/// <summary>Y component of the normal.</summary>
		public double Ny;

		/// <summary>Z component of the normal.</summary>
		public double Nz;

		/// <summary>U texture coordinate.</summary>
		public double U;

		/// <summary>V texture coordinate.</summary>
		public double V;

		/// <summary>Index into the colour map the vertex is drawn with (curvature display).</summary>
		public int ColorIndex;

		/// <summary>Creates a vertex with texture coordinates and a zero normal.</summary>
		public PointNormalUv(double x, double y, double z, double u, double v) : base(x, y, z)
		{
			U = u;
			V = v;
		}

		/// <summary>Gets or sets the normal as a vector.</summary>
		public Vector3D Normal
		{
			get { return new Vector3D(Nx, Ny, Nz); }
			set
			{
				Nx = value.X;
				Ny = value.Y;
				Nz = value.Z;
			}
		}

		/// <summary>Returns a copy of this vertex.</summary>
		public override object Clone()
		{
			return new PointNormalUv(X, Y, Z, U, V) { Nx = Nx, Ny = Ny, Nz = Nz };
		}
	}
}
