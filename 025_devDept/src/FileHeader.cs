/// <summary>
/// Fixed-layout header fields. Both char buffers are created with 12 elements, so any reader
/// filling them must stay within that length.
/// </summary>
internal sealed class FileHeader
{
	public char[] nameBuffer = new char[12];

	public uint signature;

	public uint versionMajor;

	public uint versionMinor;

	public int originX;

	public int originY;

	public int originZ;

	public uint recordCount;

	public uint flags;

	public ulong createdTicks;

	public ulong modifiedTicks;

	public uint tableOffset;

	public uint tableSize;

	public uint indexOffset;

	public uint indexSize;

	public uint dataOffset;

	public uint dataSize;

	public ulong checksum;

	public int reserved;

	public uint pageSize;

	public uint pageCount;

	public uint pageOffset;

	public char[] labelBuffer = new char[12];

	public uint maxRecordSize;

	public uint minRecordSize;

	public uint headerCrc;

	public uint footerCrc;

	public uint trailerOffset;
}
