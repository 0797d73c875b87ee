/// <summary>
/// Holds an array of SegmentEntry items with a separate Count field.
/// </summary>
internal sealed class SegmentEntrySet
{
	public uint Count;

	public SegmentEntry[] Items;
}
