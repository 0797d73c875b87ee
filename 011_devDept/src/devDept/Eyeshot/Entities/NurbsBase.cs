using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Base of the NURBS entities: degree, knot vector and weighted control points, and the
	/// B-spline and Bezier helpers they share.
	/// </summary>
	[Serializable]
	public abstract partial class NurbsBase : Entity
	{
		/// <summary>
		/// Cholesky factor of the symmetric n x n matrix a: lower * lower^T = a. Where a pivot is not
		/// positive the factor gets a zero there, which callers read as a singular matrix.
		/// </summary>
		internal static void Cholesky(double[,] a, int n, out double[,] lower)
		{
			lower = new double[n, n];
			for (int i = 0; i < n; i++)
			{
				for (int j = 0; j <= i; j++)
				{
					double sum = a[i, j];
					for (int k = 0; k < j; k++)
						sum -= lower[i, k] * lower[j, k];
					if (i == j)
						lower[i, i] = sum > 0 ? Math.Sqrt(sum) : 0;
					else
						lower[i, j] = lower[j, j] != 0 ? sum / lower[j, j] : 0;
				}
			}
		}

		protected internal int degree;

		/// <summary>Knot vector (of the U direction on a surface).</summary>
		internal double[] adkd;

		/// <summary>The degree (of the U direction on a surface), under the short name.</summary>
		internal int adkc
		{
			get { return degree; }
			set { degree = value; }
		}

		protected NurbsBase(entityNatureType nature) : base(nature)
		{
		}

		protected NurbsBase(NurbsBase another) : base(another)
		{
			degree = another.degree;
			adkd = (double[])another.adkd?.Clone();
		}

		/// <summary>
		/// Copies another entity's degree and knots; the tessellation is made again on the next
		/// regeneration either way.
		/// </summary>
		protected NurbsBase(NurbsBase another, bool keepTessellation) : this(another)
		{
		}

		protected NurbsBase(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Clamped uniform knot vector for count control points: degree + 1 zeros, the inner knots
		/// evenly spaced, degree + 1 ones (count + degree + 1 knots in all).
		/// </summary>
		public static double[] UniformKnotVector(int degree, int count)
		{
			double[] knots = new double[count + degree + 1];
			int spans = count - degree;
			for (int i = 0; i < knots.Length; i++)
			{
				if (i <= degree)
					knots[i] = 0;
				else if (i >= count)
					knots[i] = 1;
				else
					knots[i] = (double)(i - degree) / spans;
			}
			return knots;
		}

		/// <summary>
		/// Solves the square system A X = B for every column of B by Gaussian elimination with
		/// partial pivoting; B is replaced by X. False (B left as it was) when A is singular.
		/// </summary>
		internal static bool LinearSystemSolve(double[,] A, ref double[,] B)
		{
			int n = A.GetLength(0), cols = B.GetLength(1);
			double[,] a = (double[,])A.Clone();
			double[,] x = (double[,])B.Clone();

			for (int k = 0; k < n; k++)
			{
				int pivot = k;
				for (int i = k + 1; i < n; i++)
					if (Math.Abs(a[i, k]) > Math.Abs(a[pivot, k])) pivot = i;
				if (Math.Abs(a[pivot, k]) < 1e-300)
					return false;
				if (pivot != k)
				{
					for (int j = 0; j < n; j++) { double t = a[k, j]; a[k, j] = a[pivot, j]; a[pivot, j] = t; }
					for (int j = 0; j < cols; j++) { double t = x[k, j]; x[k, j] = x[pivot, j]; x[pivot, j] = t; }
				}
				for (int i = k + 1; i < n; i++)
				{
					double f = a[i, k] / a[k, k];
					if (f == 0) continue;
					for (int j = k; j < n; j++) a[i, j] -= f * a[k, j];
					for (int j = 0; j < cols; j++) x[i, j] -= f * x[k, j];
				}
			}
			for (int k = n - 1; k >= 0; k--)
			{
				for (int j = 0; j < cols; j++)
				{
					double sum = x[k, j];
					for (int i = k + 1; i < n; i++) sum -= a[k, i] * x[i, j];
					x[k, j] = sum / a[k, k];
				}
			}
			B = x;
			return true;
		}

		/// <summary>
		/// Solves A X = B for a band matrix kept by rows: band[r, lower + c - r] is the entry of row r,
		/// column c, with lower entries left and upper entries right of the diagonal. B is replaced by
		/// X; false when the matrix is singular.
		/// </summary>
		internal static bool SolveBandSystem(double[,] band, ref double[,] B, int lower, int upper)
		{
			int n = band.GetLength(0);
			double[,] full = new double[n, n];
			for (int r = 0; r < n; r++)
			{
				for (int j = 0; j <= lower + upper && j < band.GetLength(1); j++)
				{
					int c = r + j - lower;
					if (c >= 0 && c < n)
						full[r, c] = band[r, j];
				}
			}
			return LinearSystemSolve(full, ref B);
		}

		/// <summary>
		/// The count of distinct values in a knot vector (each run of equal knots counted once).
		/// </summary>
		internal static int KnotLength(double[] knots)
		{
			int count = knots.Length > 0 ? 1 : 0;
			for (int i = 1; i < knots.Length; i++)
			{
				if (knots[i] != knots[i - 1])
					count++;
			}
			return count;
		}

		/// <summary>
		/// Least-squares solution x of A x = b (A with at least as many rows as columns) by Householder
		/// QR. Throws an ArithmeticException when the columns of A are dependent.
		/// </summary>
		internal static double[] SolveLinearSystemQR(double[,] A, double[] b)
		{
			int m = A.GetLength(0), n = A.GetLength(1);
			double[,] R = (double[,])A.Clone();
			double[] y = (double[])b.Clone();

			for (int k = 0; k < n; k++)
			{
				double norm = 0;
				for (int i = k; i < m; i++) norm += R[i, k] * R[i, k];
				norm = Math.Sqrt(norm);
				if (norm < 1e-300)
					throw new ArithmeticException("Dependent columns.");

				double alpha = R[k, k] > 0 ? -norm : norm;
				double[] v = new double[m];
				for (int i = k; i < m; i++) v[i] = R[i, k];
				v[k] -= alpha;
				double vv = 0;
				for (int i = k; i < m; i++) vv += v[i] * v[i];
				if (vv == 0)
					continue;

				for (int j = k; j < n; j++)
				{
					double dot = 0;
					for (int i = k; i < m; i++) dot += v[i] * R[i, j];
					double f = 2 * dot / vv;
					for (int i = k; i < m; i++) R[i, j] -= f * v[i];
				}
				double dy = 0;
				for (int i = k; i < m; i++) dy += v[i] * y[i];
				double fy = 2 * dy / vv;
				for (int i = k; i < m; i++) y[i] -= fy * v[i];
			}

			double[] x = new double[n];
			for (int k = n - 1; k >= 0; k--)
			{
				double sum = y[k];
				for (int j = k + 1; j < n; j++) sum -= R[k, j] * x[j];
				if (Math.Abs(R[k, k]) < 1e-300)
					throw new ArithmeticException("Dependent columns.");
				x[k] = sum / R[k, k];
			}
			return x;
		}

		/// <summary>
		/// Brings u into the range of the knots (first to last knot).
		/// </summary>
		internal static void Clamp(ref double u, double[] knots, double domainLength)
		{
			u = Math.Max(knots[0], Math.Min(knots[knots.Length - 1], u));
		}

		/// <summary>
		/// The binomial coefficient n over k.
		/// </summary>
		public static double Binomial(int n, int k)
		{
			if (k < 0 || k > n)
				return 0;

			double result = 1;
			for (int i = 1; i <= k; i++)
				result = result * (n - k + i) / i;
			return result;
		}

		/// <summary>
		/// Knots for interpolating points at the parameters uk with a degree p curve, by averaging
		/// (The NURBS Book, 9.8): p + 1 zeros, each inner knot the mean of p consecutive
		/// parameters, p + 1 ones. knots is made anew unless it already has uk.Length + p + 1
		/// entries.
		/// </summary>
		internal static void AveragedKnots(double[] uk, int p, ref double[] knots)
		{
			int n = uk.Length - 1;
			if (knots == null || knots.Length != n + p + 2)
				knots = new double[n + p + 2];
			for (int i = 0; i <= p; i++)
			{
				knots[i] = 0.0;
				knots[n + 1 + i] = 1.0;
			}
			for (int j = 1; j <= n - p; j++)
			{
				double sum = 0.0;
				for (int i = j; i < j + p; i++)
					sum += uk[i];
				knots[j + p] = sum / p;
			}
		}

		/// <summary>
		/// The (p + 1) x (p + 1) matrix M that turns the control points P of a degree p Bezier
		/// curve into the coefficients a of its power form, a = M P:
		/// M[i, j] = (-1)^(i - j) C(p, i) C(i, j) for j &lt;= i, zero above the diagonal.
		/// </summary>
		internal static double[,] BezierToPowerMatrix(int p)
		{
			double[,] m = new double[p + 1, p + 1];
			for (int i = 0; i <= p; i++)
			{
				for (int j = 0; j <= i; j++)
					m[i, j] = ((i - j) % 2 == 0 ? 1 : -1) * Binomial(p, i) * Binomial(i, j);
			}
			return m;
		}

		/// <summary>
		/// The inverse of the lower triangular (p + 1) x (p + 1) matrix m made by
		/// <see cref="BezierToPowerMatrix"/>, by forward substitution: it turns power-form
		/// coefficients back into Bezier control points.
		/// </summary>
		internal static double[,] PowerToBezierMatrix(int p, double[,] m)
		{
			double[,] inverse = new double[p + 1, p + 1];
			for (int k = 0; k <= p; k++)
			{
				inverse[k, k] = 1.0 / m[k, k];
				for (int i = k + 1; i <= p; i++)
				{
					double sum = 0;
					for (int j = k; j < i; j++)
						sum += m[i, j] * inverse[j, k];
					inverse[i, k] = -sum / m[i, i];
				}
			}
			return inverse;
		}

		/// <summary>
		/// The Bernstein polynomial B(i, n) at u.
		/// </summary>
		public static double Bernstain(int i, int n, double u)
		{
			if (i < 0 || i > n)
				return 0;

			return Binomial(n, i) * Math.Pow(u, i) * Math.Pow(1 - u, n - i);
		}

		/// <summary>
		/// The derivative of the Bernstein polynomial B(i, n) at u.
		/// </summary>
		public static double BernstainDer(int i, int n, double u)
		{
			return n * (Bernstain(i - 1, n - 1, u) - Bernstain(i, n - 1, u));
		}

		/// <summary>
		/// Parameters of the points q in [0, 1] proportional to the chord length up to each point,
		/// or with squareRoot to the sum of the square roots of the chords (centripetal);
		/// returns the total of what was summed.
		/// </summary>
		public static double ChordLengthParametrization<T>(IList<T> q, out double[] u, bool squareRoot = false) where T : Point3D
		{
			u = new double[q.Count];
			double total = 0;
			for (int i = 1; i < q.Count; i++)
			{
				double chord = Point3D.Distance(q[i - 1], q[i]);
				total += squareRoot ? Math.Sqrt(chord) : chord;
				u[i] = total;
			}

			if (q.Count > 0)
				u[q.Count - 1] = 1;
			for (int i = 1; i < q.Count - 1; i++)
				u[i] = total > 0 ? u[i] / total : (double)i / (q.Count - 1);
			return total;
		}
	}
}
