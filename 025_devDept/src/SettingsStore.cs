/// <summary>
/// Returns the sum of two numbers through a call, so the sum is rounded to a stored double before
/// the caller uses it (as in x = Add(x, x) - x, which the solvers use to make x exactly
/// representable). The routines call it under several names.
/// </summary>
internal sealed class SettingsStore
{
	public double Add(double a, double b)
	{
		double sum = a + b;
		return sum;
	}

	public double AddStored(double a, double b)
	{
		return Add(a, b);
	}

	public double AddValues(double a, double b)
	{
		return Add(a, b);
	}

	public double fsc(double a, double b)
	{
		return Add(a, b);
	}
}
