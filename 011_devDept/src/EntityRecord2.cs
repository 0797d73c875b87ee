/// <summary>
/// Holds a record's versioned header, identifier and node count, read in that order from a
/// parameter block's buffer; Count comes from the header and Text from the identifier.
/// </summary>
internal sealed class EntityRecord2 : ICountable
{
	private VersionedHeader header;

	private Identifier identifier;

	private int nodeCount;

	public EntityRecord2(VersionedHeader header, Identifier identifier, int nodeCount, int extra)
	{
		this.header = header;
		this.identifier = identifier;
		this.nodeCount = nodeCount;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int Count()
	{
		return header.Count();
	}

	public string Text()
	{
		return identifier.ToString();
	}

	public int NodeCount()
	{
		return nodeCount;
	}

	public static EntityRecord2 Read(ParameterBlock parameters)
	{
		ByteBuffer buffer = parameters.GetSource();
		VersionedHeader header = VersionedHeader.Read(parameters);
		Identifier identifier = Identifier.Read(parameters);
		int count = buffer.ReadAlignedInt();
		ElementKind2.FromNodeCount(count);
		int extra = -1;
		// When the block's scale is 9.0 or more, two more aligned ints follow the count and are
		// read, moving the buffer past them; otherwise extra stays -1.
		if (parameters.GetScale() >= 9.0)
		{
			extra = buffer.ReadAlignedInt();
			buffer.ReadAlignedInt();
		}
		return new EntityRecord2(header, identifier, count, extra);
	}
}
