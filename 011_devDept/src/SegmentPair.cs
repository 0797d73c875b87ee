/// <summary>
/// Holds two PortLists references as a first and second pair.
/// </summary>
internal sealed class SegmentPair
{
	public PortLists First;

	public PortLists Second;

	public SegmentPair()
	{
	}

	public SegmentPair(PortLists first, PortLists second)
	{
		this.First = first;
		this.Second = second;
	}
}
