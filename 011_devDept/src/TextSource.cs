/// <summary>
/// An archive file opened for reading: holds the ArchiveReader on it and gives keyed access to its
/// root group.
/// </summary>
internal sealed class TextSource
{
	private ArchiveReader reader;

	/// <summary>
	/// Opens path with the given mode; chunkSize goes to the reader, which clamps it to 0..100.
	/// </summary>
	public TextSource(string path, string mode, int chunkSize)
	{
		reader = new ArchiveReader(chunkSize);
		reader.Open(path, mode);
	}

	public ArchiveReader GetReader()
	{
		return reader;
	}

	public bool IsValid()
	{
		return reader.IsOpen();
	}

	/// <summary>
	/// Keyed view over the root group of the archive.
	/// </summary>
	public GroupView CreateView()
	{
		return new GroupView(reader.GetRoot());
	}

	public bool TryLookup(string path)
	{
		return TryLookup(path, out _);
	}

	/// <summary>
	/// Resolves path from the root; a path that names nothing gives false and a null node.
	/// </summary>
	public bool TryLookup(string path, out ArchiveNode node)
	{
		node = reader.GetRoot().FindChild(path);
		return node != null;
	}
}
