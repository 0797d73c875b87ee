/*
 * Groups three index sequences, a bounds store and a revision counter used together by geometry
 * code. Both reset methods zero Revision and forward one operation to every store, while the
 * append helpers write only into PrimaryBuffer.
 */
using devDept.Geometry;
using devDept.Graphics;

internal sealed class GeometryBuffers
{
    public uint Revision;
    public IndexedSequence PrimaryBuffer = new IndexedSequence();
    public IndexedSequence SecondaryBuffer = new IndexedSequence();
    /// <summary>
    /// TertiaryBuffer has no getter here, unlike the other stores.
    /// </summary>
    public IndexedSequence TertiaryBuffer = new IndexedSequence();
    public Bounds2 IndexStore = new Bounds2();

    public IndexedSequence GetPrimaryBuffer()
    {
        return PrimaryBuffer;
    }
    public IndexedSequence GetSecondaryBuffer()
    {
        return SecondaryBuffer;
    }
    public Bounds2 GetIndexStore()
    {
        return IndexStore;
    }

    public void ResetBuffers()
    {
        Revision = 0;
        PrimaryBuffer.Clear();
        SecondaryBuffer.Clear();
        TertiaryBuffer.Clear();
        IndexStore.Clear();
    }

    /// <summary>
    /// Same shape as ResetBuffers, but calls Reset instead of Clear on each store.
    /// </summary>
    public void ClearBuffers()
    {
        Revision = 0;
        PrimaryBuffer.Reset();
        SecondaryBuffer.Reset();
        TertiaryBuffer.Reset();
        IndexStore.Reset();
    }


    public void ReleaseBuffer(uint IndexVertex)
    {
        PrimaryBuffer.Append(IndexVertex);
    }

    public void MergeBuffers(uint IndexVertex, uint NumberOfVertices, IndexedSequence V_Normals)
    {
        SequenceHelper.AppendRange(IndexVertex, NumberOfVertices, V_Normals, PrimaryBuffer.GetStartIndex(), PrimaryBuffer);
    }

}
