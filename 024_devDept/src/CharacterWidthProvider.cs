/*
 * Serves glyph metrics for single-byte character codes from a width array that starts at
 * firstCode. Each code maps to an upright box as wide as its entry in widths and as tall as the
 * bounds. GetEntry passes that box, together with the advance width, through the matrix. Names
 * come from the metadata reader when the decoder supplies one, otherwise from the code table
 * through the default character map.
 */
using System.Collections.Generic;

/// <summary>
/// Supplies character boxes and advance widths from a table of widths.
/// </summary>
internal sealed class CharacterWidthProvider : IDataCursor
{
    private readonly RotatedRectangle bounds;
    private readonly TransformMatrix matrix;
    private readonly CodeTableBase codeTable;
    private readonly int firstCode;
    private readonly int lastCode;
    /// <summary>
    /// Indexed by code minus firstCode, so with firstCode 32 the width for code 65 sits at index
    /// 33.
    /// </summary>
    private readonly double[] widths;
    private readonly MetadataAccessor metadata;
    private readonly InternedString key;
    private readonly bool hasNext;
    private readonly FormatSpec kind;

    public CharacterWidthProvider(InternedString key, RotatedRectangle bounds, TransformMatrix matrix, CodeTableBase codeTable, int firstCode, int lastCode, double[] widths, PrefixCodeDecoder decoder)
    {
        this.key = key;
        this.bounds = bounds;
        this.matrix = matrix;
        this.codeTable = codeTable;
        this.firstCode = firstCode;
        this.lastCode = lastCode;
        this.widths = widths;
        this.metadata = new MetadataAccessor(decoder);
        this.kind = FormatSpec.Create(key?.GetValue());
    }

    public InternedString GetKey()
    {
        return this.key;
    }

    public bool MoveNext()
    {
        return this.hasNext;
    }

    public decimal GetDecimal()
    {
        return (decimal)this.bounds.Height();
    }

    public FormatSpec GetKind()
    {
        return this.kind;
    }

    public int ReadIndex(IByteStream2 stream, out int length)
    {
        // Each code is one byte, so length is always 1.
        length = 1;
        return stream.ReadByte();
    }

    public bool TryGetName(int code, out string name)
    {
        if (this.metadata.HasReader())
        {
            return this.metadata.TryGetName(code, out name);
        }

        // This fallback always reports success, whatever the mapping returns.
        string glyphName = this.codeTable.GetName(code);
        name = CharacterMap.GetDefault().ToUnicode(glyphName);
        return true;
    }

    public GlyphEntry GetEntry(int code)
    {
        // GetBox runs before the width lookup, so an out-of-range code throws DataFormatException
        // instead of an index error.
        RotatedRectangle box = this.GetBox(code);
        box = this.matrix.TransformBox(box);
        double width = this.matrix.TransformWidth(this.widths[code - this.firstCode]);
        return new GlyphEntry(box, width);
    }

    private RotatedRectangle GetBox(int code)
    {
        if (code < this.firstCode || code > this.lastCode)
        {
            throw new DataFormatException(string.Format("No width is defined for character code {0}.", code));
        }

        // The box starts at the origin; only the width varies by code, while the height is shared
        // by all codes.
        return new RotatedRectangle(0d, 0d, this.widths[code - this.firstCode], this.bounds.Height());
    }

    public TransformMatrix GetRange()
    {
        return this.matrix;
    }

    public bool TryGetItems(int code, out IReadOnlyList<VectorPath> items)
    {
        // No vector outlines are provided for any code, and TryGetChildren gives the same answer.
        items = null;
        return false;
    }

    public bool TryGetChildren(int code, out IReadOnlyList<VectorPath> children)
    {
        return this.TryGetItems(code, out children);
    }
}
