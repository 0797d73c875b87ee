using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public abstract partial class NurbsBase
	{
		/// <summary>
		/// Chord length parametrization of the points q[start] to q[end - 1]: lengths holds the
		/// length summed up to each point (of the square roots of the chords with squareRoot), u
		/// the same divided by the total, in [0, 1]. Returns the total.
		/// </summary>
		public static double ChordLengthParametrization<T>(int start, int end, IList<T> q, out double[] lengths, out double[] u, bool squareRoot = false) where T : Point3D
		{
			int count = end - start;
			lengths = new double[count];
			double total = 0;
			for (int i = 1; i < count; i++)
			{
				double chord = Point3D.Distance(q[start + i - 1], q[start + i]);
				total += squareRoot ? Math.Sqrt(chord) : chord;
				lengths[i] = total;
			}

			ChordLengthParametrization(count, lengths, total, out u, squareRoot);
			return total;
		}

		/// <summary>
		/// The first count summed lengths divided by their total, the last set to exactly 1 (the
		/// lengths were summed as squareRoot says; dividing is the same either way).
		/// </summary>
		public static void ChordLengthParametrization(int count, double[] lengths, double total, out double[] u, bool squareRoot = false)
		{
			u = new double[count];
			for (int i = 1; i < count - 1; i++)
				u[i] = total > 0 ? lengths[i] / total : (double)i / (count - 1);
			if (count > 1)
				u[count - 1] = 1;
		}
	}
}
