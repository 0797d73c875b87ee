using System;

namespace devDept.Geometry
{
	/// <summary>
	/// Vector operations on double[3] arrays, writing into a given array.
	/// </summary>
	public static class UtilityMacros
	{
		/// <summary>dest = a - b.</summary>
		public static void SUB(ref double[] dest, double[] a, double[] b)
		{
			dest[0] = a[0] - b[0];
			dest[1] = a[1] - b[1];
			dest[2] = a[2] - b[2];
		}

		/// <summary>dest = a x b.</summary>
		public static void CROSS(ref double[] dest, double[] a, double[] b)
		{
			double x = a[1] * b[2] - a[2] * b[1];
			double y = a[2] * b[0] - a[0] * b[2];
			double z = a[0] * b[1] - a[1] * b[0];
			dest[0] = x;
			dest[1] = y;
			dest[2] = z;
		}

		/// <summary>a . b.</summary>
		public static double DOT(double[] a, double[] b)
		{
			return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
		}

		/// <summary>Makes v unit length (left as is when zero).</summary>
		public static void NORMALIZE(ref double[] v)
		{
			double len = Math.Sqrt(DOT(v, v));
			if (len == 0)
				return;
			v[0] /= len;
			v[1] /= len;
			v[2] /= len;
		}

		/// <summary>Transforms the point p in place.</summary>
		public static void TRANSFORM(ref double[] p, Transformation transformation)
		{
			double[,] m = transformation.Matrix;
			double x = m[0, 0] * p[0] + m[0, 1] * p[1] + m[0, 2] * p[2] + m[0, 3];
			double y = m[1, 0] * p[0] + m[1, 1] * p[1] + m[1, 2] * p[2] + m[1, 3];
			double z = m[2, 0] * p[0] + m[2, 1] * p[1] + m[2, 2] * p[2] + m[2, 3];
			p[0] = x;
			p[1] = y;
			p[2] = z;
		}
	}
}
