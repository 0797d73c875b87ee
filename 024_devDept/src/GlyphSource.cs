/// <summary>
/// Supplies glyph names, bounds, widths and outlines for the codes firstCode to lastCode, drawing
/// on either a GlyphStore or a ChartDataSource. The constructor takes the glyph transform from that
/// source, falling back to a 0.001 scale, and builds the format spec from the settings or the key.
/// GetEntry combines ResolveBounds and ResolveWidth and caches the result per code. TryGetItems
/// fetches raw outlines and TryGetChildren maps them through the same transform.
/// </summary>
internal sealed class GlyphSource : IDataCursor {
    private readonly int firstCode;
    private readonly int lastCode;
    private readonly double[] widths;
    private readonly RenderSettings settings;
    private readonly CodeTableBase codeTable;
    [System.Diagnostics.CodeAnalysis.AllowNull]
    private readonly Either<GlyphStore, ChartDataSource> source;
    private readonly MetadataAccessor metadata;
    private readonly TransformMatrix matrix;
    /// <summary>
    /// Holds GetEntry results by code, so bounds and widths are resolved once per code.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<int, GlyphEntry> cache = new System.Collections.Generic.Dictionary<int, GlyphEntry>();
    private readonly InternedString key;
    private readonly bool finished;
    private readonly FormatSpec format;

    public GlyphSource(InternedString key, int firstCode, int lastCode, double[] widths, RenderSettings settings, CodeTableBase codeTable, PrefixCodeDecoder decoder, Either<GlyphStore, ChartDataSource> source) {
        this.firstCode = firstCode;
        this.lastCode = lastCode;
        this.widths = widths;
        this.settings = settings;
        this.codeTable = codeTable;
        this.source = source;
        metadata = new MetadataAccessor(decoder);
        TransformMatrix transform = DefaultMatrix;
        // With no source, or when neither branch matches, the default 0.001 scale stays in effect.
        if (source != null) {
            GlyphStore store;
            if (source.TryGetFirst(out store)) {
                transform = store.vbi();
            } else {
                ChartDataSource chart;
                if (source.TryGetSecond(out chart)) {
                    transform = chart.GetFirstValue();
                }
            }
        }

        matrix = transform;
        this.key = key;
        // The settings may build the spec from the key's value; if the settings are null or return
        // null, FormatSpec.Create builds it directly.
        FormatSpec spec = settings?.BuildSpec(key?.GetValue());
        if (spec == null) {
            spec = FormatSpec.Create(key?.GetValue());
        }

        format = spec;
    }

    private static readonly TransformMatrix DefaultMatrix = TransformMatrix.iwg(0.001, 0d, 0d, 0.001, 0d, 0d);

    [System.Runtime.CompilerServices.SpecialName]
    public InternedString GetKey() {
        return key;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool MoveNext() {
        return finished;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public decimal GetDecimal() {
        return settings.GetWidth();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public FormatSpec GetKind() {
        return format;
    }

    public int ReadIndex(IByteStream2 stream, out int length) {
        // Every code is a single byte here, so the consumed length is always 1.
        length = 1;
        return stream.ReadByte();
    }

    public bool TryGetName(int code, out string name) {
        // When a metadata reader is present, its answer alone decides the name.
        if (metadata.HasReader())
            return metadata.TryGetName(code, out name);

        name = null;
        if (codeTable == null) {
            try {
                // Without a code table the code is taken as a Unicode scalar. ConvertFromUtf32
                // throws for surrogates or for values above 0x10FFFF, and the catch then tries the
                // GlyphStore's name map.
                name = char.ConvertFromUtf32(code);
                return true;
            } catch {
                if (source == null)
                    return false;

                bool found = false;
                GlyphStore store;
                if (source.TryGetFirst(out store))
                    found = store.vbh().TryGetValue(code, out name);

                // A ChartDataSource source has no fallback here and gives false.
                return found;
            }
        }

        string glyphName = codeTable.GetName(code);
        try {
            // The code table's glyph name is mapped through CharacterMap; any exception counts as
            // no name.
            name = CharacterMap.aaox().aapb(glyphName);
        } catch {
            return false;
        }

        return true;
    }

    public GlyphEntry GetEntry(int code) {
        GlyphEntry entry;
        GlyphEntry cached;
        if (cache.TryGetValue(code, out cached))
            return cached;

        RotatedRectangle bounds = ResolveBounds(code);
        // Bounds are cached in transformed space.
        bounds = matrix.Transform(bounds);
        double width = ResolveWidth(code, bounds);
        // Widths are divided by 1000, so a table width of 500 becomes 0.5.
        entry = new GlyphEntry(bounds, width / 1000d);
        cache[code] = entry;
        return entry;
    }

    private double ResolveWidth(int code, RotatedRectangle bounds) {
        int index = code - firstCode;
        // Codes inside the widths array use their table width, e.g. firstCode 32 and code 65 read
        // widths[33].
        if (index >= 0 && index < widths.Length)
            return widths[index];

        RenderSettings current = settings;
        int hasSettings;
        if (current == null)
            hasSettings = 0;
        else {
            current.GetThreshold();
            hasSettings = 1;
        }

        // Outside the table, non-null settings supply their threshold as the width; the glyph box
        // width is used only when there are no settings.
        if (hasSettings != 0)
            return (double)settings.GetThreshold();

        return bounds.Width();
    }

    private RotatedRectangle ResolveBounds(int code) {
        // Codes outside firstCode..lastCode get a fixed box built from the shorts 0, 0, 250, 0.
        if (code < firstCode || code > lastCode)
            return new RotatedRectangle((short)0, (short)0, (short)250, (short)0);

        // With no source, the box comes from the code's table width alone.
        if (source == null)
            return new RotatedRectangle(0d, 0d, widths[code - firstCode], 0d);

        string label;
        System.Nullable<RotatedRectangle> bounds;
        bounds = default(System.Nullable<RotatedRectangle>);
        string glyphName;
        GlyphStore store;
        ChartDataSource chart;
        if (source.TryGetFirst(out store)) {
            glyphName = codeTable.GetName(code);
            bounds = store.vbm(glyphName);
        } else if (source.TryGetSecond(out chart)) {
            CompactFontProgram query = chart.GetFirstSeries();
            // Chart sources name glyphs through the code table when one exists, and otherwise
            // through the chart's own label text.
            if (codeTable != null)
                label = codeTable.GetName(code);
            else
                label = chart.GetLabelText(code);

            bounds = query.FindLocation(label);
        }

        // If the source cannot locate the name, the width-based box is used instead.
        if (!bounds.HasValue)
            return new RotatedRectangle(0d, 0d, widths[code - firstCode], 0d);

        return bounds.Value;
    }

    public TransformMatrix GetRange() {
        return matrix;
    }

    public bool TryGetItems(int code, out System.Collections.Generic.IReadOnlyList<VectorPath> items) {
        items = null;
        System.Collections.Generic.IReadOnlyList<VectorPath> found = null;
        // Out-of-range codes or a missing source report no outlines; the paths returned here are
        // untransformed.
        if (code < firstCode || code > lastCode)
            return false;

        if (source == null)
            return false;

        string label, glyphName;
        GlyphStore store;
        ChartDataSource chart;
        if (source.TryGetFirst(out store)) {
            glyphName = codeTable.GetName(code);
            found = store.vbq(glyphName);
        } else if (source.TryGetSecond(out chart)) {
            CompactFontProgram query = chart.GetFirstSeries();
            if (codeTable != null)
                label = codeTable.GetName(code);
            else
                label = chart.GetLabelText(code);

            found = query.FindMatches(label);
        }

        if (found != null) {
            items = found;
            return true;
        }

        return false;
    }

    public bool TryGetChildren(int code, out System.Collections.Generic.IReadOnlyList<VectorPath> items) {
        if (TryGetItems(code, out items)) {
            // Outlines are mapped through the glyph transform and collected into a list.
            items = System.Linq.Enumerable.ToList<VectorPath>(matrix.Transform((System.Collections.Generic.IEnumerable<VectorPath>)items));
            return true;
        }

        return false;
    }
}
