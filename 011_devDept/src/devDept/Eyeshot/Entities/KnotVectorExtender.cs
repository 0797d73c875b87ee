using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>
	/// Knot vector routines shared by the NURBS curve and surface (The NURBS Book, chapters 2
	/// and 5); the plain ones also extend double[]. Spans are counted as in the book: span i holds the parameters in
	/// [knots[i], knots[i + 1]).
	/// </summary>
	internal static partial class KnotVectorExtender
	{
		/// <summary>
		/// The number of control points along one direction of a surface net: along the second
		/// index when alongSecond, else along the first.
		/// </summary>
		internal static int Num(Point4D[,] net, bool alongSecond)
		{
			return net.GetLength(alongSecond ? 1 : 0);
		}

		/// <summary>
		/// The i-th control point of row n of a surface net, the row running along the second index
		/// (net[n, i]) when alongSecond, else along the first (net[i, n]).
		/// </summary>
		internal static Point4D Get(Point4D[,] net, int i, int n, bool alongSecond)
		{
			return alongSecond ? net[n, i] : net[i, n];
		}

		/// <summary>
		/// The span index of u, for n the index of the last control point and p the degree
		/// (A2.1). The end of the domain falls in the last non-empty span.
		/// </summary>
		internal static int FindSpan(double[] knots, int n, int p, double u)
		{
			if (u >= knots[n + 1])
				return n;
			if (u <= knots[p])
				return p;

			int low = p, high = n + 1;
			int mid = (low + high) / 2;
			while (u < knots[mid] || u >= knots[mid + 1])
			{
				if (u < knots[mid])
					high = mid;
				else
					low = mid;
				mid = (low + high) / 2;
			}
			return mid;
		}

		/// <summary>The p + 1 basis functions that are not zero at u in span i (A2.2).</summary>
		internal static double[] BasisFuns(double[] knots, int i, double u, int p)
		{
			double[] n = new double[p + 1];
			double[] left = new double[p + 1];
			double[] right = new double[p + 1];
			n[0] = 1.0;
			for (int j = 1; j <= p; j++)
			{
				left[j] = u - knots[i + 1 - j];
				right[j] = knots[i + j] - u;
				double saved = 0.0;
				for (int r = 0; r < j; r++)
				{
					double temp = n[r] / (right[r + 1] + left[j - r]);
					n[r] = saved + right[r + 1] * temp;
					saved = left[j - r] * temp;
				}
				n[j] = saved;
			}
			return n;
		}

		/// <summary>
		/// The basis functions not zero at u in span i and their derivatives up to order d
		/// (A2.3): result[k, j] is the k-th derivative of the j-th function.
		/// </summary>
		internal static double[,] DersBasisFuns(double[] knots, int i, double u, int p, int d)
		{
			double[,] ders = new double[d + 1, p + 1];
			double[,] ndu = new double[p + 1, p + 1];
			double[] left = new double[p + 1];
			double[] right = new double[p + 1];
			ndu[0, 0] = 1.0;
			for (int j = 1; j <= p; j++)
			{
				left[j] = u - knots[i + 1 - j];
				right[j] = knots[i + j] - u;
				double saved = 0.0;
				for (int r = 0; r < j; r++)
				{
					ndu[j, r] = right[r + 1] + left[j - r];
					double temp = ndu[r, j - 1] / ndu[j, r];
					ndu[r, j] = saved + right[r + 1] * temp;
					saved = left[j - r] * temp;
				}
				ndu[j, j] = saved;
			}
			for (int j = 0; j <= p; j++)
				ders[0, j] = ndu[j, p];

			double[,] a = new double[2, p + 1];
			for (int r = 0; r <= p; r++)
			{
				int s1 = 0, s2 = 1;
				a[0, 0] = 1.0;
				for (int k = 1; k <= d; k++)
				{
					double dd = 0.0;
					int rk = r - k, pk = p - k;
					if (r >= k)
					{
						a[s2, 0] = a[s1, 0] / ndu[pk + 1, rk];
						dd = a[s2, 0] * ndu[rk, pk];
					}
					int j1 = rk >= -1 ? 1 : -rk;
					int j2 = r - 1 <= pk ? k - 1 : p - r;
					for (int j = j1; j <= j2; j++)
					{
						a[s2, j] = (a[s1, j] - a[s1, j - 1]) / ndu[pk + 1, rk + j];
						dd += a[s2, j] * ndu[rk + j, pk];
					}
					if (r <= pk)
					{
						a[s2, k] = -a[s1, k - 1] / ndu[pk + 1, r];
						dd += a[s2, k] * ndu[r, pk];
					}
					ders[k, r] = dd;
					int t = s1; s1 = s2; s2 = t;
				}
			}

			int f = p;
			for (int k = 1; k <= d; k++)
			{
				for (int j = 0; j <= p; j++)
					ders[k, j] *= f;
				f *= p - k;
			}
			return ders;
		}

		/// <summary>The single basis function N(i, p) at u (A2.4).</summary>
		internal static double OneBasisFun(double[] knots, int i, double u, int p)
		{
			int m = knots.Length - 1;
			if ((i == 0 && u == knots[0]) || (i == m - p - 1 && u == knots[m]))
				return 1.0;
			if (u < knots[i] || u >= knots[i + p + 1])
				return 0.0;

			double[] n = new double[p + 1];
			for (int j = 0; j <= p; j++)
				n[j] = u >= knots[i + j] && u < knots[i + j + 1] ? 1.0 : 0.0;
			for (int k = 1; k <= p; k++)
			{
				double saved = n[0] == 0.0 ? 0.0 : (u - knots[i]) * n[0] / (knots[i + k] - knots[i]);
				for (int j = 0; j < p - k + 1; j++)
				{
					double uLeft = knots[i + j + 1];
					double uRight = knots[i + j + k + 1];
					if (n[j + 1] == 0.0)
					{
						n[j] = saved;
						saved = 0.0;
					}
					else
					{
						double temp = n[j + 1] / (uRight - uLeft);
						n[j] = saved + (uRight - u) * temp;
						saved = (u - uLeft) * temp;
					}
				}
			}
			return n[0];
		}

		/// <summary>
		/// The span k of u, as for knot insertion (knots[k] &lt;= u &lt; knots[k + 1], the domain
		/// end in the last non-empty span), and the multiplicity s of u in the knots.
		/// </summary>
		internal static void FindSpanMult(double[] knots, double u, int p, out int k, out int s)
		{
			k = FindSpan(knots, knots.Length - p - 2, p, u);
			s = 0;
			foreach (double knot in knots)
			{
				if (knot == u)
					s++;
			}
		}

		/// <summary>
		/// The first knot strictly inside the domain that appears at least minMultiplicity times:
		/// index is its last occurrence (where knot insertion adds copies after it and a split
		/// cuts) and multiplicity its count. False when there is none.
		/// </summary>
		internal static bool FindMultipleKnots(double[] knots, int degree, int minMultiplicity, out int index, out int multiplicity)
		{
			int end = knots.Length - degree - 1;
			int i = degree + 1;
			while (i < end)
			{
				int j = i;
				while (j + 1 < end && knots[j + 1] == knots[i])
					j++;
				int count = j - i + 1;
				if (count >= minMultiplicity && knots[i] > knots[degree] && knots[i] < knots[end])
				{
					index = j;
					multiplicity = count;
					return true;
				}
				i = j + 1;
			}
			index = -1;
			multiplicity = 0;
			return false;
		}

		/// <summary>
		/// Whether the knots suit a curve of the degree with count control points: count + degree + 1
		/// knots, none smaller than the one before. What is wrong goes to log.
		/// </summary>
		internal static bool IsValid(double[] knots, int degree, int count, System.Text.StringBuilder log)
		{
			if (knots.Length != count + degree + 1)
			{
				log?.AppendLine($"Knot count {knots.Length} does not match {count} control points of degree {degree}");
				return false;
			}
			return IsValid(knots, degree, log);
		}

		/// <summary>
		/// Whether the knots are at least 2 * (degree + 1) and none smaller than the one before.
		/// What is wrong goes to log.
		/// </summary>
		internal static bool IsValid(double[] knots, int degree, System.Text.StringBuilder log)
		{
			if (degree < 1 || knots.Length < 2 * (degree + 1))
			{
				log?.AppendLine($"Too few knots ({knots.Length}) for degree {degree}");
				return false;
			}
			for (int i = 1; i < knots.Length; i++)
			{
				if (knots[i] < knots[i - 1])
				{
					log?.AppendLine($"Knot {i} is smaller than the one before");
					return false;
				}
			}
			return true;
		}

		/// <summary>How many times the knot at index appears in the knot vector.</summary>
		internal static int Multiplicity(double[] knots, int index)
		{
			double value = knots[index];
			int count = 0;
			foreach (double knot in knots)
			{
				if (knot == value)
					count++;
			}
			return count;
		}

		/// <summary>The count of non-empty spans in the domain of a curve of count control points.</summary>
		internal static int SpanCount(double[] knots, int degree, int count)
		{
			int spans = 0;
			for (int i = degree; i < count; i++)
			{
				if (knots[i] < knots[i + 1])
					spans++;
			}
			return spans;
		}

		/// <summary>Whether the first and the last degree + 1 knots are equal.</summary>
		internal static void IsClamped(double[] knots, int degree, int count, out bool isStartClamped, out bool isEndClamped)
		{
			isStartClamped = true;
			isEndClamped = true;
			int last = count + degree;
			for (int i = 1; i <= degree; i++)
			{
				if (knots[i] != knots[0])
					isStartClamped = false;
				if (knots[last - i] != knots[last])
					isEndClamped = false;
			}
		}

		/// <summary>The first knot.</summary>
		internal static double Left(this double[] knots)
		{
			return knots[0];
		}

		/// <summary>The last knot.</summary>
		internal static double Right(this double[] knots)
		{
			return knots[knots.Length - 1];
		}

		/// <summary>Adds offset to every knot.</summary>
		internal static void Offset(this double[] knots, double offset)
		{
			for (int i = 0; i < knots.Length; i++)
				knots[i] += offset;
		}

		/// <summary>Multiplies every knot by factor.</summary>
		internal static void Scale(this double[] knots, double factor)
		{
			for (int i = 0; i < knots.Length; i++)
				knots[i] *= factor;
		}

		/// <summary>
		/// Reverses the knot vector in place over the same range: knot i becomes
		/// first + last - knot (m - i), so the curve runs backwards on the same domain once its
		/// control points are reversed too.
		/// </summary>
		internal static void Reverse(double[] knots)
		{
			int m = knots.Length - 1;
			double sum = knots[0] + knots[m];
			for (int i = 0; i <= m / 2; i++)
			{
				double a = knots[i];
				knots[i] = sum - knots[m - i];
				knots[m - i] = sum - a;
			}
		}
	}
}
