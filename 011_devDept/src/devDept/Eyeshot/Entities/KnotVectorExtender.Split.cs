namespace devDept.Eyeshot.Entities
{
	internal static partial class KnotVectorExtender
	{
		/// <summary>
		/// What splitting at u (in span k, see <see cref="FindSpanMult(double[], double, int, out int, out int)"/>)
		/// takes, for n the index of the last control point and p the degree: returns how many
		/// copies of u must be inserted to raise its multiplicity to p, and splitIndex is the index
		/// of the control point the curve passes through at u once they are (the last occurrence
		/// of u then sits at splitIndex + p).
		/// </summary>
		internal static int Split(double[] knots, double u, int k, int n, int p, out int splitIndex)
		{
			int s = 0;
			for (int i = 0; i <= n + p + 1; i++)
			{
				if (knots[i] == u)
					s++;
			}

			splitIndex = k - s;
			return System.Math.Max(0, p - s);
		}
	}
}
