/*
 * Supplies glyph names and metrics for a font described by an ItemRecord, reading one byte per
 * character code. Names come from the font map and are resolved through a GlyphResolver. Widths
 * and heights come from the record's lookup table and are scaled by a fixed 0.001 matrix, so 1000
 * font units become 1 unit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal sealed class GlyphLayout : IReader
{
    #region Fields

    private readonly ItemRecord _item;

    private readonly FontMap _fontMap;

    private readonly ComponentTypes _header;

    private readonly bool _isVertical;

    private readonly BlockData _block;

    private readonly Catalog _matrix = Catalog.Create(0.001, 0d, 0d, 0.001, 0d, 0d);

    #endregion

    #region Construction

    public GlyphLayout(ItemRecord item, FontMap fontMap = null)
    {
        _item = item ?? throw new ArgumentNullException(ResourceStrings.GetString(984652754));
        // Without a map, a DefaultLabelProvider built from the same record supplies the
        // code-to-name mapping.
        _fontMap = fontMap ?? new DefaultLabelProvider(item);
        _header = ComponentTypes.Parse(item.Code());
        _isVertical = false;
        // The same Notes comparison sets the boolean and picks 700 instead of 500. A non-zero
        // Margin sets the last flag.
        _block = new BlockData(ReadHeader().GetValue(), item.Notes() == ResourceStrings.GetString(984679520), item.Notes() == ResourceStrings.GetString(984679520) ? 700 : 500, item.Margin() != decimal.Zero);
    }

    #endregion

    #region Properties

    [SpecialName]
    public ComponentTypes ReadHeader()
    {
        return _header;
    }

    [SpecialName]
    public bool IsVertical()
    {
        return _isVertical;
    }

    [SpecialName]
    public decimal ReadDecimal()
    {
        return _item.Tolerance();
    }

    [SpecialName]
    public BlockData ReadBlock()
    {
        return _block;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Every code is exactly one byte, so length is always 1 and the current byte is the code.
    /// </summary>
    public int ReadIndex(ByteReader reader, out int length)
    {
        length = 1;
        return reader.GetCurrentByte();
    }

    public bool TryReadName(int code, out string name)
    {
        string glyphName = _fontMap.GetName(code);
        // This name, compared without regard to case, means the code has no usable glyph, so the
        // method returns false with a null name.
        if (string.Equals(glyphName, ResourceStrings.GetString(984692743), StringComparison.OrdinalIgnoreCase))
        {
            name = null;
            return false;
        }

        // PathFormatter maps resolve through the legacy table, and every other map uses the
        // standard one.
        if (_fontMap is PathFormatter)
        {
            name = GlyphResolver.Legacy().ResolveGlyph(glyphName);
            return true;
        }

        if (_fontMap is ResourceRegistry || _fontMap is KeyCodeNameMap)
        {
            name = GlyphResolver.Standard().ResolveGlyph(glyphName);
            return true;
        }

        name = GlyphResolver.Standard().ResolveGlyph(glyphName);
        return true;
    }

    public WeightedItem ReadEntry(int code)
    {
        PdfRectangle bounds = GetBounds(code);
        // Bounds are in font units. Scaling by 0.001 turns a 500-unit width into 0.5, which also
        // becomes the entry's weight.
        bounds = _matrix.Transform(bounds);
        return new WeightedItem(bounds, bounds.GetWidth());
    }

    private PdfRectangle GetBounds(int code)
    {
        string glyphName = _fontMap.GetName(code);
        Binding binding;
        if (!_item.Lookup().TryGetValue(glyphName, out binding))
            return new PdfRectangle((short)0, (short)0, (short)250, (short)0);

        double width = binding.GetFirst().GetWidth();
        double height = binding.GetFirst().GetHeight();

        // A zero width or height on the first element falls back to the owner's value, but only
        // when that value is positive.
        if (binding.GetFirst().GetWidth() == 0d)
        {
            if (binding.GetOwner().GetWidth() > 0d)
                width = binding.GetOwner().GetWidth();
        }

        if (binding.GetFirst().GetHeight() == 0d)
        {
            if (binding.GetOwner().GetHeight() > 0d)
                height = binding.GetOwner().GetHeight();
        }

        return new PdfRectangle(0d, 0d, width, height);
    }

    public Catalog ReadTable()
    {
        return _matrix;
    }

    /// <summary>
    /// No code has a list of content elements, so this always returns false, and TryReadRange does
    /// the same.
    /// </summary>
    public bool TryReadList(int code, out IReadOnlyList<ContentElement> elements)
    {
        elements = null;
        return false;
    }

    public bool TryReadRange(int code, out IReadOnlyList<ContentElement> elements)
    {
        return TryReadList(code, out elements);
    }

    #endregion
}
