/*
 * Reads a record of an Int32 tag and an Int64 chunk size. From reader version 9.0 on, a field
 * version that must be 1 and two skipped bytes sit between them. Only the tag is kept.
 */
using System;

internal sealed class Container : ICounter
{
	private readonly int blockReferencedEntityTag;

	public Container(int blockReferencedEntityTag, int ver, long chunkSize)
	{
		this.blockReferencedEntityTag = blockReferencedEntityTag;
	}

	public int GetBlockReferencedEntityTag()
	{
		return this.blockReferencedEntityTag;
	}

	public static Container ReadRecord(DataSource r)
	{
		BinaryReader2 binaryReader = r.GetBinaryReader();
		int tag = binaryReader.ReadInt32();
		int ver = -1;
		if (r.GetReaderVer() >= 9.0)
		{
			ver = binaryReader.ReadVersion();
			if (ver != 1)
			{
				throw new ArgumentException("Unknown fieldVer " + ver);
			}
			binaryReader.ReadBytes(2);
		}
		long chunkSize = binaryReader.ReadInt64();
		return new Container(tag, ver, chunkSize);
	}
}
