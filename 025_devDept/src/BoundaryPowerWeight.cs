/*
 * Computes weights as exponentBase raised to the difference of two ratios, where each ratio is the
 * largest, over a matrix's rows, of the count hwc returns divided by the cell size from abxp.
 * lastValue holds a ratio stored through UpdateLastValue or SetLastValue, and ComputeLastWeight
 * and GetWeight measure against it. A base of exactly 1 returns weight 1 and leaves lastValue
 * unchanged.
 */
using System;

internal sealed class BoundaryPowerWeight : ElementVisitor
{
	private readonly MeshModel mesh;
	private double exponentBase;
	private double lastValue;

	public BoundaryPowerWeight(MeshModel mesh, double exponentBase = 1d)
	{
		this.mesh = mesh;
		SetExponent(exponentBase);
	}

	public void SetExponent(double value)
	{
		exponentBase = value;
		// Changing the base also resets the stored ratio to 0.
		lastValue = 0d;
	}

	public double ComputeWeight(double from, double to)
	{
		return Math.Pow(exponentBase, to - from);
	}

	public override double ComputeWeight(DenseMatrix first, DenseMatrix second)
	{
		if (exponentBase == 1d)
		{
			return 1d;
		}
		double firstRatio = ComputeMaxRatio(first);
		double secondRatio = ComputeMaxRatio(second);
		return ComputeWeight(firstRatio, secondRatio);
	}

	public void SetLastValue(double value)
	{
		lastValue = value;
	}

	public override void UpdateLastValue(DenseMatrix matrix)
	{
		if (exponentBase == 1d)
		{
			return;
		}
		double ratio = ComputeMaxRatio(matrix);
		SetLastValue(ratio);
	}

	public override double ComputeLastWeight(DenseMatrix matrix)
	{
		if (exponentBase == 1d)
		{
			return 1d;
		}
		double ratio = ComputeMaxRatio(matrix);
		return ComputeWeight(lastValue, ratio);
	}

	public override double GetWeight()
	{
		// The target is 0 for a base below 1 and 1 otherwise; base 2 with lastValue 0.25 gives
		// 2^0.75 ≈ 1.68.
		double target = exponentBase < 1d ? 0d : 1d;
		return ComputeWeight(lastValue, target);
	}

	private double ComputeMaxRatio(DenseMatrix matrix)
	{
		uint rowCount = matrix.hpj();
		uint stride = matrix.hpk();
		uint offset = matrix.GetOffset();
		double ratio = 0d;
		uint row = 0u;
		// Rows are visited by advancing offset by the stride from GetOffset onward; the ratio
		// starts at 0, so a matrix with no rows gives 0.
		while (row < rowCount)
		{
			uint cellSize = CellTemplate.abxp(offset);
			uint boundaryCount = mesh.hwc(offset, matrix, offset + cellSize);
			ratio = Math.Max(ratio, (double)boundaryCount / (double)cellSize);
			row++;
			offset += stride;
		}
		return ratio;
	}
}
