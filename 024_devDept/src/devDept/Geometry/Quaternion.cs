using System;

namespace devDept.Geometry
{
	/// <summary>
	/// A rotation quaternion W + X i + Y j + Z k. Angles are in degrees.
	/// </summary>
	[Serializable]
	public class Quaternion : ICloneable
	{
		/// <summary>X component.</summary>
		public double X;

		/// <summary>Y component.</summary>
		public double Y;

		/// <summary>Z component.</summary>
		public double Z;

		/// <summary>Scalar component.</summary>
		public double W;

		/// <summary>Creates the identity rotation.</summary>
		public Quaternion()
		{
			W = 1;
		}

		/// <summary>Creates a quaternion from its components.</summary>
		public Quaternion(double x, double y, double z, double w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		/// <summary>Creates the rotation by an angle in degrees about an axis.</summary>
		public Quaternion(Vector3D axis, double angle)
		{
			Vector3D u = new Vector3D(axis);
			if (!u.Normalize())
			{
				W = 1;
				return;
			}
			double half = angle * Math.PI / 360;
			double s = Math.Sin(half);
			X = u.X * s;
			Y = u.Y * s;
			Z = u.Z * s;
			W = Math.Cos(half);
		}

		/// <summary>Creates the rotation of a 3x3 rotation matrix (column vectors).</summary>
		public Quaternion(double[,] m)
		{
			double trace = m[0, 0] + m[1, 1] + m[2, 2];
			if (trace > 0)
			{
				double s = 2 * Math.Sqrt(trace + 1);
				W = s / 4;
				X = (m[2, 1] - m[1, 2]) / s;
				Y = (m[0, 2] - m[2, 0]) / s;
				Z = (m[1, 0] - m[0, 1]) / s;
			}
			else if (m[0, 0] > m[1, 1] && m[0, 0] > m[2, 2])
			{
				double s = 2 * Math.Sqrt(1 + m[0, 0] - m[1, 1] - m[2, 2]);
				W = (m[2, 1] - m[1, 2]) / s;
				X = s / 4;
				Y = (m[0, 1] + m[1, 0]) / s;
				Z = (m[0, 2] + m[2, 0]) / s;
			}
			else if (m[1, 1] > m[2, 2])
			{
				double s = 2 * Math.Sqrt(1 + m[1, 1] - m[0, 0] - m[2, 2]);
				W = (m[0, 2] - m[2, 0]) / s;
				X = (m[0, 1] + m[1, 0]) / s;
				Y = s / 4;
				Z = (m[1, 2] + m[2, 1]) / s;
			}
			else
			{
				double s = 2 * Math.Sqrt(1 + m[2, 2] - m[0, 0] - m[1, 1]);
				W = (m[1, 0] - m[0, 1]) / s;
				X = (m[0, 2] + m[2, 0]) / s;
				Y = (m[1, 2] + m[2, 1]) / s;
				Z = s / 4;
			}
		}

		/// <summary>Norm of the quaternion.</summary>
		public double Length => Math.Sqrt(X * X + Y * Y + Z * Z + W * W);

		/// <summary>Makes the quaternion unit length (left as is when zero).</summary>
		public void Normalize()
		{
			double len = Length;
			if (len == 0)
				return;
			X /= len;
			Y /= len;
			Z /= len;
			W /= len;
		}

		/// <summary>The rotation axis (unit, X when there is no rotation) and angle in degrees.</summary>
		public void ToAxisAngle(out Vector3D axis, out double angle)
		{
			double len = Length;
			double w = len == 0 ? 1 : W / len;
			double s = Math.Sqrt(X * X + Y * Y + Z * Z);
			angle = 2 * Math.Atan2(s, w) * 180 / Math.PI;
			axis = s == 0 ? Vector3D.AxisX : new Vector3D(X / s, Y / s, Z / s);
		}

		/// <summary>The 4x4 rotation matrix of the normalised quaternion.</summary>
		public void ToMatrix(out double[,] matrix)
		{
			double len = Length;
			double x = X / len, y = Y / len, z = Z / len, w = W / len;
			matrix = new double[4, 4]
			{
				{ 1 - 2 * (y * y + z * z), 2 * (x * y - z * w), 2 * (x * z + y * w), 0 },
				{ 2 * (x * y + z * w), 1 - 2 * (x * x + z * z), 2 * (y * z - x * w), 0 },
				{ 2 * (x * z - y * w), 2 * (y * z + x * w), 1 - 2 * (x * x + y * y), 0 },
				{ 0, 0, 0, 1 }
			};
		}

		/// <summary>The 4x4 matrix of the inverse rotation: the transpose of <see cref="ToMatrix"/>.</summary>
		public void ToMatrixInverse(out double[,] matrix)
		{
			ToMatrix(out double[,] m);
			matrix = new double[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					matrix[i, j] = m[j, i];
		}

		/// <summary>Hamilton product: the rotation b followed by a.</summary>
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
				a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
				a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
				a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
		}

		/// <summary>Returns a copy of this quaternion.</summary>
		public object Clone()
		{
			return new Quaternion(X, Y, Z, W);
		}
	}
}
