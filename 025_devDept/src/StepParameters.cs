/// <summary>
/// Groups a step value with two unsigned settings, each set by the constructor and publicly
/// writable.
/// </summary>
internal sealed class StepParameters
{
	public double Step;
	public uint Order;
	public uint Tolerance;
	public StepParameters(double step, uint order, uint tolerance)
	{
		Step = step;
		Order = order;
		Tolerance = tolerance;
	}
}
