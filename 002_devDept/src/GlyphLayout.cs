using System;
using System.Collections.Generic;

/// <summary>
/// Resolves information that the objects (of a subclass implementing
/// the <see cref="IReportExporter"/> interface) need, like the current character map
/// and the underlying metrics.
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
internal sealed class CidGlyphLayout : IDocumentReader, ISlotProvider
{
    private readonly PdfName font;
    private readonly IModelInfo metrics;
    private readonly Content charMap;
    private readonly GlyphRangeSet glyphRanges;
    private readonly Content extendedCharMap;
    private readonly bool useJis;
    private readonly ViewOptions viewOptions;
    private readonly Dictionary<int, BuildResult> cache = new Dictionary<int, BuildResult>();

    /// <summary>
    /// Initializes a new instance of the <see cref="CidGlyphLayout"/> class.
    /// </summary>
    /// <param name="model"><see cref="PdfName"/> being instantiated from.</param>
    /// <param name="objectDatabase"><see cref="IModelInfo"/> being instantiated from.</param>
    /// <param name="characterSet">The current character set.</param>
    /// <param name="locale">The content the glyph ranges are built from.</param>
    /// <param name="extendedCharacterSet">Alternative shape definitions for characters; may be <b>null</b>.</param>
    /// <param name="useJis">A flag stored with this instance.</param>
    public CidGlyphLayout(PdfName model, IModelInfo objectDatabase, Content characterSet, Content locale, Content extendedCharacterSet, bool useJis)
    {
        font = model ?? throw new ArgumentNullException(nameof(model));
        metrics = objectDatabase ?? throw new ArgumentNullException(nameof(objectDatabase));
        charMap = characterSet ?? throw new ArgumentNullException(nameof(characterSet));
        glyphRanges = new GlyphRangeSet(locale);
        extendedCharMap = extendedCharacterSet;
        this.useJis = useJis;
        // If the database call returns null or its aalj returns null, ViewOptions.aali is used
        // with the same argument taken from the font.
        viewOptions = objectDatabase.__n1cde54ab640ef270becef579()?.aalj(GetHeader().GetItem()) ?? ViewOptions.aali(GetHeader().GetItem());
    }

    /// <summary>
    /// Gets the <see cref="PdfName"/> object being instantiated from.
    /// </summary>
    public PdfName GetHeader()
    {
        return Font;
    }

    /// <summary>
    /// Gets the <see cref="PdfName"/> object being instantiated from.
    /// </summary>
    [NonLocalized]
    public PdfName Font => font;

    /// <summary>
    /// Gets the <see cref="IModelInfo"/> being instantiated from.
    /// </summary>
    [NonLocalized]
    public IModelInfo Metrics => metrics;

    /// <summary>
    /// Gets the character map.
    /// </summary>
    [NonLocalized]
    public Content CharMap => charMap;

    /// <summary>
    /// Gets the glyph ranges.
    /// </summary>
    [NonLocalized]
    public GlyphRangeSet GlyphRanges => glyphRanges;

    /// <summary>
    /// <b>true</b> if the character map is Unicode, <b>false</b> otherwise.
    /// </summary>
    public bool IsReady()
    {
        return CharMap.mjk() == CharMapKind.Unicode;
    }

    public decimal GetVersion()
    {
        return Metrics.__ndfbbad340e2602f2d4804389().lge();
    }

    public ViewOptions GetViewOptions()
    {
        return viewOptions;
    }

    public int TryGetIndex(IStreamReader expression, out int data)
    {
        // The consumed length is how far mjp moves the reader. For example, a position going from
        // 12 to 14 sets data to 2.
        long position = expression.GetPosition();
        int n = charMap.mjp(expression);
        data = (int)(expression.GetPosition() - position);
        return n;
    }

    /// <summary>
    /// Looks up an alternative shape definition for a code.
    /// </summary>
    /// <param name="code">The code.</param>
    /// <param name="path">The shape definition found; <b>null</b> otherwise.</param>
    public bool TryGetName(int code, out string path)
    {
        path = null;

        // When jkq is false, only the extended map is consulted, and a null path counts as not
        // found.
        if (!glyphRanges.jkq()) {
            return extendedCharMap != null && extendedCharMap.mjn(code, out path) && path != null;
        }
        // When jkr is true, the code itself becomes a one-character name.
        if (glyphRanges.jkr()) {
            path = new string((char)code, 1);
            return true;
        }
        return glyphRanges.jks(code, out path);
    }

    public BuildResult GetItem(int type)
    {
        BuildResult brush;
        // Results are cached per code for the life of this instance and are never evicted.
        if (cache.TryGetValue(type, out brush))
        {
            return brush;
        }

        PdfMatrix color = GetContext();
        PdfRectangle rgb = GetFontGlyph(type);
        rgb = color.Transform(rgb);

        int aciValue = charMap.mjo(type);
        double el = metrics.GetHeightAt(aciValue);
        double n = color.ScaleLength(el);
        brush = new BuildResult(rgb, n);
        cache[type] = brush;
        return brush;
    }

    /// <summary>
    /// Gets the glyph for a code.
    /// </summary>
    /// <param name="type">The code.</param>
    public PdfRectangle GetFontGlyph(int type)
    {
        int cci = charMap.mjo(type);
        return metrics.GetRecordAt(cci);
    }

    public PdfMatrix GetContext()
    {
        return metrics.GetContextRef();
    }

    public Vector2D2 CreateSlot(int type)
    {
        int aciValue = charMap.mjo(type);
        // Column values are scaled by -0.001; for example, 500 gives -0.5.
        return metrics.GetColumnAt(aciValue).Scale(-0.001d);
    }

    public Vector2D2 ReleaseSlot(int type)
    {
        int aciValue = charMap.mjo(type);
        // Row values are scaled by 0.001; for example, 500 gives 0.5.
        return metrics.GetRowAt(aciValue).Scale(0.001d);
    }
}
