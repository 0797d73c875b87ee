/*
 * Solves a triangular system held in band storage and writes the solution over a strided vector.
 * The arguments are checked first. Then the triangle shape, plain or transposed solve, and unit or
 * general stride together pick one of eight loop nests. In the upper shape the diagonal sits in
 * band row bandWidth + 1 with the superdiagonals above it. In the lower shape it sits in band row
 * 1 with the subdiagonals below it.
 */
using System;

internal sealed class BandTriangularSolver
{
	private StringMatcher matcher;
	private ErrorLog errorLog;

	public BandTriangularSolver(StringMatcher matcher, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.errorLog = errorLog;
	}

	public BandTriangularSolver()
	{
		StringMatcher stringMatcher = new StringMatcher();
		ErrorLog log = new ErrorLog();
		matcher = stringMatcher;
		errorLog = log;
	}

	/// <summary>
	/// order is the matrix size and bandWidth the number of off-diagonals. bandLeading is the
	/// stride between band columns, and increment is the vector stride, which may be negative but
	/// not zero.
	/// </summary>
	public void SolveTriangularBand(string triangle, string operation, string diagonal, int order, int bandWidth, double[] band, int bandOffset, int bandLeading, ref double[] vector, int vectorOffset, int increment)
	{
		int column = 0;
		int row = 0;
		double value = 0.0;
		int vectorBase;
		int position = 0;
		int start = 0;
		int index = 0;
		int shift = 0;
		int bandBase = 0;
		int bandShift;
		int info = 0;
		int diagonalRow = 0;
		bool nonUnit = false;
		// Lets a 1-based pair be read as band[i + j * bandLeading + bandShift]: with bandOffset 0
		// and bandLeading 3, element (2, 2) is at 2 + 6 - 4 = 4, which is (2 - 1) + (2 - 1) * 3.
		bandShift = -1 - bandLeading + bandOffset;
		vectorBase = -1 + vectorOffset;
		// Only the first character of each code takes part in the checks; an empty string throws
		// here.
		triangle = triangle.Substring(0, 1);
		operation = operation.Substring(0, 1);
		diagonal = diagonal.Substring(0, 1);
		info = 0;
		// info is the parameter number of the first bad argument: 1 to 3 for the codes, 4 order, 5
		// bandWidth, 7 bandLeading, 9 increment. The vector is left untouched. bandLeading must
		// reach bandWidth + 1 so that one band column holds the diagonal and every off-diagonal.
		if (!matcher.IsSameInitial(triangle, StringResources.GetString(923160912)) && !matcher.IsSameInitial(triangle, StringResources.GetString(923160904)))
		{
			info = 1;
		}
		else if (!matcher.IsSameInitial(operation, StringResources.GetString(923160896)) && !matcher.IsSameInitial(operation, StringResources.GetString(923160620)) && !matcher.IsSameInitial(operation, StringResources.GetString(923160612)))
		{
			info = 2;
		}
		else if (!matcher.IsSameInitial(diagonal, StringResources.GetString(923160912)) && !matcher.IsSameInitial(diagonal, StringResources.GetString(923160896)))
		{
			info = 3;
		}
		else if (order < 0)
		{
			info = 4;
		}
		else if (bandWidth < 0)
		{
			info = 5;
		}
		else if (bandLeading < bandWidth + 1)
		{
			info = 7;
		}
		else if (increment == 0)
		{
			info = 9;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923158811), info);
			return;
		}
		if (order == 0)
		{
			return;
		}
		// Any other diagonal code treats the diagonal as all ones, and its band entries are never
		// read.
		nonUnit = matcher.IsSameInitial(diagonal, StringResources.GetString(923160896));
		// With a negative stride, logical entry 1 is stored last: order 3 and increment -2 give
		// start 5, so entries 1, 2, 3 sit at 1-based positions 5, 3, 1 from vectorOffset. With
		// increment 1, start is unused because the contiguous loops index directly.
		if (increment <= 0)
		{
			start = 1 - (order - 1) * increment;
		}
		else if (increment != 1)
		{
			start = 1;
		}
		// Plain solve, column by column: once x(j) is final, it is scaled by its band column and
		// subtracted from the entries it still affects. Zero entries are skipped because they
		// change nothing.
		if (matcher.IsSameInitial(operation, StringResources.GetString(923160896)))
		{
			if (matcher.IsSameInitial(triangle, StringResources.GetString(923160912)))
			{
				// shift = diagonalRow - column maps row i of column j to band row i + bandWidth +
				// 1 - j. Columns run from order down to 1 because each x(j) depends only on later
				// entries.
				diagonalRow = bandWidth + 1;
				if (increment == 1)
				{
					for (column = order; column >= 1; column--)
					{
						if (vector[column + vectorBase] != 0.0)
						{
							shift = diagonalRow - column;
							if (nonUnit)
							{
								vector[column + vectorBase] /= band[diagonalRow + column * bandLeading + bandShift];
							}
							value = vector[column + vectorBase];
							bandBase = column * bandLeading + bandShift;
							for (row = column - 1; row >= Math.Max(1, column - bandWidth); row--)
							{
								vector[row + vectorBase] += -value * band[shift + row + bandBase];
							}
						}
					}
					return;
				}
				// Moves start to the stored position of x(order). start is stepped back before
				// use, so index begins at x(column - 1), the first entry updated.
				start += (order - 1) * increment;
				position = start;
				for (column = order; column >= 1; column--)
				{
					start -= increment;
					if (vector[position + vectorBase] != 0.0)
					{
						index = start;
						shift = diagonalRow - column;
						if (nonUnit)
						{
							vector[position + vectorBase] /= band[diagonalRow + column * bandLeading + bandShift];
						}
						value = vector[position + vectorBase];
						bandBase = column * bandLeading + bandShift;
						for (row = column - 1; row >= Math.Max(1, column - bandWidth); row--)
						{
							vector[index + vectorBase] += -value * band[shift + row + bandBase];
							index -= increment;
						}
					}
					position -= increment;
				}
				return;
			}
			if (increment == 1)
			{
				for (column = 1; column <= order; column++)
				{
					if (vector[column + vectorBase] != 0.0)
					{
						shift = 1 - column;
						if (nonUnit)
						{
							vector[column + vectorBase] /= band[1 + column * bandLeading + bandShift];
						}
						value = vector[column + vectorBase];
						bandBase = column * bandLeading + bandShift;
						for (row = column + 1; row <= Math.Min(order, column + bandWidth); row++)
						{
							vector[row + vectorBase] += -value * band[shift + row + bandBase];
						}
					}
				}
				return;
			}
			position = start;
			for (column = 1; column <= order; column++)
			{
				start += increment;
				if (vector[position + vectorBase] != 0.0)
				{
					index = start;
					shift = 1 - column;
					if (nonUnit)
					{
						vector[position + vectorBase] /= band[1 + column * bandLeading + bandShift];
					}
					value = vector[position + vectorBase];
					bandBase = column * bandLeading + bandShift;
					for (row = column + 1; row <= Math.Min(order, column + bandWidth); row++)
					{
						vector[index + vectorBase] += -value * band[shift + row + bandBase];
						index += increment;
					}
				}
				position += increment;
			}
			return;
		}
		// Transposed solve in dot-product form: each x(j) is b(j) minus the band column times the
		// entries already solved, then divided by the diagonal.
		if (matcher.IsSameInitial(triangle, StringResources.GetString(923160912)))
		{
			diagonalRow = bandWidth + 1;
			if (increment == 1)
			{
				for (column = 1; column <= order; column++)
				{
					value = vector[column + vectorBase];
					shift = diagonalRow - column;
					bandBase = column * bandLeading + bandShift;
					for (row = Math.Max(1, column - bandWidth); row <= column - 1; row++)
					{
						value += -band[shift + row + bandBase] * vector[row + vectorBase];
					}
					if (nonUnit)
					{
						value /= band[diagonalRow + column * bandLeading + bandShift];
					}
					vector[column + vectorBase] = value;
				}
				return;
			}
			position = start;
			for (column = 1; column <= order; column++)
			{
				value = vector[position + vectorBase];
				index = start;
				shift = diagonalRow - column;
				bandBase = column * bandLeading + bandShift;
				for (row = Math.Max(1, column - bandWidth); row <= column - 1; row++)
				{
					value += -band[shift + row + bandBase] * vector[index + vectorBase];
					index += increment;
				}
				if (nonUnit)
				{
					value /= band[diagonalRow + column * bandLeading + bandShift];
				}
				vector[position + vectorBase] = value;
				position += increment;
				// start tracks x(max(1, column + 1 - bandWidth)), the first entry the next column
				// reads. With bandWidth 2 it stays at x(1) through column 3 and moves to x(2)
				// after it.
				if (column > bandWidth)
				{
					start += increment;
				}
			}
			return;
		}
		if (increment == 1)
		{
			for (column = order; column >= 1; column--)
			{
				value = vector[column + vectorBase];
				shift = 1 - column;
				bandBase = column * bandLeading + bandShift;
				for (row = Math.Min(order, column + bandWidth); row >= column + 1; row--)
				{
					value += -band[shift + row + bandBase] * vector[row + vectorBase];
				}
				if (nonUnit)
				{
					value /= band[1 + column * bandLeading + bandShift];
				}
				vector[column + vectorBase] = value;
			}
			return;
		}
		start += (order - 1) * increment;
		position = start;
		for (column = order; column >= 1; column--)
		{
			value = vector[position + vectorBase];
			index = start;
			shift = 1 - column;
			bandBase = column * bandLeading + bandShift;
			for (row = Math.Min(order, column + bandWidth); row >= column + 1; row--)
			{
				value += -band[shift + row + bandBase] * vector[index + vectorBase];
				index -= increment;
			}
			if (nonUnit)
			{
				value /= band[1 + column * bandLeading + bandShift];
			}
			vector[position + vectorBase] = value;
			position -= increment;
			// start begins at x(order) and steps back once order - column reaches bandWidth. For
			// the next column it then points at x(min(order, column - 1 + bandWidth)).
			if (order - column >= bandWidth)
			{
				start -= increment;
			}
		}
	}
}
