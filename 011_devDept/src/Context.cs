/// <summary>
/// Adds two doubles and returns the sum; it holds no state.
/// </summary>
internal sealed class Context
{
	public Context()
	{
	}

	public double Add(double lhs, double rhs)
	{
		return lhs + rhs;
	}
}
