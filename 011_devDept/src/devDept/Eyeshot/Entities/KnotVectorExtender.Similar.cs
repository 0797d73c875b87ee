using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	internal static partial class KnotVectorExtender
	{
		/// <summary>
		/// The smallest gap two different knots may have: a billionth of the domain (from knot
		/// degree to the knot degree places from the end).
		/// </summary>
		internal static double MinAcceptableKnotDistance(double[] knots, int degree)
		{
			return Utility.DomainTolerance * Math.Abs(knots[knots.Length - degree - 1] - knots[degree]);
		}

		/// <summary>
		/// The first interior knot value closer than min to the value before it (but not equal):
		/// index is its last occurrence and multiplicity its count. False when there is none.
		/// </summary>
		internal static bool GetFirstSimilarKnotIndex(double[] knots, int degree, double min, out int index, out int multiplicity)
		{
			int end = knots.Length - degree - 1;
			for (int i = degree + 1; i < end; i++)
			{
				double gap = knots[i] - knots[i - 1];
				if (gap > 0 && gap < min)
				{
					index = i;
					while (index + 1 < end && knots[index + 1] == knots[i])
						index++;
					multiplicity = index - i + 1;
					return true;
				}
			}

			index = -1;
			multiplicity = 0;
			return false;
		}

		/// <summary>
		/// Like <see cref="FindSpanMult(double[], double, int, out int, out int)"/>, with u first
		/// moved onto a knot nearer than eps, so that no knot is made that close to another.
		/// </summary>
		internal static void FindSpanMult(double[] knots, ref double u, int p, double eps, out int k, out int s)
		{
			foreach (double knot in knots)
			{
				if (knot != u && Math.Abs(knot - u) < eps)
				{
					u = knot;
					break;
				}
			}

			FindSpanMult(knots, u, p, out k, out s);
		}
	}
}
