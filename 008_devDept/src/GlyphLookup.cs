/*
 * Answers per-code glyph questions for one font: bounds, outline elements and widths. Every lookup
 * first turns a character code into a glyph index through TryResolveIndex. A caller-supplied
 * mapping wins there, and otherwise the layout data's index is used. The constructor also scans
 * the index records once and keeps three marker records, found by their encoding source and flags.
 */
using System;
using System.Collections.Generic;

internal sealed class GlyphLookup
{
    private readonly float size;

    private readonly IReadOnlyDictionary<string, GlyphTableRecord> fonts;

    private readonly FontData layoutData;

    private readonly IRecordSource endMarker;

    private readonly IRecordSource sizeMarker;

    private readonly IRecordSource startMarker;

    private readonly int fontCount;

    internal GlyphLookup(float size, IReadOnlyDictionary<string, GlyphTableRecord> fonts, FontData layoutData)
    {
        this.size = size;
        // Fonts and layout data are required. The font count is captured once here and is not
        // re-read from the dictionary later.
        this.fonts = fonts ?? throw new ArgumentNullException(ResourceStrings.GetString(984710816));
        this.layoutData = layoutData ?? throw new ArgumentNullException(ResourceStrings.GetString(984710997));
        this.fontCount = fonts.Count;

        // Without an index no record is scanned, and all three markers stay null.
        if (this.GetLayoutData().GetIndex() != null)
        {
            foreach (IRecordSource record in this.GetLayoutData().GetIndex().GetRecords())
            {
                // Each record can fill at most one slot, and the null checks keep only the first
                // match for each (source, flags) pair. For example, with records Windows/0,
                // Windows/0 and Macintosh/0, the first becomes the start marker. The second is
                // skipped because the start slot is taken and its flags are not 1. The third
                // becomes the size marker.
                if (this.GetStartMarker() == null && record.GetSource() == EncodingFormat.Windows && record.GetFlags() == 0)
                {
                    this.startMarker = record;
                }
                else if (this.GetEndMarker() == null && record.GetSource() == EncodingFormat.Windows && record.GetFlags() == 1)
                {
                    this.endMarker = record;
                }
                else if (this.GetSizeMarker() == null && record.GetSource() == EncodingFormat.Macintosh && record.GetFlags() == 0)
                {
                    this.sizeMarker = record;
                }
            }
        }
    }

    public float GetSize()
    {
        return size;
    }

    public IReadOnlyDictionary<string, GlyphTableRecord> GetFonts()
    {
        return fonts;
    }

    public FontData GetLayoutData()
    {
        return layoutData;
    }

    public string GetFamilyName()
    {
        // Returns null when the layout data has no family.
        return this.GetLayoutData().GetFamily()?.GetName();
    }

    public IRecordSource GetEndMarker()
    {
        return endMarker;
    }

    public IRecordSource GetSizeMarker()
    {
        return sizeMarker;
    }

    public IRecordSource GetStartMarker()
    {
        return startMarker;
    }

    public int GetFontCount()
    {
        return fontCount;
    }

    public bool TryGetAdvance(int code, out PdfRectangle resultingBounds)
    {
        return this.TryGetAdvance(code, null, out resultingBounds);
    }

    /// <summary>
    /// Fails when the code cannot be resolved, when there is no glyph table, or when the table has
    /// no bounds for the index. Bounds with a width of exactly zero are replaced by a flat
    /// rectangle whose width comes from the stored widths. For example, a zero-width box with a
    /// stored width of 500 becomes (0, 0, 500, 0). When no widths table exists, the zero-width
    /// bounds are returned and the result is still true.
    /// </summary>
    public bool TryGetAdvance(int code, Func<int, int?> indexMap, out PdfRectangle resultingBounds)
    {
        resultingBounds = default(PdfRectangle);
        int index;
        if (!this.TryResolveIndex(code, indexMap, out index) || this.GetLayoutData().GetGlyphTable() == null)
        {
            return false;
        }
        if (!this.GetLayoutData().GetGlyphTable().TryGetBounds(index, out resultingBounds))
        {
            return false;
        }
        double extent = resultingBounds.GetWidth();
        double width;
        if (extent.Equals(0.0) && this.TryGetStoredWidth(index, out width))
        {
            resultingBounds = new PdfRectangle(0.0, 0.0, width, 0.0);
        }
        return true;
    }

    public bool TryGetGlyphs(int code, out IReadOnlyList<ContentElement> resultingGlyphs)
    {
        return this.TryGetGlyphs(code, null, out resultingGlyphs);
    }

    public bool TryGetGlyphs(int code, Func<int, int?> indexMap, out IReadOnlyList<ContentElement> resultingGlyphs)
    {
        // The out value is an empty list, never null, when resolution fails or no glyph table
        // exists.
        resultingGlyphs = EmptyCollections<ContentElement>.GetEmpty();
        int index;
        if (!this.TryResolveIndex(code, indexMap, out index) || this.GetLayoutData().GetGlyphTable() == null)
        {
            return false;
        }
        // The resolved index goes straight into the entries list with no range check here.
        return this.GetLayoutData().GetGlyphTable().GetEntries()[index].TryGetGlyphs(out resultingGlyphs);
    }

    public bool TryGetWidth(int code, out double resultingWidth)
    {
        return this.TryGetWidth(code, null, out resultingWidth);
    }

    /// <summary>
    /// Unlike TryGetAdvance, this needs no glyph table, only a resolved index and a widths table.
    /// </summary>
    public bool TryGetWidth(int code, Func<int, int?> indexMap, out double resultingWidth)
    {
        resultingWidth = 0.0;
        int index;
        if (!this.TryResolveIndex(code, indexMap, out index))
        {
            return false;
        }
        return this.TryGetStoredWidth(index, out resultingWidth);
    }

    public int GetGlyphCount()
    {
        return this.GetLayoutData().GetGlyphs().GetCount();
    }

    /// <summary>
    /// Returns false only when there is no widths table. Otherwise it returns whatever value the
    /// table gives for the index.
    /// </summary>
    private bool TryGetStoredWidth(int index, out double resultingWidth)
    {
        resultingWidth = 0.0;
        if (this.GetLayoutData().GetWidths() == null)
        {
            return false;
        }
        resultingWidth = this.GetLayoutData().GetWidths().GetWidth(index);
        return true;
    }

    /// <summary>
    /// A value from indexMap is used as is, even if the font's own index has no such entry. When
    /// indexMap is null or returns null, the index's TryMap decides. The result is false when the
    /// layout data has no index.
    /// </summary>
    private bool TryResolveIndex(int code, Func<int, int?> indexMap, out int index)
    {
        index = 0;
        int? mapped = indexMap?.Invoke(code);
        if (mapped.HasValue)
        {
            index = mapped.Value;
            return true;
        }
        if (this.GetLayoutData().GetIndex() == null)
        {
            return false;
        }
        return this.GetLayoutData().GetIndex().TryMap(code, out index);
    }
}
