/// <summary>
/// Mutable holder for two int values and one long, all zero by default. The three-argument
/// constructor takes them in the order first, long, second, and each value has a plain getter and
/// setter.
/// </summary>
internal sealed class TransformState
{
	private int firstValue;

	private int secondValue;

	private long longValue;

	public TransformState()
	{
		firstValue = 0;
		secondValue = 0;
		longValue = 0L;
	}

	public TransformState(int firstValue, long longValue, int secondValue)
	{
		this.firstValue = firstValue;
		this.secondValue = secondValue;
		this.longValue = longValue;
	}

	public int GetFirstValue()
	{
		return firstValue;
	}

	public void SetFirstValue(int step)
	{
		firstValue = step;
	}

	public int GetSecondValue()
	{
		return secondValue;
	}

	public void SetSecondValue(int value)
	{
		secondValue = value;
	}

	public long GetLongValue()
	{
		return longValue;
	}

	public void SetLongValue(long value)
	{
		longValue = value;
	}
}
