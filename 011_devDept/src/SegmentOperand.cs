/*
 * Describes a byte range in an archive. The constructor turns the start into a logical offset
 * through the reader's handle. ReadInto seeks in the physical address space past
 * PackedHeader.Alignment before reading. Two segments match when both are of Segment kind and have
 * equal lengths, whatever their offsets.
 */
using System;

internal sealed class SegmentOperand : ArchiveNode
{
	private ulong length;

	private ulong offset;

	private ulong endOffset;

	public SegmentOperand(ArchiveReader archive, long start, long length)
		: base(archive)
	{
		ArchiveReader reader = archive;
		this.length = (ulong)length;
		offset = reader.Handle.LogicalOffset((ulong)start);
		endOffset = PackedHeader.Alignment + this.length;
	}

	/// <summary>
	/// Accepts only a null or empty name.
	/// </summary>
	public override bool HasChildName(string name)
	{
		return string.IsNullOrEmpty(name);
	}

	public override bool MatchesNode(ArchiveNode other)
	{
		if (other.GetKind() != ValueKind.Segment)
		{
			return false;
		}
		SegmentOperand segment = other as SegmentOperand;
		if (length != segment.length)
		{
			return false;
		}
		return true;
	}

	public override ValueKind GetKind()
	{
		return ValueKind.Segment;
	}

	public long ReadLength()
	{
		RequireArchive(StringResources.GetString(922957865), 56, StringResources.GetString(922957758));
		return (long)length;
	}

	public void ReadInto(byte[] buffer, int position, long count)
	{
		// position and count are relative to the segment. With length 100, position 90 and count
		// 20, the check sees 110 > 100 and throws.
		if ((ulong)(position + count) > length)
		{
			throw new Exception();
		}
		ArchiveReader reader = Archive;
		reader.Handle.SeekTo(offset + PackedHeader.Alignment + (ulong)position, PagedFile.AddressSpace.Physical);
		reader.Handle.ReadBytes(ref buffer, count, 0L);
	}
}
