using System;

/// <summary>
/// Forms a rows × columns matrix with orthonormal columns from the reflectors stored in its last
/// reflectors columns, with their scales in tau, overwriting the stored reflectors. This is the
/// unblocked step that BlockReflector runs on each panel.
/// </summary>
internal sealed class LeastSquaresSolver
{
	private MatrixUpdater updater;
	private MatrixColumnScaler columnScaler;
	private ErrorLog errorLog;

	public LeastSquaresSolver(MatrixUpdater updater, MatrixColumnScaler columnScaler, ErrorLog errorLog)
	{
		this.updater = updater;
		this.columnScaler = columnScaler;
		this.errorLog = errorLog;
	}

	public void Decompose(int rows, int columns, int reflectors, ref double[] matrix, int matrixOffset, int leading, double[] tau, int tauOffset, ref double[] work, int workOffset, ref int info)
	{
		int matrixBase = -1 - leading + matrixOffset;
		int tauBase = -1 + tauOffset;
		info = 0;
		// Requires 0 ≤ columns ≤ rows, 0 ≤ reflectors ≤ columns and leading ≥ max(1, rows). The
		// log receives the argument position.
		if (rows < 0)
		{
			info = -1;
		}
		else if (columns < 0 || columns > rows)
		{
			info = -2;
		}
		else if (reflectors < 0 || reflectors > columns)
		{
			info = -3;
		}
		else if (leading < Math.Max(1, rows))
		{
			info = -5;
		}
		if (info != 0)
		{
			errorLog.ReportIllegalValue(nameof(LeastSquaresSolver), -info);
			return;
		}
		if (columns <= 0)
		{
			return;
		}
		// Columns before the first reflector start as the last columns of the identity.
		for (int column = 1; column <= columns - reflectors; column++)
		{
			int columnBase = column * leading + matrixBase;
			for (int row = 1; row <= rows; row++)
			{
				matrix[row + columnBase] = 0.0;
			}
			matrix[rows - columns + column + columnBase] = 1.0;
		}
		for (int reflector = 1; reflector <= reflectors; reflector++)
		{
			int column = columns - reflectors + reflector;
			int length = rows - columns + column;
			int columnBase = column * leading + matrixBase;
			// The reflector ends at row length with an implicit 1; it is set so the update from the
			// left on the columns before it sees the full vector, then replaced with 1 - tau.
			matrix[length + columnBase] = 1.0;
			updater.ApplyUpdate(StringResources.GetString(923160654), length, column - 1, matrix, 1 + columnBase, 1, tau[reflector + tauBase], ref matrix, matrixOffset, leading, ref work, workOffset);
			columnScaler.ScaleColumns(length - 1, -tau[reflector + tauBase], ref matrix, 1 + columnBase, 1);
			matrix[length + columnBase] = 1.0 - tau[reflector + tauBase];
			for (int row = length + 1; row <= rows; row++)
			{
				matrix[row + columnBase] = 0.0;
			}
		}
	}
}
