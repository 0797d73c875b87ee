using System;

namespace devDept.Geometry
{
	/// <summary>
	/// Products, transposes and inverses of matrices stored as two-dimensional arrays [row, column].
	/// </summary>
	public static partial class Matrix
	{
		/// <summary>The product a b.</summary>
		public static double[,] Multiply(double[,] a, double[,] b)
		{
			int n = a.GetLength(0), m = a.GetLength(1), p = b.GetLength(1);
			if (b.GetLength(0) != m)
				throw new ArgumentException("The matrix sizes do not match.");
			double[,] r = new double[n, p];
			for (int i = 0; i < n; i++)
				for (int j = 0; j < p; j++)
				{
					double sum = 0;
					for (int k = 0; k < m; k++)
						sum += a[i, k] * b[k, j];
					r[i, j] = sum;
				}
			return r;
		}

		/// <summary>The product of a 3x3 matrix and a 3-vector.</summary>
		public static float[] Multiply(float[,] m, float[] v)
		{
			return Multiply3x(m, v);
		}

		/// <summary>The product of a 3x3 matrix and a 3-vector.</summary>
		public static float[] Multiply3x(float[,] m, float[] v)
		{
			float[] r = new float[3];
			for (int i = 0; i < 3; i++)
				r[i] = m[i, 0] * v[0] + m[i, 1] * v[1] + m[i, 2] * v[2];
			return r;
		}

		/// <summary>The product of a 4x4 matrix and a 4-vector.</summary>
		public static double[] Multiply4x(double[,] m, double[] v)
		{
			double[] r = new double[4];
			for (int i = 0; i < 4; i++)
				r[i] = m[i, 0] * v[0] + m[i, 1] * v[1] + m[i, 2] * v[2] + m[i, 3] * v[3];
			return r;
		}

		/// <summary>The transpose.</summary>
		public static double[,] Transpose(double[,] a)
		{
			int n = a.GetLength(0), m = a.GetLength(1);
			double[,] r = new double[m, n];
			for (int i = 0; i < n; i++)
				for (int j = 0; j < m; j++)
					r[j, i] = a[i, j];
			return r;
		}

		/// <summary>The inverse of a 4x4 matrix. Throws when it is singular.</summary>
		public static double[,] Inverse4(double[,] m)
		{
			Transformation t = new Transformation(m);
			t.Invert();
			return t.Matrix;
		}
	}
}
