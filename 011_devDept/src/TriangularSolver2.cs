/*
 * Computes an in-place product of a triangular matrix and a vector, either x := A*x or x :=
 * transpose(A)*x. The matrix is stored column by column at an offset in a flat array, and the
 * vector is read with any nonzero stride. Each flag string is cut to its first character and
 * checked through StringMatcher. The first bad argument is reported to ErrorLog with a code and
 * leaves the vector unchanged. All loop indices are 1-based and map to the 0-based arrays through
 * precomputed offsets.
 */
using System;

internal sealed class TriangularSolver2
{
	private StringMatcher matcher;

	private ErrorLog errorLog;

	public TriangularSolver2(StringMatcher matcher, ErrorLog errorLog)
	{
		this.matcher = matcher;
		this.errorLog = errorLog;
	}

	public TriangularSolver2()
	{
		StringMatcher defaultMatcher = new StringMatcher();
		ErrorLog defaultLog = new ErrorLog();
		matcher = defaultMatcher;
		errorLog = defaultLog;
	}

	/// <summary>
	/// A(i, j) is matrix[i + j * leadingDimension + offset], which equals matrix[matrixOffset + (i
	/// - 1) + (j - 1) * leadingDimension]. With leadingDimension 3 and matrixOffset 0, A(2, 3) is
	/// matrix[7]. trans "T" and "C" take the same path, only the triangle named by uplo is read,
	/// and diag "U" treats the diagonal as 1 without reading it.
	/// </summary>
	public void SolveTriangular(string uplo, string trans, string diag, int n, double[] matrix, int matrixOffset, int leadingDimension, ref double[] vector, int vectorOffset, int increment)
	{
		double temp = 0.0;
		int row = 0;
		int column = 0;
		int start = 0;
		int ix = 0;
		int jx = 0;
		int col = 0;
		int offset = -1 - leadingDimension + matrixOffset;
		int baseIndex = -1 + vectorOffset;
		// Substring(0, 1) throws ArgumentOutOfRangeException on an empty flag string.
		trans = trans.Substring(0, 1);
		uplo = uplo.Substring(0, 1);
		diag = diag.Substring(0, 1);
		bool useDiagonal = false;
		// Only the first failing check sets errors, to one of the codes 1, 2, 3, 4, 6 or 8.
		int errors = 0;
		if (!matcher.IsSameInitial(uplo, "U") && !matcher.IsSameInitial(uplo, "L"))
		{
			errors = 1;
		}
		else if (!matcher.IsSameInitial(trans, "N") && !matcher.IsSameInitial(trans, "T") && !matcher.IsSameInitial(trans, "C"))
		{
			errors = 2;
		}
		else if (!matcher.IsSameInitial(diag, "N") && !matcher.IsSameInitial(diag, "U"))
		{
			errors = 3;
		}
		else if (n < 0)
		{
			errors = 4;
		}
		else if (leadingDimension < Math.Max(1, n))
		{
			errors = 6;
		}
		else if (increment == 0)
		{
			errors = 8;
		}
		if (errors != 0)
		{
			errorLog.ReportIllegalValue("polynom:  doubleSquareParameterCheck", errors);
		}
		else
		{
			// When n is 0, the method returns with the vector unchanged.
			if (n != 0)
			{
				// The diagonal factor is multiplied in only when diag is "N".
				useDiagonal = matcher.IsSameInitial(diag, "N");
				// For a negative stride, the first element sits at the highest position: n 3 and
				// increment -2 give start 5, so elements are read at 5, 3 and 1. With increment 1,
				// start stays 0, because the contiguous loops index by col directly.
				if (increment <= 0)
				{
					start = 1 - (n - 1) * increment;
				}
				else
				{
					if (increment != 1)
					{
						start = 1;
					}
				}
				if (matcher.IsSameInitial(trans, "N"))
				{
					if (matcher.IsSameInitial(uplo, "U"))
					{
						if (increment == 1)
						{
							// Columns run from 1 to n because column col changes only entries
							// 1..col, so x(col) still holds its input value when it is read. A
							// zero x(col) adds nothing and is skipped.
							for (col = 1; col <= n; col++)
							{
								if (vector[col + baseIndex] != 0.0)
								{
									temp = vector[col + baseIndex];
									column = col * leadingDimension + offset;
									for (row = 1; row <= col - 1; row++)
									{
										vector[row + baseIndex] = vector[row + baseIndex] + temp * matrix[row + column];
									}
									if (useDiagonal)
									{
										vector[col + baseIndex] = vector[col + baseIndex] * matrix[col + col * leadingDimension + offset];
									}
								}
							}
						}
						else
						{
							ix = start;
							for (col = 1; col <= n; col++)
							{
								if (vector[ix + baseIndex] != 0.0)
								{
									temp = vector[ix + baseIndex];
									jx = start;
									column = col * leadingDimension + offset;
									for (row = 1; row <= col - 1; row++)
									{
										vector[jx + baseIndex] += temp * matrix[row + column];
										jx += increment;
									}
									if (useDiagonal)
									{
										vector[ix + baseIndex] = vector[ix + baseIndex] * matrix[col + col * leadingDimension + offset];
									}
								}
								ix += increment;
							}
						}
					}
					else
					{
						if (increment == 1)
						{
							// The lower triangle runs from n down to 1 for the same reason, since
							// column col changes only entries col..n.
							for (col = n; col >= 1; --col)
							{
								if (vector[col + baseIndex] != 0.0)
								{
									temp = vector[col + baseIndex];
									column = col * leadingDimension + offset;
									for (row = n; row >= col + 1; --row)
									{
										vector[row + baseIndex] = vector[row + baseIndex] + temp * matrix[row + column];
									}
									if (useDiagonal)
									{
										vector[col + baseIndex] = vector[col + baseIndex] * matrix[col + col * leadingDimension + offset];
									}
								}
							}
						}
						else
						{
							// The strided lower case starts at the last element so it can walk
							// backward.
							start = start + (n - 1) * increment;
							ix = start;
							for (col = n; col >= 1; --col)
							{
								if (vector[ix + baseIndex] != 0.0)
								{
									temp = vector[ix + baseIndex];
									jx = start;
									column = col * leadingDimension + offset;
									for (row = n; row >= col + 1; --row)
									{
										vector[jx + baseIndex] += temp * matrix[row + column];
										jx -= increment;
									}
									if (useDiagonal)
									{
										vector[ix + baseIndex] = vector[ix + baseIndex] * matrix[col + col * leadingDimension + offset];
									}
								}
								ix -= increment;
							}
						}
					}
				}
				else if (matcher.IsSameInitial(uplo, "U"))
				{
					if (increment == 1)
					{
						// Here x(col) becomes the dot product of column col with entries 1..col.
						// Going from n down keeps those entries at their input values until they
						// are used.
						for (col = n; col >= 1; --col)
						{
							temp = vector[col + baseIndex];
							if (useDiagonal)
							{
								temp *= matrix[col + col * leadingDimension + offset];
							}
							column = col * leadingDimension + offset;
							for (row = col - 1; row >= 1; --row)
							{
								temp += matrix[row + column] * vector[row + baseIndex];
							}
							vector[col + baseIndex] = temp;
						}
					}
					else
					{
						ix = start + (n - 1) * increment;
						for (col = n; col >= 1; --col)
						{
							temp = vector[ix + baseIndex];
							jx = ix;
							if (useDiagonal)
							{
								temp *= matrix[col + col * leadingDimension + offset];
							}
							column = col * leadingDimension + offset;
							for (row = col - 1; row >= 1; --row)
							{
								jx -= increment;
								temp += matrix[row + column] * vector[jx + baseIndex];
							}
							vector[ix + baseIndex] = temp;
							ix -= increment;
						}
					}
				}
				else
				{
					if (increment == 1)
					{
						// The lower transpose uses entries col..n, so it goes from 1 up to n.
						for (col = 1; col <= n; col++)
						{
							temp = vector[col + baseIndex];
							if (useDiagonal)
							{
								temp *= matrix[col + col * leadingDimension + offset];
							}
							column = col * leadingDimension + offset;
							for (row = col + 1; row <= n; row++)
							{
								temp += matrix[row + column] * vector[row + baseIndex];
							}
							vector[col + baseIndex] = temp;
						}
					}
					else
					{
						ix = start;
						for (col = 1; col <= n; col++)
						{
							temp = vector[ix + baseIndex];
							jx = ix;
							if (useDiagonal)
							{
								temp *= matrix[col + col * leadingDimension + offset];
							}
							column = col * leadingDimension + offset;
							for (row = col + 1; row <= n; row++)
							{
								jx += increment;
								temp += matrix[row + column] * vector[jx + baseIndex];
							}
							vector[ix + baseIndex] = temp;
							ix += increment;
						}
					}
				}
			}
		}
	}
}
