using System;
using System.Runtime.Serialization;

namespace devDept.Geometry
{
	/// <summary>
	/// A 4x4 homogeneous transformation matrix, acting on column vectors: p' = M p.
	/// The product A * B applies B first, then A.
	/// </summary>
	[Serializable]
	public class Transformation : ICloneable, ISerializable
	{
		private double[,] matrix = new double[4, 4];

		/// <summary>Creates the identity transformation.</summary>
		public Transformation() : this(1)
		{
		}

		/// <summary>Creates a transformation with the given value on the first three diagonal entries and 1 in the last.</summary>
		public Transformation(double diagonal)
		{
			matrix[0, 0] = matrix[1, 1] = matrix[2, 2] = diagonal;
			matrix[3, 3] = 1;
		}

		/// <summary>Creates a transformation from a 4x4 matrix (copied).</summary>
		public Transformation(double[,] matrix)
		{
			Matrix = matrix;
		}

		/// <summary>Creates a transformation from 16 values in row order.</summary>
		public Transformation(double[] values)
		{
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					matrix[i, j] = values[i * 4 + j];
		}

		/// <summary>Creates the transformation that maps the world frame onto the given frame (columns X, Y, Z axes and origin).</summary>
		public Transformation(Point3D origin, Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
		{
			SetFrame(matrix, origin, xAxis, yAxis, zAxis);
		}

		/// <summary>Deserialization constructor.</summary>
		protected Transformation(SerializationInfo info, StreamingContext context)
		{
			double[] values = (double[])info.GetValue("Matrix", typeof(double[]));
			for (int i = 0; i < 16; i++)
				matrix[i / 4, i % 4] = values[i];
		}

		/// <summary>Writes the 16 matrix values.</summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Matrix", ToArray());
		}

		/// <summary>The 4x4 matrix. Setting copies the given values.</summary>
		public double[,] Matrix
		{
			get { return matrix; }
			set { matrix = (double[,])value.Clone(); }
		}

		/// <summary>Gets or sets a matrix entry.</summary>
		public double this[int row, int column]
		{
			get { return matrix[row, column]; }
			set { matrix[row, column] = value; }
		}

		/// <summary>The 16 values column after column (as OpenGL takes them).</summary>
		public double[] MatrixAsVectorByColumn
		{
			get
			{
				double[] values = new double[16];
				for (int j = 0; j < 4; j++)
					for (int i = 0; i < 4; i++)
						values[j * 4 + i] = matrix[i, j];
				return values;
			}
		}

		/// <summary>The 16 values row after row.</summary>
		public double[] ToArray()
		{
			double[] values = new double[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					values[i * 4 + j] = matrix[i, j];
			return values;
		}

		/// <summary>The matrix in single precision.</summary>
		public float[,] GetFloatMatrix()
		{
			float[,] m = new float[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					m[i, j] = (float)matrix[i, j];
			return m;
		}

		#region Setting the matrix

		/// <summary>Makes this the identity transformation.</summary>
		public void Identity()
		{
			SetIdentity(matrix);
		}

		/// <summary>Makes this a translation.</summary>
		public void Translation(double dx, double dy, double dz)
		{
			SetIdentity(matrix);
			matrix[0, 3] = dx;
			matrix[1, 3] = dy;
			matrix[2, 3] = dz;
		}

		/// <summary>Makes this a translation by a vector.</summary>
		public void Translation(Vector3D delta)
		{
			Translation(delta.X, delta.Y, delta.Z);
		}

		/// <summary>Makes this a uniform scaling about the origin.</summary>
		public void Scaling(double factor)
		{
			Scaling(factor, factor, factor);
		}

		/// <summary>Makes this a scaling about the origin.</summary>
		public void Scaling(double sx, double sy, double sz)
		{
			SetIdentity(matrix);
			matrix[0, 0] = sx;
			matrix[1, 1] = sy;
			matrix[2, 2] = sz;
		}

		/// <summary>Makes this a uniform scaling about a point.</summary>
		public void Scaling(Point3D center, double factor)
		{
			Scaling(factor, factor, factor);
			matrix[0, 3] = center.X * (1 - factor);
			matrix[1, 3] = center.Y * (1 - factor);
			matrix[2, 3] = center.Z * (1 - factor);
		}

		/// <summary>Makes this a rotation by an angle in radians about an axis through the origin (right-hand rule).</summary>
		public void Rotation(double angle, Vector3D axis)
		{
			Vector3D u = new Vector3D(axis);
			u.Normalize();
			double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
			SetIdentity(matrix);
			matrix[0, 0] = t * u.X * u.X + c;
			matrix[0, 1] = t * u.X * u.Y - s * u.Z;
			matrix[0, 2] = t * u.X * u.Z + s * u.Y;
			matrix[1, 0] = t * u.X * u.Y + s * u.Z;
			matrix[1, 1] = t * u.Y * u.Y + c;
			matrix[1, 2] = t * u.Y * u.Z - s * u.X;
			matrix[2, 0] = t * u.X * u.Z - s * u.Y;
			matrix[2, 1] = t * u.Y * u.Z + s * u.X;
			matrix[2, 2] = t * u.Z * u.Z + c;
		}

		/// <summary>Makes this a rotation by an angle in radians about an axis through a point.</summary>
		public void Rotation(double angle, Vector3D axis, Point3D center)
		{
			Rotation(angle, axis);
			// The center stays fixed: t = c - R c.
			matrix[0, 3] = center.X - (matrix[0, 0] * center.X + matrix[0, 1] * center.Y + matrix[0, 2] * center.Z);
			matrix[1, 3] = center.Y - (matrix[1, 0] * center.X + matrix[1, 1] * center.Y + matrix[1, 2] * center.Z);
			matrix[2, 3] = center.Z - (matrix[2, 0] * center.X + matrix[2, 1] * center.Y + matrix[2, 2] * center.Z);
		}

		/// <summary>Makes this the transformation that carries the first frame's axes onto the second's.</summary>
		public void Rotation(Vector3D xAxis1, Vector3D yAxis1, Vector3D zAxis1, Vector3D xAxis2, Vector3D yAxis2, Vector3D zAxis2)
		{
			Rotation(Point3D.Origin, xAxis1, yAxis1, zAxis1, Point3D.Origin, xAxis2, yAxis2, zAxis2);
		}

		/// <summary>Makes this the transformation that carries the first frame (origin and axes) onto the second.</summary>
		public void Rotation(Point3D origin1, Vector3D xAxis1, Vector3D yAxis1, Vector3D zAxis1, Point3D origin2, Vector3D xAxis2, Vector3D yAxis2, Vector3D zAxis2)
		{
			// M = F2 * inverse(F1), where F maps world coordinates onto a frame.
			double[,] f1 = new double[4, 4];
			double[,] f2 = new double[4, 4];
			SetFrame(f1, origin1, xAxis1, yAxis1, zAxis1);
			SetFrame(f2, origin2, xAxis2, yAxis2, zAxis2);
			matrix = Multiply(f2, Inverse(f1));
		}

		/// <summary>Makes this the transformation that carries the first plane onto the second.</summary>
		public void Rotation(Plane from, Plane to)
		{
			Rotation(from.Origin, from.AxisX, from.AxisY, from.AxisZ, to.Origin, to.AxisX, to.AxisY, to.AxisZ);
		}

		/// <summary>Inverts this transformation in place. Throws when the matrix is singular.</summary>
		public void Invert()
		{
			matrix = Inverse(matrix);
		}

		#endregion

		#region Queries

		/// <summary>True when the matrix is the identity within 1e-12.</summary>
		public bool IsIdentity()
		{
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					if (Math.Abs(matrix[i, j] - (i == j ? 1 : 0)) > 1e-12)
						return false;
			return true;
		}

		/// <summary>Determinant of the 3x3 linear part.</summary>
		private double Determinant3()
		{
			return matrix[0, 0] * (matrix[1, 1] * matrix[2, 2] - matrix[1, 2] * matrix[2, 1])
				- matrix[0, 1] * (matrix[1, 0] * matrix[2, 2] - matrix[1, 2] * matrix[2, 0])
				+ matrix[0, 2] * (matrix[1, 0] * matrix[2, 1] - matrix[1, 1] * matrix[2, 0]);
		}

		private double ColumnLength(int j)
		{
			return Math.Sqrt(matrix[0, j] * matrix[0, j] + matrix[1, j] * matrix[1, j] + matrix[2, j] * matrix[2, j]);
		}

		/// <summary>Scale factor along X (length of the first column).</summary>
		public double ScaleFactorX => ColumnLength(0);

		/// <summary>Scale factor along Y (length of the second column).</summary>
		public double ScaleFactorY => ColumnLength(1);

		/// <summary>Scale factor along Z (length of the third column).</summary>
		public double ScaleFactorZ => ColumnLength(2);

		/// <summary>The largest scale factor of the three axes.</summary>
		public double MaxAbsScaleFactor => Math.Max(ColumnLength(0), Math.Max(ColumnLength(1), ColumnLength(2)));

		/// <summary>True when some axis is scaled (its column length differs from 1 by more than 1e-9).</summary>
		public bool IsScaled => Math.Abs(ColumnLength(0) - 1) > 1e-9 || Math.Abs(ColumnLength(1) - 1) > 1e-9 || Math.Abs(ColumnLength(2) - 1) > 1e-9;

		/// <summary>Same as <see cref="IsScaled"/>.</summary>
		public bool HasScaling => IsScaled;

		/// <summary>True when the transformation reverses orientation (negative determinant).</summary>
		public bool HasReflection => Determinant3() < 0;

		/// <summary>True when the transformation reverses orientation (negative determinant).</summary>
		public bool IsReversed()
		{
			return Determinant3() < 0;
		}

		/// <summary>True when the three axes are scaled by the same factor within 1e-9.</summary>
		public bool IsScaleFactorUniform()
		{
			double x = ColumnLength(0);
			return Math.Abs(ColumnLength(1) - x) <= 1e-9 * Math.Max(1, x) && Math.Abs(ColumnLength(2) - x) <= 1e-9 * Math.Max(1, x);
		}

		/// <summary>True when the plane's X and Y axes are scaled by the same factor within 1e-9; factor is then that scale.</summary>
		public bool IsScaleFactorUniformForPlanar(Plane plane, ref double factor)
		{
			double sx = (this * plane.AxisX).Length, sy = (this * plane.AxisY).Length;
			if (Math.Abs(sx - sy) > 1e-9 * Math.Max(1, sx))
				return false;
			factor = sx;
			return true;
		}

		/// <summary>The transformation to apply to normals: the inverse transpose of the linear part.</summary>
		public Transformation GetTransformationForNormals()
		{
			double[,] lin = new double[4, 4];
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					lin[i, j] = matrix[i, j];
			lin[3, 3] = 1;
			double[,] inv = Inverse(lin);
			Transformation result = new Transformation();
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					result.matrix[i, j] = inv[j, i];
			return result;
		}

		#endregion

		#region Static helpers

		/// <summary>A new identity transformation.</summary>
		public static Transformation CreateIdentity()
		{
			return new Transformation();
		}

		/// <summary>A new translation.</summary>
		public static Transformation CreateTranslation(Vector3D delta)
		{
			Transformation t = new Transformation();
			t.Translation(delta);
			return t;
		}

		/// <summary>A new translation.</summary>
		public static Transformation CreateTranslation(double dx, double dy, double dz)
		{
			Transformation t = new Transformation();
			t.Translation(dx, dy, dz);
			return t;
		}

		/// <summary>A new rotation by an angle in radians about an axis through the origin.</summary>
		public static Transformation CreateRotation(double angle, Vector3D axis)
		{
			Transformation t = new Transformation();
			t.Rotation(angle, axis);
			return t;
		}

		/// <summary>A new rotation by an angle in radians about an axis through a point.</summary>
		public static Transformation CreateRotation(double angle, Vector3D axis, Point3D center)
		{
			Transformation t = new Transformation();
			t.Rotation(angle, axis, center);
			return t;
		}

		/// <summary>A new transformation carrying the first plane onto the second.</summary>
		public static Transformation CreateAlignment(Plane from, Plane to)
		{
			Transformation t = new Transformation();
			t.Rotation(from, to);
			return t;
		}

		/// <summary>
		/// The X and Y axes of the object coordinate system of a normal, by the arbitrary axis rule:
		/// X is WY x N when N is within 1/64 of the world Z axis in X and Y, else WZ x N.
		/// </summary>
		public static void AutocadOCS(Vector3D normal, out Vector3D xAxis, out Vector3D yAxis)
		{
			Vector3D n = new Vector3D(normal);
			n.Normalize();
			if (Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64)
				xAxis = Vector3D.Cross(Vector3D.AxisY, n);
			else
				xAxis = Vector3D.Cross(Vector3D.AxisZ, n);
			xAxis.Normalize();
			yAxis = Vector3D.Cross(n, xAxis);
			yAxis.Normalize();
		}

		/// <summary>The point (x, y, z) transformed by a single precision matrix.</summary>
		public static float[] ActOnLeftOne(double x, double y, double z, float[,] m)
		{
			return new float[]
			{
				(float)(m[0, 0] * x + m[0, 1] * y + m[0, 2] * z + m[0, 3]),
				(float)(m[1, 0] * x + m[1, 1] * y + m[1, 2] * z + m[1, 3]),
				(float)(m[2, 0] * x + m[2, 1] * y + m[2, 2] * z + m[2, 3])
			};
		}

		private static void SetIdentity(double[,] m)
		{
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					m[i, j] = i == j ? 1 : 0;
		}

		private static void SetFrame(double[,] m, Point3D origin, Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
		{
			SetIdentity(m);
			m[0, 0] = xAxis.X; m[1, 0] = xAxis.Y; m[2, 0] = xAxis.Z;
			m[0, 1] = yAxis.X; m[1, 1] = yAxis.Y; m[2, 1] = yAxis.Z;
			m[0, 2] = zAxis.X; m[1, 2] = zAxis.Y; m[2, 2] = zAxis.Z;
			m[0, 3] = origin.X; m[1, 3] = origin.Y; m[2, 3] = origin.Z;
		}

		private static double[,] Multiply(double[,] a, double[,] b)
		{
			double[,] r = new double[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					double sum = 0;
					for (int k = 0; k < 4; k++)
						sum += a[i, k] * b[k, j];
					r[i, j] = sum;
				}
			return r;
		}

		/// <summary>Inverse of a 4x4 matrix by Gauss-Jordan elimination with partial pivoting.</summary>
		private static double[,] Inverse(double[,] m)
		{
			double[,] a = (double[,])m.Clone();
			double[,] inv = new double[4, 4];
			SetIdentity(inv);
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int row = col + 1; row < 4; row++)
					if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
						pivot = row;
				if (a[pivot, col] == 0)
					throw new InvalidOperationException("The transformation matrix is singular.");
				if (pivot != col)
				{
					for (int k = 0; k < 4; k++)
					{
						double t = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = t;
						t = inv[col, k]; inv[col, k] = inv[pivot, k]; inv[pivot, k] = t;
					}
				}
				double p = a[col, col];
				for (int k = 0; k < 4; k++)
				{
					a[col, k] /= p;
					inv[col, k] /= p;
				}
				for (int row = 0; row < 4; row++)
				{
					if (row == col)
						continue;
					double f = a[row, col];
					if (f == 0)
						continue;
					for (int k = 0; k < 4; k++)
					{
						a[row, k] -= f * a[col, k];
						inv[row, k] -= f * inv[col, k];
					}
				}
			}
			return inv;
		}

		#endregion

		/// <summary>Returns a copy of this transformation.</summary>
		public virtual object Clone()
		{
			return new Transformation(matrix);
		}

		/// <summary>The composition: b is applied first, then a.</summary>
		public static Transformation operator *(Transformation a, Transformation b)
		{
			Transformation result = new Transformation();
			result.matrix = Multiply(a.matrix, b.matrix);
			return result;
		}

		/// <summary>The transformed copy of a point.</summary>
		public static Point3D operator *(Transformation t, Point3D p)
		{
			Point3D result = (Point3D)p.Clone();
			result.TransformBy(t);
			return result;
		}

		/// <summary>The transformed copy of a vector (translation left out).</summary>
		public static Vector3D operator *(Transformation t, Vector3D v)
		{
			Vector3D result = new Vector3D(v);
			result.TransformBy(t);
			return result;
		}

		/// <summary>The transformed copy of a 2D point taken as (X, Y, 0).</summary>
		public static Point2D operator *(Transformation t, Point2D p)
		{
			Point2D result = (Point2D)p.Clone();
			result.TransformBy(t);
			return result;
		}

		/// <summary>The rows of the matrix.</summary>
		public override string ToString()
		{
			return string.Join("; ", new[] { Row(0), Row(1), Row(2), Row(3) });
		}

		private string Row(int i)
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}", matrix[i, 0], matrix[i, 1], matrix[i, 2], matrix[i, 3]);
		}
	}
}
