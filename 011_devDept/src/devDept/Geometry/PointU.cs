using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A point with the curve parameter U it was evaluated at.
	/// </summary>
	[Serializable]
	public class PointU : Point3D
	{
		/// <summary>U parameter.</summary>
		public double U;

		/// <summary>Creates a point with its parameter.</summary>
		public PointU(double x, double y, double z, double u) : base(x, y, z)
		{
			U = u;
		}

		/// <summary>Returns a copy of this point.</summary>
		public override object Clone()
		{
			return new PointU(X, Y, Z, U);
		}
	}
}
