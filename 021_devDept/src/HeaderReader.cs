/*
 * Reads a header from an EntitySnapshot in a fixed order: a BinaryBlock only when the snapshot
 * scale is at least 9, a StreamRecord, a ushort count, then MeshData4 only when the scale is below
 * 9. The constructor keeps only the StreamRecord.
 */
using System;

internal sealed class HeaderReader
{
    private StreamRecord record;

    public HeaderReader(BinaryBlock block, StreamRecord record, int count, MeshData4 meshData)
    {
        this.record = record;
    }

    public StreamRecord GetRecord()
    {
        return record;
    }

    public static HeaderReader Read(EntitySnapshot snapshot)
    {
        BinaryBlock block = null;
        if (snapshot.GetScale() >= 9d)
        {
            block = BinaryBlock.ReadBlock(snapshot);
        }

        StreamRecord record = StreamRecord.Read(snapshot, false, true, false);
        int count = snapshot.GetSource().ReadUShortCount();
        // Any count other than 1 throws, with the count appended to the message.
        if (count != 1)
        {
            throw new ArgumentException(StringResolver.Lookup(966225575) + count.ToString());
        }

        MeshData4 meshData = null;
        if (snapshot.GetScale() < 9d)
        {
            meshData = MeshData4.ReadMeshData(snapshot);
        }

        return new HeaderReader(block, record, count, meshData);
    }
}
