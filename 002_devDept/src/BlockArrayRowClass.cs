/*
 * Reads a record of an Int32 tag followed by a masked index list; the constructor stores neither
 * value.
 */
using System.Collections.Generic;

internal sealed class BlockArrayRowClass
{
	public BlockArrayRowClass(int referenceEntityReferencedEntityTag, IList<int> indices)
	{
	}

	public static BlockArrayRowClass ReadRecord(DataSource r)
	{
		return new BlockArrayRowClass(r.GetBinaryReader().ReadInt32(), IndexListReader.ReadIndicesMasked(r, ReadMode.Masked));
	}
}
