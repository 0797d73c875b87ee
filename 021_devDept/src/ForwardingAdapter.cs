/// <summary>
/// Wraps an ItemCollection2 and forwards every call unchanged to one of its methods. Counts, index
/// ranges and failures are therefore exactly those of the wrapped collection. Several pairs of
/// public methods call the same underlying method and are interchangeable.
/// </summary>
internal sealed class ForwardingAdapter
{
    private ItemCollection2 items;

    public ForwardingAdapter(ItemCollection2 items)
    {
        this.items = items;
    }

    public int VertexCount()
    {
        return this.items.__n6f5b9eae6624c941490b589a();
    }

    public int FaceCount()
    {
        return this.items.__neeb711b8689784a2fb825ec0();
    }

    public int EdgeCount()
    {
        return this.items.__n3f903c6bd08e35d10f672c54();
    }

    public int MaterialCount()
    {
        return this.items.__n8455918d5e50cf103b8c13e8();
    }

    public ParseContext GetItem(int index)
    {
        return this.items.__na105947c550f77b2e78a1d2e(index);
    }

    public int GetVertexIndex(int index)
    {
        return this.items.__n3c3f910d4bb74aebb7a18d2a(index);
    }

    public int GetEdgeIndex(int index)
    {
        return this.items.__n1049d79874993148788f5fbf(index);
    }

    public int GetFaceIndex(int index)
    {
        return this.items.__n03ffe9d1101456a93c4150d0(index);
    }

    public int GetEdgeLength(int index, int corner)
    {
        return this.items.__n6624068b0f8be1654c493577(index, corner);
    }

    public int GetFaceArea(int index, int corner)
    {
        return this.items.__nc470fce0fe9ff716f7d3abe7(index, corner);
    }

    /// <summary>
    /// Calls the same method as GetVertexIndex, so both give the same result for the same index.
    /// </summary>
    public int VertexAt(int index)
    {
        return this.items.__n3c3f910d4bb74aebb7a18d2a(index);
    }

    /// <summary>
    /// Calls the same method as GetFaceIndex.
    /// </summary>
    public int FaceAt(int index)
    {
        return this.items.__n03ffe9d1101456a93c4150d0(index);
    }

    /// <summary>
    /// Calls the same method as GetEdgeLength, with the same index and corner arguments.
    /// </summary>
    public int EdgeAt(int index, int corner)
    {
        return this.items.__n6624068b0f8be1654c493577(index, corner);
    }

    /// <summary>
    /// Calls the same method as GetFaceArea, with the same index and corner arguments.
    /// </summary>
    public int FacePair(int index, int corner)
    {
        return this.items.__nc470fce0fe9ff716f7d3abe7(index, corner);
    }
}
