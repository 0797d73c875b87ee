/*
 * Fills part of a column-major matrix held in a flat array. FillBand writes offValue into the
 * strictly upper triangle, the strictly lower triangle or every entry, chosen by the first
 * character of uplo. It then writes diagonalValue on the diagonal.
 */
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

	public void FillBand(string uplo, int rows, int columns, double offValue, double diagonalValue, ref double[] matrix, int offset, int leadingDimension)
	{
		int row = 0;
		int column = 0;
		int index = 0;
		// Makes row and column 1-based: entry (row, column) sits at offset + (row−1) +
		// (column−1)·leadingDimension. For example, with offset 0 and leadingDimension 4, entry
		// (2, 3) is at index 9.
		int baseOffset = -1 - leadingDimension + offset;
		uplo = uplo.Substring(0, 1);
		if (matcher.IsSameInitial(uplo, StringResources.GetString(923160912)))
		{
			column = 2;
			while (column <= columns)
			{
				index = column * leadingDimension + baseOffset;
				row = 1;
				while (row <= System.Math.Min(column - 1, rows))
				{
					matrix[row + index] = offValue;
					row++;
				}

				column++;
			}
		}
		else if (matcher.IsSameInitial(uplo, StringResources.GetString(923160904)))
		{
			column = 1;
			while (column <= System.Math.Min(rows, columns))
			{
				index = column * leadingDimension + baseOffset;
				row = column + 1;
				while (row <= rows)
				{
					matrix[row + index] = offValue;
					row++;
				}

				column++;
			}
		}
		else
		{
			column = 1;
			while (column <= columns)
			{
				index = column * leadingDimension + baseOffset;
				row = 1;
				while (row <= rows)
				{
					matrix[row + index] = offValue;
					row++;
				}

				column++;
			}
		}

		// Runs for every uplo over min(rows, columns) entries, so it overwrites the diagonal that
		// the full fill set to offValue.
		row = 1;
		while (row <= System.Math.Min(rows, columns))
		{
			matrix[row + row * leadingDimension + baseOffset] = diagonalValue;
			row++;
		}
	}
}
