/// <summary>
/// Keeps only the mesh payload of a record. The block, stream record and count are read from the
/// snapshot in order, but the constructor discards them.
/// </summary>
internal sealed class RecordHolder
{
    // used for mesh entity
    private MeshData4 payload;

    #region Constructors

    public RecordHolder(BinaryBlock block, StreamRecord record, int count, MeshData4 mesh)
    {
        payload = mesh;
    }

    public MeshData4 GetPayload()
    {
        return payload;
    }

    public static RecordHolder ReadFrom(EntitySnapshot snapshot)
    {
        // From scale 9.0 upward, a BinaryBlock is read first and no mesh follows, so the payload
        // is null.
        if (snapshot.GetScale() >= 9.0)
        {
            return new RecordHolder(BinaryBlock.ReadBlock(snapshot), StreamRecord.Read(snapshot), snapshot.GetSource().ReadUShortCount(), null);
        }
        else
        {
            return new RecordHolder(null, StreamRecord.Read(snapshot), snapshot.GetSource().ReadUShortCount(), MeshData4.ReadMeshData(snapshot));
        }
    }

    #endregion
}
