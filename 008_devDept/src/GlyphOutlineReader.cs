/*
 * Wraps a GlyphLookup and passes each per-code query straight through to it: advance box, width,
 * glyph count and outline segments. The constructor reads the font header's style bits once and
 * builds a style summary from them, which GetOutputInfo returns.
 */
using System;
using System.Collections.Generic;

internal sealed class GlyphOutlineReader : GlyphReaderBase
{
    private readonly GlyphLookup Lookup;
    private readonly BlockData OutputInfo;

    public GlyphOutlineReader(GlyphLookup lookup)
    {
        // A null lookup is rejected here because every query below forwards to it.
        Lookup = lookup ?? throw new ArgumentNullException(ResourceStrings.GetString(984647873));
        FontHeaderTable header = lookup.GetLayoutData().GetHeaderTable();
        // Each test masks the style bits and compares the result with the flag itself, so other
        // set bits do not matter. A style with both bits set yields bold and italic.
        bool isBold = (header.MacStyle() & FontHeaderTable.RenderFlags.Bold) == FontHeaderTable.RenderFlags.Bold;
        bool isItalic = (header.MacStyle() & FontHeaderTable.RenderFlags.Italic) == FontHeaderTable.RenderFlags.Italic;
        // The weight is 700 when bold and 400 otherwise.
        OutputInfo = new BlockData(lookup.GetFamilyName(), isBold, isBold ? 700 : 400, isItalic);
    }

    public BlockData GetOutputInfo() => OutputInfo;

    /// <summary>
    /// The overloads without a mapping function forward null as the code mapper.
    /// </summary>
    public bool TryGetPoint(int code, out PdfRectangle point)
    {
        return TryGetPoint(code, null, out point);
    }

    public bool TryGetPoint(int code, Func<int, int?> mapCode, out PdfRectangle point)
    {
        return Lookup.TryGetAdvance(code, mapCode, out point);
    }

    public bool TryGetWidth(int code, out double width)
    {
        return TryGetWidth(code, null, out width);
    }

    public bool TryGetWidth(int code, Func<int, int?> mapCode, out double width)
    {
        return Lookup.TryGetWidth(code, mapCode, out width);
    }

    public int GetCount()
    {
        return Lookup.GetGlyphCount();
    }

    /// <summary>
    /// Unlike the other short overloads, this one calls the lookup's two-argument TryGetGlyphs
    /// instead of passing a null mapper.
    /// </summary>
    public bool TryGetSegments(int code, out IReadOnlyList<ContentElement> segments)
    {
        return Lookup.TryGetGlyphs(code, out segments);
    }

    public bool TryGetSegments(int code, Func<int, int?> mapCode, out IReadOnlyList<ContentElement> segments)
    {
        return Lookup.TryGetGlyphs(code, mapCode, out segments);
    }
}
