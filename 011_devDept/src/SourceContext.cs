/// <summary>
/// Archive node for a block of binary records: the prototype describing one record, the codec
/// entries, the record count and the logical offset where the records start.
/// </summary>
internal sealed class SourceContext : ArchiveNode
{
	private ArchiveNode prototype;

	private ReadOnlyNode codecs;

	private long recordCount;

	private ulong dataOffset;

	public SourceContext(ArchiveReader archive)
		: base(archive)
	{
	}

	public override ValueKind GetKind()
	{
		return ValueKind.Reference;
	}

	/// <summary>
	/// Sets the prototype; it is attached under this node like any other child.
	/// </summary>
	public void AddItem(ArchiveNode node)
	{
		node.SetParent(this, StringResources.GetString(922956480));
		prototype = node;
	}

	public void AddArrayItem(ReadOnlyNode node)
	{
		node.SetParent(this, StringResources.GetString(922956464));
		codecs = node;
	}

	public void SetIdRef(long count)
	{
		recordCount = count;
	}

	public void SetInstanceRef(ulong offset)
	{
		dataOffset = offset;
	}

	/// <summary>The prototype describing one record (set by AddItem).</summary>
	public ArchiveNode GetPrototype()
	{
		return prototype;
	}

	/// <summary>The logical offset where the records start (set by SetInstanceRef).</summary>
	public ulong GetDataOffset()
	{
		return dataOffset;
	}
}
