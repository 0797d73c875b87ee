/*
 * Rebuilds a rows by columns matrix in place from reflectors stored in its leading rows. Reflector
 * k is held in row k to the right of the diagonal, with scalar tau[k]. Rows past the last
 * reflector start as identity rows. Reflectors are then applied from last to first, each touching
 * only rows and columns from k onward.
 */
using System;

internal sealed class TriangularInverter2
{
	private MatrixUpdater updater;
	private MatrixColumnScaler columnScaler;
	private ErrorLog errorLog;

	public TriangularInverter2(MatrixUpdater updater, MatrixColumnScaler columnScaler, ErrorLog errorLog)
	{
		this.updater = updater;
		this.columnScaler = columnScaler;
		this.errorLog = errorLog;
	}

	public TriangularInverter2()
	{
		StringMatcher matcher = new StringMatcher();
		ErrorLog log = new ErrorLog();
		MatrixColumnScaler scaler = new MatrixColumnScaler();
		MatrixMultiplier multiplier = new MatrixMultiplier(matcher, log);
		BandMatrixMultiplier bandMultiplier = new BandMatrixMultiplier(log);
		MatrixUpdater matrixUpdater = new MatrixUpdater(multiplier, bandMultiplier, matcher);
		updater = matrixUpdater;
		columnScaler = scaler;
		errorLog = log;
	}

	/// <summary>
	/// columns must be at least rows, reflectors must lie between 0 and rows, and leading must be
	/// at least max(1, rows). Errors are reported as positive numbers, and element (i, j) is at
	/// matrixOffset + (i - 1) + (j - 1) * leading.
	/// </summary>
	public void InvertTriangular(int rows, int columns, int reflectors, ref double[] matrix, int matrixOffset, int leading, double[] tau, int tauOffset, ref double[] work, int workOffset, ref int info)
	{
		int reflector = 0;
		int row;
		int column = 0;
		row = 0;
		int matrixBase;
		int tauBase;
		int columnBase = 0;
		matrixBase = -1 - leading + matrixOffset;
		tauBase = -1 + tauOffset;
		info = 0;
		if (rows < 0)
		{
			info = -1;
		}
		else if (columns < rows)
		{
			info = -2;
		}
		else if (reflectors < 0 || reflectors > rows)
		{
			info = -3;
		}
		else if (leading < Math.Max(1, rows))
		{
			info = -5;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(StringResources.GetString(923159123), -info);
			return;
		}
		if (rows <= 0)
		{
			return;
		}
		// For example, rows 3, columns 4 and reflectors 1 make rows 2 and 3 zero except for 1 at
		// (2, 2) and (3, 3).
		if (reflectors < rows)
		{
			for (column = 1; column <= columns; column++)
			{
				columnBase = column * leading + matrixBase;
				for (row = reflectors + 1; row <= rows; row++)
				{
					matrix[row + columnBase] = 0.0;
				}
				if (column > reflectors && column <= rows)
				{
					matrix[column + column * leading + matrixBase] = 1.0;
				}
			}
		}
		for (reflector = reflectors; reflector >= 1; reflector--)
		{
			if (reflector < columns)
			{
				if (reflector < rows)
				{
					// The diagonal is set to 1 so that row k from the diagonal onward is the full
					// vector applied to rows k + 1 and below.
					matrix[reflector + reflector * leading + matrixBase] = 1.0;
					updater.ApplyUpdate(StringResources.GetString(923160509), rows - reflector, columns - reflector + 1, matrix, reflector + reflector * leading + matrixBase, leading, tau[reflector + tauBase], ref matrix, reflector + 1 + reflector * leading + matrixBase, leading, ref work, workOffset);
				}
				// Stride leading steps along row k, scaling its entries right of the diagonal by
				// -tau; when k equals columns, only the diagonal is set.
				columnScaler.ScaleColumns(columns - reflector, -tau[reflector + tauBase], ref matrix, reflector + (reflector + 1) * leading + matrixBase, leading);
			}
			matrix[reflector + reflector * leading + matrixBase] = 1.0 - tau[reflector + tauBase];
			for (row = 1; row <= reflector - 1; row++)
			{
				matrix[reflector + row * leading + matrixBase] = 0.0;
			}
		}
	}
}
