/*
 * Rescales and reorders rows of a column-major matrix slice. After validation, the matched job
 * string decides whether rows low..high are multiplied by their scale factors (or by the
 * reciprocals, depending on side), and whether rows outside that range are swapped using indices
 * stored in scale. Both strings are compared only by their first letter.
 */
using System;

internal sealed class MatrixTransformer
{
	private StringMatcher matcher;
	private MatrixColumnScaler scaler;
	private VectorSwapper swapper;
	private ErrorLog errorLog;
	public MatrixTransformer(StringMatcher stringMatcher, MatrixColumnScaler columnScaler, VectorSwapper vectorSwapper, ErrorLog log)
	{
		matcher = stringMatcher;
		scaler = columnScaler;
		swapper = vectorSwapper;
		errorLog = log;
	}
	public MatrixTransformer()
	{
		StringMatcher stringMatcher = new StringMatcher();
		MatrixColumnScaler columnScaler = new MatrixColumnScaler();
		VectorSwapper vectorSwapper = new VectorSwapper();
		ErrorLog log = new ErrorLog();
		matcher = stringMatcher;
		scaler = columnScaler;
		swapper = vectorSwapper;
		errorLog = log;
	}
	/// <summary>
	/// Indices are 1-based, and scaleBase and offset fold in the -1, so row r maps to
	/// scale[scaleOffset + r - 1] and to matrix[matrixOffset + r - 1]. Example: matrixOffset 0,
	/// leadingDimension 4 and row 3 start at element 2, and stride 4 then walks its columns at 6,
	/// 10 and so on.
	/// </summary>
	public void ApplyTransform(string job, string side, int count, int low, int high, double[] scale, int scaleOffset, int columns, ref double[] matrix, int matrixOffset, int leadingDimension, ref int info)
	{
		int row;
		int index;
		int target;
		int offset;
		bool useInverse = false;
		bool useScale = false;
		row = 0;
		index = 0;
		target = 0;
		double factor = 0.0;
		int scaleBase = -1 + scaleOffset;
		offset = -1 - leadingDimension + matrixOffset;
		job = job.Substring(0, 1);
		side = side.Substring(0, 1);
		useScale = matcher.IsSameInitial(side, StringResources.GetString(923160765));
		useInverse = matcher.IsSameInitial(side, StringResources.GetString(923160904));
		info = 0;
		// Checks run in order and only the first failure sets info, as the negative of that
		// argument's code. With info nonzero the method reports and returns before touching the
		// matrix.
		if (!matcher.IsSameInitial(job, StringResources.GetString(923160896)) && !matcher.IsSameInitial(job, StringResources.GetString(923160888)) && !matcher.IsSameInitial(job, StringResources.GetString(923160720)) && !matcher.IsSameInitial(job, StringResources.GetString(923160805)))
		{
			info = -1;
		}
		else if (!useScale && !useInverse)
		{
			info = -2;
		}
		else if (count < 0)
		{
			info = -3;
		}
		else if (low < 1 || low > Math.Max(1, count))
		{
			info = -4;
		}
		else if (high < Math.Min(low, count) || high > count)
		{
			info = -5;
		}
		else if (columns < 0)
		{
			info = -7;
		}
		else if (leadingDimension < Math.Max(1, count))
		{
			info = -9;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923160548), -info);
			return;
		}
		if (count == 0)
		{
			return;
		}
		if (columns == 0)
		{
			return;
		}
		if (matcher.IsSameInitial(job, StringResources.GetString(923160896)))
		{
			return;
		}
		// Scaling runs only for the last two accepted job strings and only when the range holds
		// more than one row.
		if (low != high && (matcher.IsSameInitial(job, StringResources.GetString(923160720)) || matcher.IsSameInitial(job, StringResources.GetString(923160805))))
		{
			if (useScale)
			{
				row = low;
				while (row <= high)
				{
					factor = scale[row + scaleBase];
					scaler.ScaleColumns(columns, factor, ref matrix, row + leadingDimension + offset, leadingDimension);
					row++;
				}
			}
			if (useInverse)
			{
				row = low;
				while (row <= high)
				{
					factor = 1.0 / scale[row + scaleBase];
					scaler.ScaleColumns(columns, factor, ref matrix, row + leadingDimension + offset, leadingDimension);
					row++;
				}
			}
		}
		if (!matcher.IsSameInitial(job, StringResources.GetString(923160888)) && !matcher.IsSameInitial(job, StringResources.GetString(923160805)))
		{
			return;
		}
		// Rows outside low..high are swapped with the row whose index is stored, as a double, in
		// their scale entry. Rows below low run in reverse: with low 3, index 1 handles row 2 and
		// index 2 handles row 1. Rows above high run upward.
		if (useScale)
		{
			index = 1;
			while (index <= count)
			{
				row = index;
				if (row < low || row > high)
				{
					if (row < low)
					{
						row = low - index;
					}
					target = (int)scale[row + scaleBase];
					if (target != row)
					{
						swapper.SwapVectors(columns, ref matrix, row + leadingDimension + offset, leadingDimension, ref matrix, target + leadingDimension + offset, leadingDimension);
					}
				}
				index++;
			}
		}
		if (!useInverse)
		{
			return;
		}
		index = 1;
		while (index <= count)
		{
			row = index;
			if (row < low || row > high)
			{
				if (row < low)
				{
					row = low - index;
				}
				target = (int)scale[row + scaleBase];
				if (target != row)
				{
					swapper.SwapVectors(columns, ref matrix, row + leadingDimension + offset, leadingDimension, ref matrix, target + leadingDimension + offset, leadingDimension);
				}
			}
			index++;
		}
	}
}
