/*
 * Abstract base for kernels that hold a dimension tag and value. Subclasses evaluate a cell by row
 * and column, optionally with a sample, and update a cell, taking count and total by reference.
 */
#pragma warning disable 1591

internal abstract class AnalysisKernelBase {

	protected DimensionTag dimensionTag;
	protected uint dimension;

	#region Methods
	public abstract double Evaluate(Geometry2 geometry, BoundedWork work, uint row, uint column);
	public abstract void UpdateCell(Geometry2 geometry, BoundedWork work, uint row, uint column, double value, ref int count, ref double total);
	public abstract double Evaluate(Geometry2 geometry, BoundedWork work, uint row, uint column, Sample sample);
	#endregion Methods
}
