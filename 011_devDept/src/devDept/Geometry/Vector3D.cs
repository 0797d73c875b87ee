using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A vector in 3D space. Transformations move its direction but do not translate it.
	/// </summary>
	[Serializable]
	public class Vector3D : Point3D
	{
		/// <summary>Default tolerance of the direction comparisons.</summary>
		private const double DirectionTolerance = 1e-6;

		/// <summary>Creates a zero vector.</summary>
		public Vector3D()
		{
		}

		/// <summary>Creates a vector on the XY plane.</summary>
		public Vector3D(double x, double y) : base(x, y)
		{
		}

		/// <summary>Creates a vector from its components.</summary>
		public Vector3D(double x, double y, double z) : base(x, y, z)
		{
		}

		/// <summary>Creates a vector from an array of two or three components.</summary>
		public Vector3D(double[] components) : base(components)
		{
		}

		/// <summary>Creates a vector with the coordinates of a point (or a copy of a vector).</summary>
		public Vector3D(Point3D another) : base(another)
		{
		}

		/// <summary>Creates the vector going from one point to another.</summary>
		public Vector3D(Point3D from, Point3D to) : base(to.X - from.X, to.Y - from.Y, to.Z - from.Z)
		{
		}

		/// <summary>Creates the unit normal of the triangle p1 p2 p3 ((p2 - p1) x (p3 - p1), normalised).</summary>
		public Vector3D(Point3D p1, Point3D p2, Point3D p3)
		{
			Vector3D n = Cross(new Vector3D(p1, p2), new Vector3D(p1, p3));
			n.Normalize();
			X = n.X;
			Y = n.Y;
			Z = n.Z;
		}

		/// <summary>A new unit vector along X.</summary>
		public static Vector3D AxisX => new Vector3D(1, 0, 0);

		/// <summary>A new unit vector along Y.</summary>
		public static Vector3D AxisY => new Vector3D(0, 1, 0);

		/// <summary>A new unit vector along Z.</summary>
		public static Vector3D AxisZ => new Vector3D(0, 0, 1);

		/// <summary>A new unit vector along -X.</summary>
		public static Vector3D AxisMinusX => new Vector3D(-1, 0, 0);

		/// <summary>A new unit vector along -Y.</summary>
		public static Vector3D AxisMinusY => new Vector3D(0, -1, 0);

		/// <summary>A new unit vector along -Z.</summary>
		public static Vector3D AxisMinusZ => new Vector3D(0, 0, -1);

		/// <summary>Length of the vector.</summary>
		public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

		/// <summary>Squared length of the vector.</summary>
		public double LengthSquared => X * X + Y * Y + Z * Z;

		/// <summary>True when all components are zero.</summary>
		public bool IsZero => X == 0 && Y == 0 && Z == 0;

		/// <summary>True when the length is one within 1e-12.</summary>
		public bool IsUnit => Math.Abs(LengthSquared - 1) < 1e-12;

		/// <summary>A point with the components of this vector.</summary>
		public Point3D AsPoint => new Point3D(X, Y, Z);

		/// <summary>Angle in radians from the X axis of the projection on the XY plane, in [0, 2π).</summary>
		public double AngleInXY
		{
			get
			{
				double a = Math.Atan2(Y, X);
				return a < 0 ? a + 2 * Math.PI : a;
			}
		}

		/// <summary>Angle in radians between the vector and the XY plane, in [-π/2, π/2].</summary>
		public double AngleFromXY => Math.Atan2(Z, Math.Sqrt(X * X + Y * Y));

		/// <summary>Makes the vector unit length. Returns false (and leaves it) when it is zero.</summary>
		public bool Normalize()
		{
			double len = Length;
			if (len == 0)
				return false;
			X /= len;
			Y /= len;
			Z /= len;
			return true;
		}

		/// <summary>Reverses the vector in place.</summary>
		public void Negate()
		{
			X = -X;
			Y = -Y;
			Z = -Z;
		}

		/// <summary>
		/// Makes the vector perpendicular to v in place by removing its part along v; when it runs along v,
		/// it becomes a perpendicular of v taken from the world axes.
		/// </summary>
		public void PerpendicularTo(Vector3D v)
		{
			double vv = v.X * v.X + v.Y * v.Y + v.Z * v.Z;
			if (vv == 0)
				return;
			double k = (X * v.X + Y * v.Y + Z * v.Z) / vv;
			X -= k * v.X;
			Y -= k * v.Y;
			Z -= k * v.Z;
			if (X * X + Y * Y + Z * Z > 1e-24 * vv)
				return;
			Vector3D other = Math.Abs(v.X) < Math.Abs(v.Y) ? AxisX : AxisY;
			Vector3D perp = Cross(v, other);
			X = perp.X;
			Y = perp.Y;
			Z = perp.Z;
		}

		/// <summary>Transforms the vector in place, without the translation part.</summary>
		public override void TransformBy(Transformation transformation)
		{
			double[,] m = transformation.Matrix;
			double x = m[0, 0] * X + m[0, 1] * Y + m[0, 2] * Z;
			double y = m[1, 0] * X + m[1, 1] * Y + m[1, 2] * Z;
			double z = m[2, 0] * X + m[2, 1] * Y + m[2, 2] * Z;
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>Returns a copy of this vector.</summary>
		public override object Clone()
		{
			return new Vector3D(X, Y, Z);
		}

		/// <summary>Dot product.</summary>
		public static double Dot(Vector3D v1, Vector3D v2)
		{
			return v1.X * v2.X + v1.Y * v2.Y + v1.Z * v2.Z;
		}

		/// <summary>Cross product.</summary>
		public static Vector3D Cross(Vector3D v1, Vector3D v2)
		{
			return new Vector3D(v1.Y * v2.Z - v1.Z * v2.Y, v1.Z * v2.X - v1.X * v2.Z, v1.X * v2.Y - v1.Y * v2.X);
		}

		/// <summary>The vector p1 - p2.</summary>
		public static Vector3D Subtract(Point3D p1, Point3D p2)
		{
			return new Vector3D(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z);
		}

		/// <summary>The vector p1 + p2.</summary>
		public static Vector3D Add(Point3D p1, Point3D p2)
		{
			return new Vector3D(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
		}

		/// <summary>Angle in radians between two vectors, in [0, π].</summary>
		public static double AngleBetween(Vector3D v1, Vector3D v2)
		{
			// atan2 of |v1 x v2| and v1 . v2 keeps precision near 0 and π.
			return Math.Atan2(Cross(v1, v2).Length, Dot(v1, v2));
		}

		/// <summary>True when the vectors point the same way within the default tolerance.</summary>
		public static bool AreCoincident(Vector3D v1, Vector3D v2)
		{
			return AreCoincident(v1, v2, DirectionTolerance);
		}

		/// <summary>True when the unit vectors differ by no more than the tolerance in each component.</summary>
		public static bool AreCoincident(Vector3D v1, Vector3D v2, double tolerance)
		{
			return Compare(v1, v2, 1, tolerance);
		}

		/// <summary>True when the vectors point opposite ways within the default tolerance.</summary>
		public static bool AreOpposite(Vector3D v1, Vector3D v2)
		{
			return AreOpposite(v1, v2, DirectionTolerance);
		}

		/// <summary>True when the unit vectors are opposite within the tolerance in each component.</summary>
		public static bool AreOpposite(Vector3D v1, Vector3D v2, double tolerance)
		{
			return Compare(v1, v2, -1, tolerance);
		}

		/// <summary>True when the vectors are coincident or opposite within the default tolerance.</summary>
		public static bool AreParallel(Vector3D v1, Vector3D v2)
		{
			return AreParallel(v1, v2, DirectionTolerance);
		}

		/// <summary>True when the vectors are coincident or opposite within the tolerance.</summary>
		public static bool AreParallel(Vector3D v1, Vector3D v2, double tolerance)
		{
			return Compare(v1, v2, 1, tolerance) || Compare(v1, v2, -1, tolerance);
		}

		/// <summary>True when the cosine of the angle between the vectors is within the default tolerance of zero.</summary>
		public static bool AreOrthogonal(Vector3D v1, Vector3D v2)
		{
			return AreOrthogonal(v1, v2, DirectionTolerance);
		}

		/// <summary>True when the cosine of the angle between the vectors is within the tolerance of zero.</summary>
		public static bool AreOrthogonal(Vector3D v1, Vector3D v2, double tolerance)
		{
			double len = v1.Length * v2.Length;
			return len == 0 || Math.Abs(Dot(v1, v2) / len) <= tolerance;
		}

		private static bool Compare(Vector3D v1, Vector3D v2, int sign, double tolerance)
		{
			double l1 = v1.Length, l2 = sign * v2.Length;
			if (l1 == 0 || l2 == 0)
				return false;
			return Math.Abs(v1.X / l1 - v2.X / l2) <= tolerance && Math.Abs(v1.Y / l1 - v2.Y / l2) <= tolerance && Math.Abs(v1.Z / l1 - v2.Z / l2) <= tolerance;
		}

		/// <summary>Dot product.</summary>
		public static double operator *(Vector3D v1, Vector3D v2)
		{
			return Dot(v1, v2);
		}

		/// <summary>Vector sum.</summary>
		public static Vector3D operator +(Vector3D v1, Vector3D v2)
		{
			return new Vector3D(v1.X + v2.X, v1.Y + v2.Y, v1.Z + v2.Z);
		}

		/// <summary>Vector difference.</summary>
		public static Vector3D operator -(Vector3D v1, Vector3D v2)
		{
			return new Vector3D(v1.X - v2.X, v1.Y - v2.Y, v1.Z - v2.Z);
		}

		/// <summary>Reversed vector.</summary>
		public static Vector3D operator -(Vector3D v)
		{
			return new Vector3D(-v.X, -v.Y, -v.Z);
		}

		/// <summary>Vector scaled by a factor.</summary>
		public static Vector3D operator *(double factor, Vector3D v)
		{
			return new Vector3D(factor * v.X, factor * v.Y, factor * v.Z);
		}

		/// <summary>Vector scaled by a factor.</summary>
		public static Vector3D operator *(Vector3D v, double factor)
		{
			return new Vector3D(factor * v.X, factor * v.Y, factor * v.Z);
		}

		/// <summary>Vector divided by a value.</summary>
		public static Vector3D operator /(Vector3D v, double value)
		{
			return new Vector3D(v.X / value, v.Y / value, v.Z / value);
		}
	}
}
