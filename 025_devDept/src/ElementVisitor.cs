/// <summary>
/// Gives neutral defaults for subclasses to override: each cost and the weight return 1.0, and
/// Prepare, Connect and both node callbacks do nothing.
/// </summary>
internal class ElementVisitor
{
	public virtual double ComputeCost(DenseMatrix first, DenseMatrix second) => 1.0;

	public virtual void Prepare(DenseMatrix matrix)
	{
	}

	public virtual double GetWeight() => 1.0;

	public virtual double ComputeCost(DenseMatrix matrix) => 1.0;

	public virtual void Connect(DenseMatrix first, DenseMatrix second)
	{
	}

	public virtual void OnNodeAdded(uint node)
	{
	}

	public virtual void OnNodeRemoved(uint node)
	{
	}
}
