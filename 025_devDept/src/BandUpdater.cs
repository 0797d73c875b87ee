/*
 * Adds alpha times the outer product of x and y to a rows-by-columns block of a column-major
 * array, following the BLAS GER routine with 1-based index arithmetic over offset arrays. Bad
 * arguments are reported to the ErrorSink and leave the matrix untouched.
 */
using System;

internal sealed class BandUpdater
{
	private ErrorSink errors;

	public BandUpdater(ErrorSink errors)
	{
		this.errors = errors;
	}

	public BandUpdater()
	{
		ErrorSink newErrors = new ErrorSink();
		errors = newErrors;
	}

	public void AddScaledBand(int rows, int columns, double alpha, double[] x, int xOffset, int xStep, double[] y, int yOffset, int yStep, ref double[] matrix, int matrixOffset, int leadingDimension)
	{
		int row;
		int column;
		int yIndex;
		int xIndex;
		int xStart;
		int columnStart;
		double factor;
		int xShift = -1 + xOffset;
		int yShift = -1 + yOffset;
		// With these shifts, 1-based element (row, column) lands at matrixOffset + (row - 1) +
		// (column - 1) * leadingDimension.
		int matrixShift = -1 - leadingDimension + matrixOffset;
		int info = 0;
		if (rows < 0)
		{
			info = 1;
		}
		else if (columns < 0)
		{
			info = 2;
		}
		else if (xStep == 0)
		{
			info = 5;
		}
		else if (yStep == 0)
		{
			info = 7;
		}
		else if (leadingDimension < Math.Max(1, rows))
		{
			info = 9;
		}
		// Codes 1, 2, 5, 7 and 9 name the offending argument in GER's numbering; only the first
		// failing check is reported.
		if (info != 0)
		{
			errors.ReportIllegalValue(StringLookup.GetString(1159773949), info);
			return;
		}
		if (rows == 0 || columns == 0 || alpha == 0d)
		{
			return;
		}
		if (yStep > 0)
		{
			yIndex = 1;
		}
		else
		{
			// A negative step starts at the far end: columns 3 and yStep -2 give yIndex 5, then 3,
			// then 1.
			yIndex = 1 - (columns - 1) * yStep;
		}
		if (xStep == 1)
		{
			for (column = 1; column <= columns; column++)
			{
				// Columns whose y value is zero are skipped, so their matrix column is left
				// unchanged.
				if (y[yIndex + yShift] != 0d)
				{
					factor = alpha * y[yIndex + yShift];
					columnStart = column * leadingDimension + matrixShift;
					for (row = 1; row <= rows; row++)
					{
						matrix[row + columnStart] += x[row + xShift] * factor;
					}
				}
				yIndex += yStep;
			}
			return;
		}
		if (xStep > 0)
		{
			xStart = 1;
		}
		else
		{
			// The same rule as for y applies: rows 4 and xStep -1 start at xStart 4.
			xStart = 1 - (rows - 1) * xStep;
		}
		for (column = 1; column <= columns; column++)
		{
			if (y[yIndex + yShift] != 0d)
			{
				factor = alpha * y[yIndex + yShift];
				xIndex = xStart;
				columnStart = column * leadingDimension + matrixShift;
				for (row = 1; row <= rows; row++)
				{
					matrix[row + columnStart] += x[xIndex + xShift] * factor;
					xIndex += xStep;
				}
			}
			yIndex += yStep;
		}
	}
}
