/// <summary>
/// Reads a record from an EntitySnapshot: flags, bounds, a count, then optional parts chosen by
/// flag bits. Of everything read, only material, texture and detail are stored and exposed through
/// the getters.
/// </summary>
internal sealed class MaterialEntityRecord
{
    aim material = null;
    MeshData2 texture = null;
    qy detail;

    public MaterialEntityRecord(long flags, IntQuad bounds, int count)
        : this(flags, bounds, count, -1, null, null, null, null, null)
    { }

    /// <summary>
    /// flags, bounds, count, id, batches and codes are accepted but not stored.
    /// </summary>
    public MaterialEntityRecord(long flags, IntQuad bounds, int count, int id, aim material, MeshData2 texture, qy detail, SignalBatch[] batches, MaskedIndexTable codes)
    {
        this.material = material;
        this.texture = texture;
        this.detail = detail;
    }

    public aim GetMaterial()
    {
        return material;
    }

    public MeshData2 GetTexture()
    {
        return texture;
    }

    public qy GetDetail()
    {
        return detail;
    }

    #region deserialization

    public static MaterialEntityRecord Read(EntitySnapshot source)
    {
        ByteBuffer buffer = source.GetSource();
        long flags = buffer.ReadLongValue();

        IntQuad k = IntQuad.ReadFrom(source);

        int count = buffer.ReadCount();
        // A count of zero or less ends reading before the id and every optional part.
        if (count <= 0) { return new MaterialEntityRecord(flags, k, count); }

        int id = buffer.ReadCount();

        aim m = null;
        // The optional parts are read in this fixed order; bits 1, 2 or 4 select material, 8
        // texture, 16 or 32 detail, and 64 codes. For example, flags 73 (64+8+1) reads material,
        // texture and codes but no detail.
        if ((flags & 7) != (long)0) { m = aim.kfb(source); }

        MeshData2 p = null;
        if ((flags & 8) != (long)0) { p = MeshData2.ReadMesh(source); }

        qy r = null;
        if ((flags & 48) != (long)0) { r = qy.fcv(source); }

        // Eight empty slots; nothing is read into this array.
        SignalBatch[] u = new SignalBatch[8];

        MaskedIndexTable y = null;
        if ((flags & 64) != (long)0) { y = MaskedIndexTable.FromSource(source); }

        return new MaterialEntityRecord(flags, k, count, id, m, p, r, u, y);
    }

    #endregion

}
