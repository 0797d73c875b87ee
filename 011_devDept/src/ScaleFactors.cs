/// <summary>
/// Holds three values and a factor; the factor starts at 1 so an object that was never set leaves a
/// value unchanged when multiplied by it.
/// </summary>
internal sealed class ScaleFactors
{
	private double firstValue;
	private double secondValue;
	private double thirdValue;
	private double factor = 1;

	public double GetFactor()
	{
		return factor;
	}

	public void SetFactor(double value)
	{
		factor = value;
	}

	public double GetFirstValue()
	{
		return firstValue;
	}

	public void SetFirstValue(double value)
	{
		firstValue = value;
	}

	public double GetSecondValue()
	{
		return secondValue;
	}

	public void SetSecondValue(double value)
	{
		secondValue = value;
	}

	public double GetThirdValue()
	{
		return thirdValue;
	}

	public void SetThirdValue(double value)
	{
		thirdValue = value;
	}

	public static ScaleFactors Create()
	{
		return new ScaleFactors();
	}
}
