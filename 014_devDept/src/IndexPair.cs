/// <summary>
/// RecordBase subclass that carries two int indexes with plain accessors; its override of the
/// base's byte-returning member always yields 0x1.
/// </summary>
internal sealed class IndexPair : RecordBase
{
	private int firstIndex;

	private int secondIndex;

	public IndexPair()
	{
	}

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

	public override byte __n6b0baffecfbe2a6a56a1b71e()
	{
		return 0x1;
	}
}
