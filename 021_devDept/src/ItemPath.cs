/*
 * A path item that ties an index record to one position. Its level and raw indices come from the
 * record, and its indices are the single stored position. CloneUnder copies the whole subtree, and
 * FromReader builds an item from a snapshot.
 */
using System;

internal sealed class ItemPath : IndexedArrayBase
{
    private IndexRecord record;
    private int index;

    public ItemPath(IndexRecord record, int index)
    {
        this.record = record;
        this.index = index;
    }

    override public int GetLevel()
    {
        return record.GetKind();
    }

    override public int[] GetIndices()
    {
        return new[] { index };
    }

    override public int[] GetRawIndices()
    {
        return record.GetEntries();
    }

    /// <summary>
    /// Deep copy: the record is cloned, name and flags copied, and each child cloned recursively
    /// with the new copy as its parent.
    /// </summary>
    override public IndexedArrayBase CloneUnder(IndexedArrayBase parent)
    {
        ItemPath copy = new ItemPath(record.Clone(), index);
        copy.SetName(GetName());
        copy.SetFlags(GetFlags());
        copy.SetParent(parent);
        foreach (IndexedArrayBase item in GetChildren())
        {
            copy.AddChild(item.CloneUnder(copy));
        }

        return copy;
    }

    /// <summary>
    /// The read order is fixed: the record first, then a count that snapshots at scale 9 or higher
    /// carry and that must equal 1, then the position.
    /// </summary>
    public static ItemPath FromReader(EntitySnapshot snapshot)
    {
        IndexRecord indexRecord = IndexRecord.Read(snapshot);
        ByteBuffer buffer = snapshot.GetSource();
        int keyword = -1;
        if (snapshot.GetScale() >= 9)
        {
            keyword = buffer.ReadUShortCount();
            if (keyword != 1)
            {
                // Any other count throws, with the value read appended to the message.
                throw new ArgumentException(StringResolver.Lookup(966225575) + keyword);
            }
        }

        int position = snapshot.GetSource().ReadCount();
        return new ItemPath(indexRecord, position);
    }
}
