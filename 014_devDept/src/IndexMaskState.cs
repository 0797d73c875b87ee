/// <summary>
/// Mutable holder for two int indexes and four uint masks. Each field is read and written through
/// its own get/set pair with no checks or side effects, so a value reads back exactly as it was
/// last set.
/// </summary>
internal sealed class IndexMaskState
{
	private int firstIndex;

	private int secondIndex;

	/// <summary>
	/// All six fields start at zero until a setter runs.
	/// </summary>
	private uint firstMask;

	private uint secondMask;

	private uint thirdMask;

	private uint fourthMask;

	public int GetFirstIndex()
	{
		return firstIndex;
	}

	public void SetFirstIndex(int value)
	{
		firstIndex = value;
	}

	public int GetSecondIndex()
	{
		return secondIndex;
	}

	public void SetSecondIndex(int value)
	{
		secondIndex = value;
	}

	public uint GetFirstMask()
	{
		return firstMask;
	}

	public void SetFirstMask(uint value)
	{
		firstMask = value;
	}

	public uint GetSecondMask()
	{
		return secondMask;
	}

	public void SetSecondMask(uint value)
	{
		secondMask = value;
	}

	public uint GetThirdMask()
	{
		return thirdMask;
	}

	public void SetThirdMask(uint value)
	{
		thirdMask = value;
	}

	public uint GetFourthMask()
	{
		return fourthMask;
	}

	public void SetFourthMask(uint value)
	{
		fourthMask = value;
	}
}
