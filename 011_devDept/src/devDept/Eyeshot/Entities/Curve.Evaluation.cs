using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve
	{
		/// <summary>
		/// Position and derivatives up to order d of a rational curve at u (The NURBS Book, A4.2):
		/// the derivatives of the weighted points are worked out first, then divided through by
		/// the weight function.
		/// </summary>
		private Vector3D[] RationalDerivatives(double u, int d)
		{
			double[,] aders = HomogeneousDerivatives(u, d, true);
			Vector3D[] ck = new Vector3D[d + 1];
			for (int k = 0; k <= d; k++)
			{
				double x = aders[k, 0], y = aders[k, 1], z = aders[k, 2];
				for (int i = 1; i <= k; i++)
				{
					double b = Binomial(k, i) * aders[i, 3];
					x -= b * ck[k - i].X;
					y -= b * ck[k - i].Y;
					z -= b * ck[k - i].Z;
				}
				ck[k] = new Vector3D(x / aders[0, 3], y / aders[0, 3], z / aders[0, 3]);
			}
			return ck;
		}

		/// <summary>
		/// Position and derivatives up to order d of a non-rational curve at u (The NURBS Book,
		/// A3.2); those above the degree are zero.
		/// </summary>
		private Vector3D[] NonRationalDerivatives(double u, int d)
		{
			double[,] ders = HomogeneousDerivatives(u, d, false);
			Vector3D[] ck = new Vector3D[d + 1];
			for (int k = 0; k <= d; k++)
				ck[k] = new Vector3D(ders[k, 0], ders[k, 1], ders[k, 2]);
			return ck;
		}

		/// <summary>
		/// Derivatives up to order d at u of the control points taken as they are (weighted X, Y,
		/// Z and W when withWeights, else X, Y, Z): result[k, c] is coordinate c of the k-th one.
		/// </summary>
		private double[,] HomogeneousDerivatives(double u, int d, bool withWeights)
		{
			double[,] result = new double[d + 1, 4];
			int du = Math.Min(d, degree);
			int span = KnotVectorExtender.FindSpan(adkd, acdr.Length - 1, degree, u);
			double[,] nders = KnotVectorExtender.DersBasisFuns(adkd, span, u, degree, du);
			for (int k = 0; k <= du; k++)
			{
				for (int j = 0; j <= degree; j++)
				{
					Point4D p = acdr[span - degree + j];
					double n = nders[k, j];
					result[k, 0] += n * p.X;
					result[k, 1] += n * p.Y;
					result[k, 2] += n * p.Z;
					result[k, 3] += n * (withWeights ? p.W : 1.0);
				}
			}
			return result;
		}

		/// <summary>
		/// Fills the node table of <see cref="AdaptiveIntegrate"/>: nested Clenshaw-Curtis rules on
		/// cosine-spaced nodes with 4, 8, 16 and 32 intervals, normalised to a unit interval. Level
		/// I (53, 49, 43, 33 for N = 4, 8, 16, 32) holds at I + 1 the value 1 - cos(pi / N) that
		/// places and steps the new nodes, at I the weight of the halved end-point sum, and at
		/// I - s the weight of stored sample s: the centre, then the node pairs in the order they
		/// were added (pi/4; pi/8, 3pi/8; pi/16, ...).
		/// </summary>
		private static void BuildQuadratureTable(double[] table)
		{
			int index = 53;
			for (int n = 4, count = 1; n <= 32; n *= 2, count *= 2)
			{
				table[index + 1] = 1.0 - Math.Cos(Math.PI / n);
				table[index] = ClenshawCurtisWeight(n, 0);
				for (int s = 1; s <= 2 * count; s++)
				{
					// Sample 1 is the centre; sample s of block b (2^(b-1) < s <= 2^b) is the pair
					// at angle (2m - 1) pi / 2^(b + 1), m = s - 2^(b-1).
					int j;
					if (s == 1)
					{
						j = n / 2;
					}
					else
					{
						int block = 1;
						while ((1 << block) < s)
							block++;
						int m = s - (1 << (block - 1));
						j = (2 * m - 1) * n / (1 << (block + 1));
					}
					table[index - s] = ClenshawCurtisWeight(n, j) / 2.0;
				}
				index -= 2 * count + 2;
			}
		}

		/// <summary>
		/// Weight of node j = 0..n of the n-interval Clenshaw-Curtis rule on [-1, 1] (n even).
		/// </summary>
		private static double ClenshawCurtisWeight(int n, int j)
		{
			double sum = 0.0;
			for (int k = 1; k <= n / 2; k++)
			{
				double b = k == n / 2 ? 1.0 : 2.0;
				sum += b * Math.Cos(2.0 * k * j * Math.PI / n) / (4.0 * k * k - 1.0);
			}
			double c = j == 0 || j == n ? 1.0 : 2.0;
			return c / n * (1.0 - sum);
		}

		/// <summary>How many knots equal value.</summary>
		private static int Multiplicity(double[] knots, double value)
		{
			int count = 0;
			foreach (double knot in knots)
			{
				if (knot == value)
					count++;
			}
			return count;
		}
	}
}
