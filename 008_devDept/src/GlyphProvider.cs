/*
 * Adapts a font face and a character map into per-code glyph answers. It reads codes from a byte
 * stream and supplies names, bounds, widths and two scaled vectors. Most queries first convert the
 * code to a glyph id with CharMap.GetGlyphId and then ask the face. ReadEntry caches its combined
 * bounds and width per code in a dictionary that is never cleared. The block data is resolved once
 * in the constructor.
 */
using System;
using System.Collections.Generic;
using RawGeometry;

internal sealed class GlyphProvider : IReader, IIndexedLookup
{
    private readonly Symbol names;
    private readonly bool embedded;
    private readonly ComponentTypes source;
    private readonly IFontDocumentReader face;
    private readonly Symbol charMap;
    private readonly EncodingCapabilities capabilities;
    private readonly BlockData block;

    private readonly Dictionary<int, WeightedItem> entries = new Dictionary<int, WeightedItem>();

    public GlyphProvider(ComponentTypes source, IFontDocumentReader face, Symbol charMap, Symbol encoding, Symbol names, bool embedded)
    {
        this.names = names;
        this.embedded = embedded;
        // Source, face and charMap are required. Names may be null, and TryReadName checks for
        // that.
        this.source = source ?? throw new ArgumentNullException(ResourceStrings.GetString(984648542));
        this.face = face ?? throw new ArgumentNullException(ResourceStrings.GetString(984648531));
        this.charMap = charMap ?? throw new ArgumentNullException(ResourceStrings.GetString(984648516));
        this.capabilities = new EncodingCapabilities(encoding);
        // Uses the face table's resolution of the header value when the table exists and returns a
        // result. Otherwise it builds a default block from the same value.
        this.block = face.GetTable()?.Resolve(this.ReadHeader().GetValue()) ?? BlockData.CreateDefault(this.ReadHeader().GetValue());
    }

    public ComponentTypes ReadHeader()
    {
        return this.Source;
    }

    [Preserve]
    public ComponentTypes Source => this.source;

    [Preserve]
    public IFontDocumentReader Face => this.face;

    [Preserve]
    public Symbol CharMap => this.charMap;

    [Preserve]
    public EncodingCapabilities Capabilities => this.capabilities;

    public bool IsVertical()
    {
        return this.CharMap.GetWritingMode() == WritingMode.Vertical;
    }

    public decimal ReadDecimal()
    {
        return this.Face.GetUnits().GetScale();
    }

    public BlockData ReadBlock()
    {
        return this.block;
    }

    /// <summary>
    /// The length is the number of bytes ReadCode consumed. For example, a reader at position 4
    /// that ends at 6 gives a length of 2.
    /// </summary>
    public int ReadIndex(ByteReader reader, out int length)
    {
        long start = reader.GetPosition();
        int code = this.CharMap.ReadCode(reader);
        length = (int)(reader.GetPosition() - start);
        return code;
    }

    /// <summary>
    /// Tries three sources in order. First, when the encoding is not predefined and names exist, it
    /// looks up the glyph id and then the raw code. Second, for an identity encoding, it uses the
    /// code as a character. Last, it asks the encoding capabilities.
    /// </summary>
    public bool TryReadName(int code, out string name)
    {
        name = null;

        if (!this.Capabilities.IsPredefined())
        {
            bool hasNames = this.names != null;
            if (hasNames)
            {
                int glyphId = this.CharMap.GetGlyphId(code);
                // A glyph id of 0 ends the search with false, with no fallback to the other
                // sources.
                if (glyphId == 0)
                    return false;

                if (this.names.TryGetName(glyphId, out name))
                    return name != null;
            }

            // Runs only when the glyph-id lookup found nothing. A found entry whose name is null
            // still returns false.
            if (hasNames && this.names.TryGetName(code, out name))
                return name != null;
        }

        if (this.Capabilities.IsIdentity())
        {
            // The code becomes a one-character string, so 65 gives "A".
            name = new string((char)code, 1);
            return true;
        }

        return this.Capabilities.TryGetName(code, out name);
    }

    /// <summary>
    /// On first use, the bounds come from the face by glyph id and the width from GetWeightB, and
    /// both are transformed by the face's Catalog. Entries are keyed by code, not by glyph id, so
    /// two codes sharing a glyph are computed and stored separately.
    /// </summary>
    public WeightedItem ReadEntry(int code)
    {
        if (this.entries.TryGetValue(code, out WeightedItem cached))
            return cached;

        Catalog table = this.ReadTable();
        PdfRectangle bounds = this.GetLayout(code);
        bounds = table.TransformBounds(bounds);
        int glyphId = this.CharMap.GetGlyphId(code);
        double width = this.Face.GetWeightB(glyphId);
        double scaledWidth = table.TransformWidth(width);
        var entry = new WeightedItem(bounds, scaledWidth);
        this.entries[code] = entry;
        return entry;
    }

    public PdfRectangle GetLayout(int code)
    {
        int glyphId = this.CharMap.GetGlyphId(code);
        return this.Face.GetItem(glyphId);
    }

    public Catalog ReadTable()
    {
        return this.Face.GetFilter();
    }

    public Vector2D GetByIndex(int code)
    {
        int glyphId = this.CharMap.GetGlyphId(code);
        // The face entry is negated and scaled by 0.001, so (0, 880) becomes (0, -0.88).
        return this.Face.GetEntry(glyphId).Scale(-0.001);
    }

    public Vector2D GetByKey(int code)
    {
        int glyphId = this.CharMap.GetGlyphId(code);
        // Scaled by a positive 0.001, unlike GetByIndex, so (0, 880) becomes (0, 0.88).
        return this.Face.FindEntry(glyphId).Scale(0.001);
    }

    /// <summary>
    /// Passes the raw code to the face with no glyph-id conversion, as TryReadRange does too.
    /// </summary>
    public bool TryReadList(int code, out IReadOnlyList<ContentElement> elements)
    {
        return this.Face.TryReadList(code, out elements);
    }

    public bool TryReadRange(int code, out IReadOnlyList<ContentElement> elements)
    {
        return this.Face.TryReadRange(code, out elements);
    }
}
