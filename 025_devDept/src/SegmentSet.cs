internal sealed class SegmentSet
{
	public uint Count;

	public SegmentEntry[] Items;
}
