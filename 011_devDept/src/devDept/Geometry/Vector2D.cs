using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A vector in 2D space.
	/// </summary>
	[Serializable]
	public class Vector2D : Point2D
	{
		/// <summary>Default tolerance of the direction comparisons.</summary>
		private const double DirectionTolerance = 1e-6;

		/// <summary>Creates a zero vector.</summary>
		public Vector2D()
		{
		}

		/// <summary>Creates a vector from its components.</summary>
		public Vector2D(double x, double y) : base(x, y)
		{
		}

		/// <summary>Creates a vector with the coordinates of a point (or a copy of a vector).</summary>
		public Vector2D(Point2D another) : base(another)
		{
		}

		/// <summary>Creates the vector going from one point to another.</summary>
		public Vector2D(Point2D from, Point2D to) : base(to.X - from.X, to.Y - from.Y)
		{
		}

		/// <summary>A new unit vector along X.</summary>
		public static Vector2D AxisX => new Vector2D(1, 0);

		/// <summary>A new unit vector along Y.</summary>
		public static Vector2D AxisY => new Vector2D(0, 1);

		/// <summary>Length of the vector.</summary>
		public double Length => Math.Sqrt(X * X + Y * Y);

		/// <summary>Squared length of the vector.</summary>
		public double LengthSquared => X * X + Y * Y;

		/// <summary>True when both components are zero.</summary>
		public bool IsZero => X == 0 && Y == 0;

		/// <summary>Angle in radians from the X axis, in [0, 2π).</summary>
		public double Angle
		{
			get
			{
				double a = Math.Atan2(Y, X);
				return a < 0 ? a + 2 * Math.PI : a;
			}
		}

		/// <summary>Makes the vector unit length. Returns false (and leaves it) when it is zero.</summary>
		public bool Normalize()
		{
			double len = Length;
			if (len == 0)
				return false;
			X /= len;
			Y /= len;
			return true;
		}

		/// <summary>Reverses the vector in place.</summary>
		public void Negate()
		{
			X = -X;
			Y = -Y;
		}

		/// <summary>Transforms the vector in place, without the translation part.</summary>
		public override void TransformBy(Transformation transformation)
		{
			double[,] m = transformation.Matrix;
			double x = m[0, 0] * X + m[0, 1] * Y;
			double y = m[1, 0] * X + m[1, 1] * Y;
			X = x;
			Y = y;
		}

		/// <summary>Returns a copy of this vector.</summary>
		public override object Clone()
		{
			return new Vector2D(X, Y);
		}

		/// <summary>Dot product.</summary>
		public static double Dot(Vector2D v1, Vector2D v2)
		{
			return v1.X * v2.X + v1.Y * v2.Y;
		}

		/// <summary>The z component of the cross product (v1.X * v2.Y - v1.Y * v2.X).</summary>
		public static double PerpDotProduct(Vector2D v1, Vector2D v2)
		{
			return v1.X * v2.Y - v1.Y * v2.X;
		}

		/// <summary>The vector p1 - p2.</summary>
		public static Vector2D Subtract(Point2D p1, Point2D p2)
		{
			return new Vector2D(p1.X - p2.X, p1.Y - p2.Y);
		}

		/// <summary>Angle in radians between two vectors, in [0, π].</summary>
		public static double AngleBetween(Vector2D v1, Vector2D v2)
		{
			return Math.Abs(SignedAngleBetween(v1, v2));
		}

		/// <summary>Angle in radians from v1 to v2, counterclockwise positive, in (-π, π].</summary>
		public static double SignedAngleBetween(Vector2D v1, Vector2D v2)
		{
			return Math.Atan2(PerpDotProduct(v1, v2), Dot(v1, v2));
		}

		/// <summary>True when the vectors point the same way within the default tolerance.</summary>
		public static bool AreCoincident(Vector2D v1, Vector2D v2)
		{
			return AreCoincident(v1, v2, DirectionTolerance);
		}

		/// <summary>True when the unit vectors differ by no more than the tolerance in each component.</summary>
		public static bool AreCoincident(Vector2D v1, Vector2D v2, double tolerance)
		{
			return Compare(v1, v2, 1, tolerance);
		}

		/// <summary>True when the vectors point opposite ways within the default tolerance.</summary>
		public static bool AreOpposite(Vector2D v1, Vector2D v2)
		{
			return AreOpposite(v1, v2, DirectionTolerance);
		}

		/// <summary>True when the unit vectors are opposite within the tolerance in each component.</summary>
		public static bool AreOpposite(Vector2D v1, Vector2D v2, double tolerance)
		{
			return Compare(v1, v2, -1, tolerance);
		}

		/// <summary>True when the vectors are coincident or opposite within the default tolerance.</summary>
		public static bool AreParallel(Vector2D v1, Vector2D v2)
		{
			return AreParallel(v1, v2, DirectionTolerance);
		}

		/// <summary>True when the vectors are coincident or opposite within the tolerance.</summary>
		public static bool AreParallel(Vector2D v1, Vector2D v2, double tolerance)
		{
			return Compare(v1, v2, 1, tolerance) || Compare(v1, v2, -1, tolerance);
		}

		private static bool Compare(Vector2D v1, Vector2D v2, int sign, double tolerance)
		{
			double l1 = v1.Length, l2 = sign * v2.Length;
			if (l1 == 0 || l2 == 0)
				return false;
			return Math.Abs(v1.X / l1 - v2.X / l2) <= tolerance && Math.Abs(v1.Y / l1 - v2.Y / l2) <= tolerance;
		}

		/// <summary>The (X, Y) part of a 3D vector.</summary>
		public static implicit operator Vector2D(Vector3D v)
		{
			return new Vector2D(v.X, v.Y);
		}

		/// <summary>Vector sum.</summary>
		public static Vector2D operator +(Vector2D v1, Vector2D v2)
		{
			return new Vector2D(v1.X + v2.X, v1.Y + v2.Y);
		}

		/// <summary>Vector difference.</summary>
		public static Vector2D operator -(Vector2D v1, Vector2D v2)
		{
			return new Vector2D(v1.X - v2.X, v1.Y - v2.Y);
		}

		/// <summary>Reversed vector.</summary>
		public static Vector2D operator -(Vector2D v)
		{
			return new Vector2D(-v.X, -v.Y);
		}

		/// <summary>Vector scaled by a factor.</summary>
		public static Vector2D operator *(double factor, Vector2D v)
		{
			return new Vector2D(factor * v.X, factor * v.Y);
		}

		/// <summary>Vector scaled by a factor.</summary>
		public static Vector2D operator *(Vector2D v, double factor)
		{
			return new Vector2D(factor * v.X, factor * v.Y);
		}

		/// <summary>Vector divided by a value.</summary>
		public static Vector2D operator /(Vector2D v, double value)
		{
			return new Vector2D(v.X / value, v.Y / value);
		}
	}
}
