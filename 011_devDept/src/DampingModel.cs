using System;

internal sealed class DampingModel : SolverBase2
{
	private readonly MeshBuilder2 meshBuilder;

	private double factor;

	private double last;

	public DampingModel(MeshBuilder2 meshBuilder, double factor = 1.0)
	{
		this.meshBuilder = meshBuilder;
		Reset(factor);
	}

	public void Reset(double factor)
	{
		this.factor = factor;
		last = 0.0;
	}

	/// <summary>
	/// factor raised to (to - from). With factor 0.5, from 0.2 and to 0.6, this gives 0.5^0.4 ≈
	/// 0.758.
	/// </summary>
	public double Evaluate(double from, double to)
	{
		return Math.Pow(factor, to - from);
	}

	public override double Evaluate(PixelGrid first, PixelGrid second)
	{
		// With factor 1 the result is always 1, so the grid scans are skipped.
		if (factor == 1.0)
		{
			return 1.0;
		}
		double firstRatio = GetMaxRatio(first);
		double secondRatio = GetMaxRatio(second);
		return Evaluate(firstRatio, secondRatio);
	}

	public void SetLast(double value)
	{
		last = value;
	}

	public override void Prepare(PixelGrid grid)
	{
		if (factor != 1.0)
		{
			SetLast(GetMaxRatio(grid));
		}
	}

	public override double Evaluate(PixelGrid grid)
	{
		if (factor == 1.0)
		{
			return 1.0;
		}
		return Evaluate(last, GetMaxRatio(grid));
	}

	/// <summary>
	/// Target ratio is 0 when factor is below 1, else 1, measured from the last stored ratio.
	/// </summary>
	public override double GetScale()
	{
		double target = ((factor < 1.0) ? 0.0 : 1.0);
		return Evaluate(last, target);
	}

	/// <summary>
	/// Largest per-row count/width over all rows; an empty grid gives 0.
	/// </summary>
	private double GetMaxRatio(PixelGrid grid)
	{
		uint height = grid.GetHeight();
		uint pitch = grid.GetPitch();
		uint position = grid.GetOffset();
		double maxRatio = 0.0;
		uint row = 0u;
		while (row < height)
		{
			uint width = TetraElement.nui(position);
			uint count = meshBuilder.CountFlaggedRange(position, grid, position + width);
			maxRatio = Math.Max(maxRatio, (double)count / (double)width);
			row++;
			position += pitch;
		}
		return maxRatio;
	}
}
