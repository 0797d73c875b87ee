/// <summary>
/// Holds three integers fixed at construction: polygonCount is read back through Total,
/// indicesCount through Used, and pointCount through Count. The two-argument constructor sets
/// pointCount to zero.
/// </summary>
internal sealed class IndexTriple2 : ICountedItem
{
	private int total;

	private int used;

	private int count;

	public IndexTriple2(int polygonCount, int indicesCount)
		: this(polygonCount, indicesCount, 0)
	{
	}

	public IndexTriple2(int polygonCount, int indicesCount, int pointCount)
	{
		SetTotal(polygonCount);
		SetUsed(indicesCount);
		SetCount(pointCount);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int Total()
	{
		return total;
	}

	private void SetTotal(int value)
	{
		total = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int Used()
	{
		return used;
	}

	private void SetUsed(int value)
	{
		used = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int Count()
	{
		return count;
	}

	private void SetCount(int value)
	{
		count = value;
	}
}
