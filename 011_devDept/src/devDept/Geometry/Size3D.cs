using System;

namespace devDept.Geometry
{
	/// <summary>
	/// Extents along X, Y and Z.
	/// </summary>
	[Serializable]
	public class Size3D
	{
		/// <summary>Extent along X.</summary>
		public double X;

		/// <summary>Extent along Y.</summary>
		public double Y;

		/// <summary>Extent along Z.</summary>
		public double Z;

		/// <summary>Creates a size from its extents.</summary>
		public Size3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>Creates the size of the box between two corners.</summary>
		public Size3D(Point3D min, Point3D max) : this(max.X - min.X, max.Y - min.Y, max.Z - min.Z)
		{
		}

		/// <summary>Length of the box diagonal.</summary>
		public double Diagonal => Math.Sqrt(X * X + Y * Y + Z * Z);

		/// <summary>
		/// Gets the largest of the three sizes.
		/// </summary>
		public double Max => Math.Max(X, Math.Max(Y, Z));

		/// <summary>The three extents.</summary>
		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} x {1} x {2}", X, Y, Z);
		}
	}
}
