/// <summary>
/// Compares two indices by their keys, breaking ties by the lower index.
/// </summary>
internal sealed class IndexComparer
{
	public IDoubleVector Keys;

	public IndexComparer(IDoubleVector keys)
	{
		Keys = keys;
	}

	public bool IsLess(uint first, uint second)
	{
		return Keys.GetAt(first) < Keys.GetAt(second) || Keys.GetAt(first) == Keys.GetAt(second) && first < second;
	}
}
