/*
 * Wraps the SegmentOperand held by an ItemWrapper whose handle is ValueKind.Segment; WriteBlock
 * fills the caller's buffer from the segment.
 */
using System;

internal sealed class SegmentStream
{
	private SegmentOperand segment;

	public SegmentStream()
	{
	}

	public SegmentStream(ItemWrapper item)
	{
		if (item.GetHandle() != ValueKind.Segment)
		{
			throw new Exception();
		}
		this.segment = (item.Inner as SegmentOperand);
	}

	public long Length()
	{
		return this.segment.ReadLength();
	}

	public void WriteBlock(byte[] buffer, int offset, long count)
	{
		this.segment.ReadInto(buffer, offset, count);
	}
}
