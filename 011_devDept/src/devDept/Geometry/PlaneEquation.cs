using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A plane as the equation X x + Y y + Z z + D = 0.
	/// </summary>
	[Serializable]
	public class PlaneEquation : ICloneable
	{
		/// <summary>X component of the normal.</summary>
		public double X;

		/// <summary>Y component of the normal.</summary>
		public double Y;

		/// <summary>Z component of the normal.</summary>
		public double Z;

		/// <summary>Constant term.</summary>
		public double D;

		/// <summary>Creates an equation with all coefficients at zero.</summary>
		public PlaneEquation()
		{
		}

		/// <summary>Creates an equation from its coefficients.</summary>
		public PlaneEquation(double x, double y, double z, double d)
		{
			X = x;
			Y = y;
			Z = z;
			D = d;
		}

		/// <summary>Creates the equation of the plane through a point with the given normal.</summary>
		public PlaneEquation(Point3D point, Vector3D normal) : this(normal.X, normal.Y, normal.Z, -(normal.X * point.X + normal.Y * point.Y + normal.Z * point.Z))
		{
		}

		/// <summary>The left side of the equation at a point.</summary>
		public double ValueAt(Point3D point)
		{
			return X * point.X + Y * point.Y + Z * point.Z + D;
		}

		/// <summary>Signed distance of a point from the plane.</summary>
		public double DistanceTo(Point3D point)
		{
			return ValueAt(point) / Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		/// <summary>The four coefficients.</summary>
		public double[] ToArray()
		{
			return new double[] { X, Y, Z, D };
		}

		/// <summary>The normal (X, Y, Z).</summary>
		public static explicit operator Vector3D(PlaneEquation equation)
		{
			return new Vector3D(equation.X, equation.Y, equation.Z);
		}

		/// <summary>Returns a copy of this equation.</summary>
		public object Clone()
		{
			return new PlaneEquation(X, Y, Z, D);
		}
	}
}
