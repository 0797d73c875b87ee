using System;

internal sealed class PowerLawScaling : SolverBase2
{
	private FieldAccumulator accumulator;

	private double firstExponent;

	private double secondExponent;

	private double referenceMin;

	private double referenceAverage;

	private PixelGrid referenceGrid = new PixelGrid();

	private UIntVector nodes = new UIntVector();

	public PowerLawScaling(FieldAccumulator accumulator)
	{
		this.accumulator = accumulator;
		firstExponent = 0d;
		secondExponent = 0d;
		referenceMin = 1d;
		referenceAverage = 1d;
	}

	public void SetExponents(double first, double second)
	{
		firstExponent = first;
		secondExponent = second;
	}

	public double ComputeScale(double min, double average, double newMin, double newAverage)
	{
		return Math.Pow(newMin / min, firstExponent) * Math.Pow(newAverage / average, secondExponent);
	}

	/// <summary>
	/// Returns 1 if the accumulator is valid or if both exponents are zero. Otherwise the scale is
	/// (newMin/min)^first · (newAvg/avg)^second, so min=2, newMin=4, first=1, second=0 gives 2.
	/// </summary>
	public override double Evaluate(PixelGrid before, PixelGrid after)
	{
		if (accumulator.IsValid())
			return 1d;

		if (firstExponent == 0d && secondExponent == 0d)
			return 1d;

		double min = 0d;
		double average = 0d;
		double newMin = 0d;
		double newAverage = 0d;

		CollectSortedNodes(before, nodes);
		accumulator.GetMinAndAverage(nodes, ref min, ref average, true);

		if (!after.IsEmpty())
			CollectSortedNodes(after, nodes);

		accumulator.ComputeAdjustedStats(before, after, nodes, ref newMin, ref newAverage, true);
		return ComputeScale(min, average, newMin, newAverage);
	}

	public override void Prepare(PixelGrid grid)
	{
		if (accumulator.IsValid())
			return;

		if (firstExponent == 0d && secondExponent == 0d)
			return;

		referenceGrid.AssignAndResize(grid);
		CollectSortedNodes(grid, nodes);
		accumulator.GetMinAndAverage(nodes, ref referenceMin, ref referenceAverage, true);
	}

	/// <summary>
	/// Uses 1 as both the new minimum and the new average. This gives the reference statistics
	/// raised to the negated exponents.
	/// </summary>
	public override double GetScale()
	{
		return ComputeScale(referenceMin, referenceAverage, 1d, 1d);
	}

	public override double Evaluate(PixelGrid grid)
	{
		if (accumulator.IsValid())
			return 1d;

		if (firstExponent == 0d && secondExponent == 0d)
			return 1d;

		double newMin = 0d;
		double newAverage = 0d;

		if (!grid.IsEmpty())
			CollectSortedNodes(grid, nodes);

		accumulator.ComputeAdjustedStats(referenceGrid, grid, nodes, ref newMin, ref newAverage, true);
		return ComputeScale(referenceMin, referenceAverage, newMin, newAverage);
	}

	public override void Apply(PixelGrid before, PixelGrid after)
	{
		if (!accumulator.IsValid())
			accumulator.AddSignedBoundaries(before, after);
	}

	public override void OnStarted(uint node)
	{
		if (!accumulator.IsValid())
			accumulator.ClearPoint(node);
	}

	public override void OnFinished(uint node)
	{
		if (!accumulator.IsValid())
			accumulator.SetPoint(node, 0d, true, 0d);
	}

	private static void CollectSortedNodes(PixelGrid grid, UIntVector result)
	{
		result.Clear();
		if (grid.IsEmpty())
			return;

		MeshHelpers.VisitIndexedNodes(grid, result, new TetraElement());
		// Sorts the nodes and then drops duplicates, so each node counts once in the statistics.
		ArrayFiller.iwn(result.GetBaseOffset(), result.GetEndOffset(), result);
		result.Resize(ArrayFiller.iwi(result.GetBaseOffset(), result.GetEndOffset(), result) - result.GetBaseOffset());
	}
}
