/*
 * Follows the structure of LAPACK's unblocked xTRTI2 triangular inversion, working column by
 * column, in place, with 1-based index arithmetic over an offset array. Only the first letter of
 * uplo and diag counts. An unknown letter, a negative n or a too-small leading dimension sets a
 * negative info, reports the argument position to the ErrorSink and leaves the matrix unchanged.
 * For each column, a non-unit diagonal is replaced by its reciprocal; the off-diagonal part then
 * goes through multiplier.ujg and is scaled by ScaleValues with minus that reciprocal, or with -1
 * for a unit diagonal.
 */
using System;

internal sealed class TriangularSolver3
{
	private FirstLetterComparer comparer;
	private ArrayScaler scaler;
	private bcf multiplier;
	private ErrorSink errors;

	public TriangularSolver3(FirstLetterComparer comparer, ArrayScaler scaler, bcf multiplier, ErrorSink errors)
	{
		this.comparer = comparer;
		this.scaler = scaler;
		this.multiplier = multiplier;
		this.errors = errors;
	}

	public TriangularSolver3()
	{
		FirstLetterComparer newComparer = new FirstLetterComparer();
		ArrayScaler newScaler = new ArrayScaler();
		ErrorSink newErrors = new ErrorSink();
		bcf newMultiplier = new bcf(newComparer, newErrors);
		comparer = newComparer;
		scaler = newScaler;
		multiplier = newMultiplier;
		errors = newErrors;
	}

	public void SolveTriangular(string uplo, string diag, int n, ref double[] matrix, int offset, int leadingDimension, ref int info)
	{
		int column;
		double diagonal = 0d;
		// The shift maps 1-based (row, column) to offset + (row - 1) + (column - 1) *
		// leadingDimension.
		int shift = -1 - leadingDimension + offset;
		// An empty uplo or diag throws here from Substring.
		uplo = uplo.Substring(0, 1);
		diag = diag.Substring(0, 1);
		info = 0;
		bool upper = comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766492));
		bool nonUnit = comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766508));
		if (!upper && !comparer.CompareFirstLetter(uplo, StringLookup.GetString(1159766484)))
		{
			info = -1;
		}
		else if (!nonUnit && !comparer.CompareFirstLetter(diag, StringLookup.GetString(1159766492)))
		{
			info = -2;
		}
		else if (n < 0)
		{
			info = -3;
		}
		else if (leadingDimension < Math.Max(1, n))
		{
			info = -5;
		}
		// The error report receives the positive argument position, while info itself stays
		// negative for the caller.
		if (info != 0)
		{
			errors.ReportIllegalValue(StringLookup.GetString(1159772278), -info);
			return;
		}
		if (upper)
		{
			for (column = 1; column <= n; column++)
			{
				if (nonUnit)
				{
					// A zero diagonal becomes infinity through floating-point division; no
					// exception is raised.
					matrix[column + column * leadingDimension + shift] = 1d / matrix[column + column * leadingDimension + shift];
					diagonal = -matrix[column + column * leadingDimension + shift];
				}
				else
				{
					diagonal = -1d;
				}
				// In the upper case, column j works on rows 1 to j-1 above the diagonal, using the
				// columns to its left, which earlier iterations have already processed.
				multiplier.ujg(StringLookup.GetString(1159773981), StringLookup.GetString(1159766185), diag, column - 1, matrix, offset, leadingDimension, ref matrix, 1 + column * leadingDimension + shift, 1);
				scaler.ScaleValues(column - 1, diagonal, ref matrix, 1 + column * leadingDimension + shift, 1);
			}
			return;
		}
		// The lower case runs from the last column backwards, using the block below and right of
		// the diagonal; the last column has nothing below it and is only given its reciprocal
		// diagonal.
		for (column = n; column >= 1; column--)
		{
			if (nonUnit)
			{
				matrix[column + column * leadingDimension + shift] = 1d / matrix[column + column * leadingDimension + shift];
				diagonal = -matrix[column + column * leadingDimension + shift];
			}
			else
			{
				diagonal = -1d;
			}
			if (column < n)
			{
				multiplier.ujg(StringLookup.GetString(1159766225), StringLookup.GetString(1159766185), diag, n - column, matrix, column + 1 + (column + 1) * leadingDimension + shift, leadingDimension, ref matrix, column + 1 + column * leadingDimension + shift, 1);
				scaler.ScaleValues(n - column, diagonal, ref matrix, column + 1 + column * leadingDimension + shift, 1);
			}
		}
	}
}
