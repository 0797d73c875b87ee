/// <summary>
/// Holds the parsed data of a Coons patch shading on top of the common shading fields, which the
/// base receives along with the stream's dictionary. Those data are the row and column counts, a
/// depth, a flat array of control points and the colour functions. The getters return the stored
/// arrays themselves, so a caller that edits them changes this object.
/// </summary>
internal sealed class CoonsPatchShading : CompositeMapping
{
    private readonly int RowCount;
    private readonly int ColumnCount;
    private readonly int Depth;
    private readonly double[] ControlPoints;
    private readonly RangeSourceBase[] Functions;

    public CoonsPatchShading(
        bool antiAlias,
        ByteSequenceValue stream,
        ChannelMapperBase colorSpace,
        PdfRectangle? bounds,
        double[] background,
        int rowCount,
        int columnCount,
        int depth,
        double[] controlPoints,
        RangeSourceBase[] functions)
        : base(ShadingType.CoonsPatch, antiAlias, stream.GetDictionary(), colorSpace, bounds, background)
    {
        RowCount = rowCount;
        ColumnCount = columnCount;
        Depth = depth;
        ControlPoints = controlPoints;
        Functions = functions;
    }

    public int GetRowCount() => RowCount;

    public int GetColumnCount() => ColumnCount;

    public int GetDepth() => Depth;

    public double[] GetControlPoints() => ControlPoints;

    public override RangeSourceBase[] GetFunctions() => Functions;
}
