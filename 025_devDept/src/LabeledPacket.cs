/// <summary>
/// Plain holder grouping an arc header, a block payload, flags and a label.
/// </summary>
internal sealed class LabeledPacket
{
	public ArcData Header;

	public BlockInfo Payload;

	public ushort Flags;

	public string Label;
}
