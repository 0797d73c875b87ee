using System;

/// <summary>
/// Applies reflectors one at a time to a target matrix from the left or the right.
/// </summary>
internal sealed class BandSolverRunner
{
	private FirstLetterComparer unitsFormat;
	private BeamAssembler solverDense;
	private ErrorSink display;

	#region constructors
	public BandSolverRunner(FirstLetterComparer unitsFormat, BeamAssembler solverDense, ErrorSink display)
	{
		this.unitsFormat = unitsFormat;
		this.solverDense = solverDense;
		this.display = display;
	}

	public BandSolverRunner()
	{
		var unitsFormat = new FirstLetterComparer();
		var display = new ErrorSink();
		var pipeline = new MatrixVectorKernel(unitsFormat, display);
		var bandUpdater = new BandUpdater(display);
		var assembler = new BeamAssembler(pipeline, bandUpdater, unitsFormat);
		this.unitsFormat = unitsFormat;
		solverDense = assembler;
		this.display = display;
	}
	#endregion

	#region dll methods
	public void SolveBand(string side, string transpose, int rows, int columns, int reflectors, ref double[] matrix, int matrixOffset, int leading, double[] tau, int tauOffset, ref double[] target, int targetOffset, int targetLeading, ref double[] work, int workOffset, ref int info)
	{
		int i;
		bool left = false;
		int order;
		bool noTranspose = false;
		i = 0;
		int last, step, matrixShift;
		int first = 0;
		last = 0;
		step = 0;
		int partRows = 0;
		int partColumns = 0;
		order = 0;
		double saved = 0;
		matrixShift = -1 - leading + matrixOffset;
		int tauShift = -1 + tauOffset;
		// Only the first letter of each option is used.
		side = side.Substring(0, 1);
		transpose = transpose.Substring(0, 1);
		info = 0;
		left = unitsFormat.CompareFirstLetter(side, StringLookup.GetString(1159766484));
		noTranspose = unitsFormat.CompareFirstLetter(transpose, StringLookup.GetString(1159766508));
		if (left)
		{
			order = rows;
		}
		else
		{
			order = columns;
		}
		// The side must match one of two letters; a failed check sets info to the negative
		// argument position.
		if (!left && !unitsFormat.CompareFirstLetter(side, StringLookup.GetString(1159766127)))
		{
			info = -1;
		}
		else if (!noTranspose && !unitsFormat.CompareFirstLetter(transpose, StringLookup.GetString(1159766264)))
		{
			info = -2;
		}
		else if (rows < 0)
		{
			info = -3;
		}
		else if (columns < 0)
		{
			info = -4;
		}
		else if (reflectors < 0 || reflectors > order)
		{
			info = -5;
		}
		else if (leading < Math.Max(1, order))
		{
			info = -7;
		}
		else if (targetLeading < Math.Max(1, rows))
		{
			info = -10;
		}
		if (info != 0)
		{
			display.ReportError(StringLookup.GetString(1159772920), -info);
			return;
		}
		// Empty sizes or zero reflectors leave the target unchanged.
		if (rows == 0 || columns == 0 || reflectors == 0)
		{
			return;
		}
		// Left without transpose, or right with transpose, runs forward; the other two cases run
		// backward.
		if (left && noTranspose || !left && !noTranspose)
		{
			first = 1;
			last = reflectors;
			step = 1;
		}
		else
		{
			first = reflectors;
			last = 1;
			step = -1;
		}
		if (left)
		{
			partColumns = columns;
		}
		else
		{
			partRows = rows;
		}
		i = first;
		while (step >= 0 ? i <= last : i >= last)
		{
			if (left)
			{
				partRows = rows - reflectors + i;
			}
			else
			{
				partColumns = columns - reflectors + i;
			}
			// The pivot element is set to 1 for the call and restored after, so the matrix leaves
			// unchanged.
			saved = matrix[order - reflectors + i + i * leading + matrixShift];
			matrix[order - reflectors + i + i * leading + matrixShift] = 1;
			solverDense.ApplyLoad(side, partRows, partColumns, matrix, 1 + i * leading + matrixShift, 1, tau[i + tauShift], ref target, targetOffset, targetLeading, ref work, workOffset);
			matrix[order - reflectors + i + i * leading + matrixShift] = saved;
			i += step;
		}
	}
	#endregion
}
