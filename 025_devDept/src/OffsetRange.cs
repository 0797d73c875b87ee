/// <summary>
/// A mutable pair of unsigned start and end offsets, unchecked.
/// </summary>
internal sealed class OffsetRange
{
	public uint StartOffset;
	public uint EndOffset;

	public OffsetRange() { }
}
