/// <summary>
/// Forwards each query unchanged to the wrapped TopologyStore under matrix-style names, holding no
/// state besides the store reference.
/// </summary>
internal sealed class StorageProxy
{
    private TopologyStore store;
    public StorageProxy(TopologyStore store)
    {
        this.store = store;
    }
    /// <summary>
    /// Rank is the store's node count, Width its edge count and Height its pattern count.
    /// </summary>
    public int Rank()
    {
        return this.store.NodeCount();
    }
    public int GroupCount()
    {
        return this.store.GroupCount();
    }
    public int Width()
    {
        return this.store.EdgeCount();
    }
    public int Height()
    {
        return this.store.PatternCount();
    }
    /// <summary>
    /// Cells are the store's groups, looked up by the same index.
    /// </summary>
    public NodeRecord GetCell(int index)
    {
        return this.store.GetGroup(index);
    }
    public int ColumnStart(int index)
    {
        return this.store.GetNodeExtent(index);
    }
    public int ColumnEnd(int index)
    {
        return this.store.GetNodeExtent(index);
    }
    public int GetSection(int index)
    {
        return this.store.GetNodeSection(index);
    }
    public int GetIndex(int row, int column)
    {
        return this.store.GetNodeLink(row, column);
    }
    public int GetOffset(int row, int column)
    {
        return this.store.FindGroupEdge(row, column);
    }
    public int RowStart(int index)
    {
        return this.store.GetNodeExtent(index);
    }
    public int RowEnd(int index)
    {
        return this.store.GetNodeSection(index);
    }
    public int GetRowIndex(int row, int column)
    {
        return this.store.GetNodeLink(row, column);
    }
    public int GetRowOffset(int row, int column)
    {
        return this.store.FindGroupEdge(row, column);
    }
}
