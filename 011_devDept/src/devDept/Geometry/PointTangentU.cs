using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A curve point with its tangent and its curve parameter; plotValue carries a value drawn at
	/// the point (the curvature of the curvature graph).
	/// </summary>
	[Serializable]
	public class PointTangentU : PointTangent
	{
		/// <summary>The curve parameter of the point.</summary>
		public double U;

		/// <summary>The value drawn at the point.</summary>
		public float plotValue;

		/// <summary>Creates the point from its coordinates, tangent and parameter.</summary>
		public PointTangentU(double x, double y, double z, double tx, double ty, double tz, double u) : base(x, y, z, tx, ty, tz)
		{
			U = u;
		}

		/// <summary>Returns a copy of the point.</summary>
		public override object Clone()
		{
			return new PointTangentU(X, Y, Z, Tx, Ty, Tz, U) { plotValue = plotValue };
		}
	}
}
