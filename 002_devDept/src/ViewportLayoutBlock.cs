/// <summary>
/// A tagged block that stores thirteen integer layout values given to its constructor and exposes
/// each through a matching getter. The tag, factor and version go to the TaggedBlock base, and
/// nothing is derived from the stored values.
/// </summary>
internal sealed class ViewportLayoutBlock : TaggedBlock
{
    private readonly int columns;

    private readonly int rows;

    private readonly int depth;

    private readonly int margin;

    private readonly int padding;

    private readonly int spacing;

    private readonly int offset;

    private readonly int scale;

    private readonly int left;

    private readonly int top;

    private readonly int right;

    private readonly int bottom;

    private readonly int stride;

    /// <summary>
    /// Every argument is stored as given, with no range checks, so zero or negative values pass
    /// through. All of them are int, so swapping two arguments would not be caught at compile time.
    /// </summary>
    public ViewportLayoutBlock(FourCcTag tag, float factor, int version, int columnsValue, int rowsValue, int depthValue, int marginValue, int paddingValue, int spacingValue, int offsetValue, int scaleValue, int leftValue, int topValue, int rightValue, int bottomValue, int strideValue) : base(tag, factor, version)
    {
        columns = columnsValue;
        rows = rowsValue;
        depth = depthValue;
        margin = marginValue;
        padding = paddingValue;
        spacing = spacingValue;
        offset = offsetValue;
        scale = scaleValue;
        left = leftValue;
        top = topValue;
        right = rightValue;
        bottom = bottomValue;
        stride = strideValue;
    }

    public int GetColumns() => columns;

    public int GetRows() => rows;

    public int GetDepth() => depth;

    public int GetMargin() => margin;

    public int GetPadding() => padding;

    public int GetSpacing() => spacing;

    public int GetOffset() => offset;

    public int GetScale() => scale;

    public int GetLeft() => left;

    public int GetTop() => top;

    public int GetRight() => right;

    public int GetBottom() => bottom;

    public int GetStride() => stride;
}
