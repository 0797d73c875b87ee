/// <summary>
/// Serves glyph data for a contiguous, inclusive index range through IReader, using one width per
/// index stored relative to firstIndex. ReadEntry builds a box from the origin with that width and
/// the height of bounds, then maps the box and the width through catalog. TryReadName prefers the
/// text cache built from the symbol. Only when that cache is empty does it fall back to the font
/// map plus the standard glyph resolver. ReadIndex consumes exactly one byte per code. TryReadList
/// and TryReadRange always report no elements.
/// </summary>
internal sealed class RangeSampler : IReader {
    private readonly PdfRectangle bounds;
    private readonly Catalog catalog;
    private readonly FontMap fontMap;
    private readonly int firstIndex;
    private readonly int lastIndex;
    private readonly double[] widths;
    private readonly TextCache textCache;
    private readonly ComponentTypes types;
    public ComponentTypes ReadHeader() {
        return types;
    }
    private readonly bool flag;
    public bool GetFlag() {
        return flag;
    }
    private readonly BlockData block;
    public RangeSampler(ComponentTypes types, PdfRectangle bounds, Catalog catalog, FontMap fontMap, int firstIndex, int lastIndex, double[] widths, Symbol symbol) {
		this.types=types;
        this.bounds = bounds;
        this.catalog = catalog;
        this.fontMap = fontMap;
        this.firstIndex = firstIndex;
        this.lastIndex = lastIndex;
        this.widths = widths;
        textCache = new TextCache(symbol);
        block = BlockData.Create(types?.GetValue());
    }
    public decimal ReadDecimal() {
        return (decimal)bounds.GetHeight();
    }
    public BlockData ReadBlock() {
        return block;
    }
    public int ReadIndex(ByteReader reader, out int count) {
        count = 1;
        return reader.GetCurrentByte();
    }
    public bool TryReadName(int index, out string name) {
        if (textCache.HasEntries()) {
            return textCache.TryGetText(index, out name);
        }
        string glyphName = fontMap.GetName(index);
        name = GlyphResolver.Standard().ResolveGlyph(glyphName);
        return true;
    }
    public WeightedItem ReadEntry(int index) {
        PdfRectangle box = GetBounds(index);
        box = catalog.Transform(box);
		{ 
            var weight = catalog.Scale(widths[index- firstIndex]);
            return new WeightedItem(box, weight);
        }
    }
    private PdfRectangle GetBounds(int index) {
        if (index < firstIndex || index > lastIndex) {
            throw new DateRangeException(string.Format(ResourceStrings.GetString(984652743), (object)index));
        }
        return new PdfRectangle(0.0, 0.0, widths[index - firstIndex], bounds.GetHeight());
    }
    public Catalog ReadTable() {
        return catalog;
    }
    public bool TryReadList(int index, out System.Collections.Generic.IReadOnlyList<ContentElement> elements) {
        elements = null;
        return false;
    }
    public bool TryReadRange(int index, out System.Collections.Generic.IReadOnlyList<ContentElement> elements) {
        return TryReadList(index, out elements);
    }
}
