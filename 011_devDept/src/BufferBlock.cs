internal sealed class BufferBlock
{
	public TableDirectory FirstData;

	public uint FirstCount;

	public double Scale;

	public double Offset;

	public Frame2 SecondData;

	public uint SecondCount;

	public SegmentRecord2[] Entries;
}
