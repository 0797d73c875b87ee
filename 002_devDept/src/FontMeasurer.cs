/*
 * Supplies glyph bounds and advance widths for single-byte character codes. GetItem first tries
 * the embedded TrueType font. If that fails, it falls back to named metrics from the definition,
 * found by the glyph name that names gives for the code. A LayoutSpan of explicit widths, when it
 * covers the code, replaces the width derived from the glyph. GetContext chooses the scaling
 * matrix: 1/unitsPerEm when the font has a head table, otherwise 1/1000. The view settings are
 * worked out once, in the constructor, from either the definition or the header name.
 */
using System;
using System.Collections.Generic;

internal sealed class FontMeasurer : IDocumentReader
{
    private readonly Definition definition;
    private readonly NameTableBase names;
    private readonly TrueTypeFont fontFile;
    private readonly FontMeasurer.LayoutSpan widths;
    private readonly PdfName header;
    private readonly bool ready;
    private ViewOptions settings;

    public FontMeasurer(PdfName header, Definition definition, NameTableBase names, TrueTypeFont fontFile, FontMeasurer.LayoutSpan widths)
    {
        this.definition = definition;
        // names is required, and passing null throws ArgumentNullException. The other arguments
        // may be null.
        this.names = names ?? throw new ArgumentNullException(StringTable.GetString(-909054433));
        this.fontFile = fontFile;
        this.widths = widths;
        this.header = header;
        // With a definition, one specific weight string turns on bold and a weight of 700; any
        // other weight gives 500. A nonzero italic angle marks the font italic. Without a
        // definition, the settings come only from the header's text.
        SetSettings(definition == null
            ? ViewOptions.FromName(GetHeader()?.GetText())
            : new ViewOptions(GetHeader()?.GetText(), definition.GetFontWeight() == StringTable.GetString(-908891083), definition.GetFontWeight() == StringTable.GetString(-908891083) ? 700 : 500, definition.GetItalicAngle() != decimal.Zero));
    }

    /// <summary>
    /// This matrix scales by 0.001, so it maps 1000-unit glyph space to text space; a width of 600
    /// becomes 0.6.
    /// </summary>
    private static readonly PdfMatrix DefaultMatrix = PdfMatrix.Create(0.001, 0, 0, 0.001, 0, 0);

    public PdfName GetHeader()
    {
        return header;
    }

    public bool IsReady()
    {
        return ready;
    }

    public decimal GetDefaultWidth()
    {
        return definition.GetDefaultWidth();
    }

    public ViewOptions GetSettings()
    {
        return settings;
    }

    public void SetSettings(ViewOptions value)
    {
        settings = value;
    }

    public int TryGetIndex(IStreamReader reader, out int length)
    {
        // Each code is exactly one byte, so length is always 1.
        length = 1;
        return reader.ReadByte();
    }

    public bool TryGetName(int code, out string name)
    {
        name = null;
        string glyphName = names.NameOf(code);
        try
        {
            name = StringProvider.GetDefault().Lookup(glyphName);
        }
        catch
        {
            return false;
        }
        return true;
    }

    public BuildResult GetItem(int code)
    {
        double width = 0;
        PdfRectangle glyph;
        FontMetrics metrics;
        PdfMatrix context = GetContext();

        if (fontFile != null && fontFile.TryGetGlyph(code, out glyph))
        {
            glyph = context.Transform(glyph);
            // Comparing to true covers both a null widths object and a code outside its range; in
            // those cases the transformed glyph width is used. Explicit widths are always in
            // thousandths, so they are scaled by DefaultMatrix, not by the font's units per em.
            if (widths?.TryGetValue2(code, out width) != true)
            {
                width = glyph.Width;
            }
            else
            {
                width = DefaultMatrix.ScaleLength(width);
            }
            return new BuildResult(glyph, width);
        }

        string name = names.NameOf(code);
        // When there is no definition or no metrics entry for the glyph name, the result is an
        // empty rectangle with zero width.
        if (definition == null || !definition.GetMetrics().TryGetValue(name, out metrics))
        {
            return new BuildResult(default(PdfRectangle), 0);
        }

        if (widths?.TryGetValue2(code, out width) != true)
        {
            width = context.ScaleLength(metrics.GetAdvance().GetWidth());
        }
        else
        {
            width = DefaultMatrix.ScaleLength(width);
        }

        glyph = context.Transform(metrics.GetBounds());
        return new BuildResult(glyph, width);
    }

    public PdfMatrix GetContext()
    {
        if (fontFile?.GetTables().GetHead() != null)
        {
            // For example, a unitsPerEm of 2048 gives a scale of 1/2048 on both axes.
            double unitsPerEm = fontFile.GetUnitsPerEm();
            return PdfMatrix.Create(1 / unitsPerEm, 0, 0, 1 / unitsPerEm, 0, 0);
        }
        return DefaultMatrix;
    }

    public sealed class LayoutSpan
    {
        private readonly int? startIndex;
        private readonly IReadOnlyList<double> values;
        private readonly bool hasValues;

        public LayoutSpan(int? startIndex, IReadOnlyList<double> values)
        {
            this.startIndex = startIndex;
            this.values = values;
            // This is computed once. Later checks rely on startIndex being set and on at least one
            // value being present.
            hasValues = GetStartIndex().HasValue && GetValues() != null && GetValues().Count > 0;
        }

        public int? GetStartIndex()
        {
            return startIndex;
        }

        public IReadOnlyList<double> GetValues()
        {
            return values;
        }

        public bool HasValues()
        {
            return hasValues;
        }

        public bool TryGetValue2(int code, out double value)
        {
            value = 0;
            if (!HasValues() || !GetStartIndex().HasValue)
            {
                return false;
            }

            // For example, with startIndex 32 and 95 values, code 32 maps to offset 0 and code 126
            // to offset 94. Code 127 gives offset 95, which is out of range, so the method returns
            // false.
            int offset = code - GetStartIndex().Value;
            if (offset < 0 || offset >= GetValues().Count)
            {
                return false;
            }

            value = GetValues()[offset];
            return true;
        }
    }
}
