/// <summary>
/// Pairs two ints with a flag; Alternate(v) returns First unless v equals First, in which case it
/// returns Second.
/// </summary>
internal sealed class ValuePair
{
	public int First;

	public int Second;

	public bool IsChecked;

	public int Alternate(int value)
	{
		if (First != value)
		{
			return First;
		}
		return Second;
	}
}
