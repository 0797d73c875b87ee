using System;

internal sealed class AuxiliaryRoutines
{
	private StringMatcher matcher;

	public AuxiliaryRoutines(StringMatcher matcher)
	{
		this.matcher = matcher;
	}

	public AuxiliaryRoutines()
	{
		StringMatcher stringMatcher = new StringMatcher();
		matcher = stringMatcher;
	}

	/// <summary>
	/// Sets the part chosen by uplo to offValue and the diagonal to diagonalValue; only the first
	/// letter of uplo is used. Column-major and 1-based: (i,j) is at
	/// offset+(i-1)+(j-1)*leadingDimension.
	/// </summary>
	public void FillBand(string uplo, int rows, int columns, double offValue, double diagonalValue, ref double[] matrix, int offset, int leadingDimension)
	{
		int num = 0;
		int num2 = 0;
		int index = 0;
		int num3 = -1 - leadingDimension + offset;
		uplo = uplo.Substring(0, 1);
		if (matcher.IsSameInitial(uplo, StringResources.GetString(923160912)))
		{
			// Above the diagonal; column 1 has no such entries. For 3x3 it sets (1,2), (1,3) and
			// (2,3).
			num2 = 2;
			while (num2 <= columns)
			{
				index = num2 * leadingDimension + num3;
				num = 1;
				while (num <= System.Math.Min(num2 - 1, rows))
				{
					matrix[num + index] = offValue;
					num++;
				}

				num2++;
			}
		}
		else if (matcher.IsSameInitial(uplo, StringResources.GetString(923160904)))
		{
			// Below the diagonal, rows j+1 to rows.
			num2 = 1;
			while (num2 <= System.Math.Min(rows, columns))
			{
				index = num2 * leadingDimension + num3;
				num = num2 + 1;
				while (num <= rows)
				{
					matrix[num + index] = offValue;
					num++;
				}

				num2++;
			}
		}
		else
		{
			// Any other letter fills the whole matrix.
			num2 = 1;
			while (num2 <= columns)
			{
				index = num2 * leadingDimension + num3;
				num = 1;
				while (num <= rows)
				{
					matrix[num + index] = offValue;
					num++;
				}

				num2++;
			}
		}

		// The diagonal is written last, so it overrides offValue in the full case.
		num = 1;
		while (num <= System.Math.Min(rows, columns))
		{
			matrix[num + num * leadingDimension + num3] = diagonalValue;
			num++;
		}
	}
}
