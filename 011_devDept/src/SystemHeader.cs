/// <summary>
/// Reads a header record from a ParameterBlock: a flags word, a QuadrupleInt and a count. When the
/// count is positive, an extra int follows, then optional sections chosen by flag masks in a fixed
/// order: 7 for shape data, 8 for point-cloud style data, 48 for a body leaf and 64 for an index
/// list. A count of zero or less stops after the count, and all sections stay null. The constructor
/// keeps only the shape, style and body sections, which the getters return.
/// </summary>
internal sealed class SystemHeader
{
    private TripletData shapeData;
    private PointCloudData styleData;
    private BodyLeaf bodyLeaf;
    public SystemHeader(long flags, QuadrupleInt header, int count) : this(flags, header, count, -1, null, null, null, null, null) { }
    public SystemHeader(long flags, QuadrupleInt header, int count, int extra, TripletData shape, PointCloudData style, BodyLeaf body, MatrixData[] matrices, IndexList indices)
    {
        shapeData = shape;
        styleData = style;
        bodyLeaf = body;
    }
    public TripletData GetShapeData()
    {
        return shapeData;
    }
    public PointCloudData GetStyleData()
    {
        return styleData;
    }
    public BodyLeaf GetBodyLeaf()
    {
        return bodyLeaf;
    }
    public static SystemHeader Read(ParameterBlock block)
    {
        ByteBuffer buffer = block.GetSource();
        long flags = buffer.ReadAlignedLongLow();
        QuadrupleInt header = QuadrupleInt.ReadFrom(block);
        int count = buffer.ReadAlignedInt();
        if (count <= 0)
        {
            return new SystemHeader(flags, header, count);
        }
        int extra = buffer.ReadAlignedInt();
        TripletData shape = null;
        if ((flags & 7L) != 0L)
        {
            shape = TripletData.ReadMatrixData(block);
        }
        PointCloudData style = null;
        if ((flags & 8L) != 0L)
        {
            style = PointCloudData.ReadFrom(block);
        }
        BodyLeaf body = null;
        if ((flags & 48L) != 0L)
        {
            body = BodyLeaf.Read(block);
        }
        MatrixData[] matrices = new MatrixData[8];
        IndexList indices = null;
        if ((flags & 64L) != 0L)
        {
            indices = IndexList.Read(block);
        }
        return new SystemHeader(flags, header, count, extra, shape, style, body, matrices, indices);
    }
}
