/// <summary>
/// Reads a SourceEntry followed by two 32-bit integers. The first integer is converted with
/// TargetKind.FromValue and kept as the target.
/// </summary>
internal sealed class ReaderEntry
{
	public ReaderEntry(SourceEntry source, int kind, int extra)
	{
		this.source = source;
		this.target = TargetKind.FromValue(kind);
	}

	public SourceEntry GetSource()
	{
		return this.source;
	}

	public TargetKind GetTarget()
	{
		return this.target;
	}

	public static ReaderEntry Read(Reader reader)
	{
		ByteReader byteReader = reader.GetByteReader();
		// Arguments are evaluated left to right, so the source is read before both integers.
		return new ReaderEntry(SourceEntry.Read(reader), byteReader.ReadInt32(), byteReader.ReadInt32());
	}

	private SourceEntry source;

	private TargetKind target;
}
