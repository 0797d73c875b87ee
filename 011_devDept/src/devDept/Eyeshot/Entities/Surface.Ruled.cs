using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Surface
	{
		/// <summary>
		/// The ruled surface between two curves (The NURBS Book, 10.3): copies of both are brought
		/// to the same degree, the domain [0, 1] and the same knots; the U direction runs along
		/// them and the V direction, of degree 1, from the first to the second.
		/// </summary>
		public static Surface Ruled(Curve first, Curve second)
		{
			Curve a = (Curve)first.Clone();
			Curve b = (Curve)second.Clone();

			if (a.adkc < b.adkc)
				a.DegreeElevate(b.adkc - a.adkc);
			else if (b.adkc < a.adkc)
				b.DegreeElevate(a.adkc - b.adkc);

			NormalizeDomain(a);
			NormalizeDomain(b);

			double[] missingInA = MissingKnots(a.adkd, b.adkd);
			double[] missingInB = MissingKnots(b.adkd, a.adkd);
			if (missingInA.Length > 0)
				a.RefineKnotVector(missingInA);
			if (missingInB.Length > 0)
				b.RefineKnotVector(missingInB);

			int count = a.acdr.Length;
			Point4D[,] controlPoints = new Point4D[count, 2];
			for (int i = 0; i < count; i++)
			{
				controlPoints[i, 0] = (Point4D)a.acdr[i].Clone();
				controlPoints[i, 1] = (Point4D)b.acdr[i].Clone();
			}
			return new Surface(a.adkc, (double[])a.adkd.Clone(), 1, new double[] { 0, 0, 1, 1 }, controlPoints);
		}

		/// <summary>Maps the knots onto [0, 1], the domain ends exactly onto 0 and 1.</summary>
		private static void NormalizeDomain(Curve curve)
		{
			Interval domain = curve.Domain;
			double[] knots = curve.adkd;
			for (int i = 0; i < knots.Length; i++)
				knots[i] = knots[i] <= domain.t0 ? 0.0 : knots[i] >= domain.t1 ? 1.0 : (knots[i] - domain.t0) / domain.Length;
		}

		/// <summary>
		/// The knots of other that knots lacks, each as many times as it is short, in increasing
		/// order; knots closer than 1e-10 on the [0, 1] domain count as one.
		/// </summary>
		private static double[] MissingKnots(double[] knots, double[] other)
		{
			List<double> missing = new List<double>();
			int i = 0, j = 0;
			while (j < other.Length)
			{
				if (i < knots.Length && Math.Abs(knots[i] - other[j]) < 1e-10)
				{
					i++;
					j++;
				}
				else if (i < knots.Length && knots[i] < other[j])
				{
					i++;
				}
				else
				{
					missing.Add(other[j]);
					j++;
				}
			}
			return missing.ToArray();
		}
	}
}
