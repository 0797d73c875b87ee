using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A point with the surface parameters (U, V) it was evaluated at.
	/// </summary>
	[Serializable]
	public class PointUv : PointU
	{
		/// <summary>V parameter.</summary>
		public double V;

		/// <summary>Creates a point with its parameters.</summary>
		public PointUv(double x, double y, double z, double u, double v) : base(x, y, z, u)
		{
			V = v;
		}

		/// <summary>Returns a copy of this point.</summary>
		public override object Clone()
		{
			return new PointUv(X, Y, Z, U, V);
		}
	}
}
