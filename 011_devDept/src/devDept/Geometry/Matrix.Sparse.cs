namespace devDept.Geometry
{
	public static partial class Matrix
	{
		/// <summary>
		/// The transpose of a sparse matrix of the given size kept as rows of coefficients: row j
		/// of the result holds, for each row i holding column j, the coefficient (i, value).
		/// </summary>
		public static Equation[] Transpose(int columns, int rows, Equation[] a)
		{
			Equation[] t = new Equation[columns];
			for (int j = 0; j < columns; j++)
				t[j] = new Equation();

			for (int i = 0; i < rows; i++)
			{
				foreach (Coefficient c in a[i].Coefficients)
					t[c.Pos].Add(i, c.Val);
			}

			return t;
		}

		/// <summary>
		/// The product of two sparse matrices kept as rows of coefficients, when it is a band
		/// matrix of the given width: row r of the result keeps the entry of column c at
		/// [r, (width - 1) / 2 + c - r], the layout the band solver reads.
		/// </summary>
		public static double[,] Multiply(Equation[] a, Equation[] b, int bandWidth)
		{
			int lower = (bandWidth - 1) / 2;
			double[,] band = new double[a.Length, bandWidth];
			for (int r = 0; r < a.Length; r++)
			{
				foreach (Coefficient ak in a[r].Coefficients)
				{
					foreach (Coefficient bc in b[ak.Pos].Coefficients)
					{
						int j = lower + bc.Pos - r;
						if (j >= 0 && j < bandWidth)
							band[r, j] += ak.Val * bc.Val;
					}
				}
			}

			return band;
		}
	}
}
