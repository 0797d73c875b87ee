/// <summary>
/// Plain record of glyph and font values as public fields: characters, advance and kerning widths,
/// index, point sets, ascent, descent, gap, scale and style blocks. Its only behaviour is the
/// get/set pair for a private Annotation handler.
/// </summary>
internal sealed class FontGlyphData : IHandlerSlot
{
    private Annotation handler;
    public char glyphChar;
    public ushort advanceWidth;
    public ushort kerning;
    public uint glyphIndex;
    public Vec3Store[] segments;
    public Vec3Store originPoint;
    public Vec3Store minPoint;
    public Vec3Store maxPoint;
    public Vec3Store anchorPoint;
    public Vec3Store offsetPoint;
    public double ascent;
    public double descent;
    public double lineGap;
    public char firstChar;
    public char lastChar;
    public ushort unitsPerEm;
    public double scale;
    public char defaultChar;
    public char breakChar;
    public ushort weight;
    public ushort flags;
    public char openChar;
    public char closeChar;
    public BlockInfo startStyle;
    public BlockInfo endStyle;

    public Annotation GetHandler()
    {
        return handler;
    }

    public void SetHandler(Annotation value)
    {
        handler = value;
    }
}
