/// <summary>
/// Exposes glyph metrics and outlines for one font through IMetadataReader. It prefers the lookup
/// resolver and falls back to stored widths and render settings. Codes are passed to the resolver
/// together with the encoding table's ValueAt mapping, and TryGetTransformedPaths scales the
/// resolved outlines by the header matrix.
/// </summary>
internal sealed class ScaledGlyphSource : IMetadataReader {
    public ScaledGlyphSource(InternedString primary, InternedString secondary, InternedString tertiary, TaggedText settings, RenderSettings metadata, ILookupResolver resolver, GlyphRenderer renderer, System.Collections.Generic.IReadOnlyDictionary<int, double> widths, System.Nullable<double> defaultWidth, BigEndianShortTable encoding) {
        this.primary = primary;
        this.secondary = secondary;
        this.tertiary = tertiary;
        this.settings = settings;
        this.metadata = metadata;
        this.resolver = resolver;
        this.renderer = renderer;
        this.widths = widths;
        this.defaultWidth = defaultWidth;
        this.encoding = encoding;
        // The header scales by one over the resolver's count, or by 1/1000 without a resolver; a
        // count of 2048 gives about 0.000488.
        double scale = 1d / (resolver != null ? resolver.GetCount() : 1000);
        header = TransformMatrix.iwg(scale, 0d, 0d, scale, 0d, 0d);
    }

    private readonly ILookupResolver resolver;
    private readonly GlyphRenderer renderer;
    private readonly System.Collections.Generic.IReadOnlyDictionary<int, double> widths;
    private readonly System.Nullable<double> defaultWidth;
    private readonly BigEndianShortTable encoding;
    private readonly InternedString primary;
    private readonly InternedString secondary;
    private readonly InternedString tertiary;
    private readonly TaggedText settings;
    private readonly TransformMatrix header;
    private readonly RenderSettings metadata;

    [System.Runtime.CompilerServices.SpecialName]
    public InternedString GetPrimaryBuffer() {
        return primary;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public InternedString GetSecondaryBuffer() {
        return secondary;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public InternedString GetTertiaryBuffer() {
        return tertiary;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public TaggedText GetSettings() {
        return settings;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public TransformMatrix GetHeader() {
        return header;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public IndexInfo GetIndex() {
        // Always reports Type3, whatever the inputs.
        return IndexInfo.Type3;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public RenderSettings GetMetadata() {
        return metadata;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public FormatSpec GetLayout() {
        // Layout comes from the resolver first, then from the settings built on the tertiary name,
        // then from FormatSpec.Create.
        return resolver?.GetKind() ?? GetMetadata()?.BuildSpec(GetTertiaryBuffer()?.GetValue()) ?? FormatSpec.Create(GetTertiaryBuffer()?.GetValue());
    }

    public double GetScale(int code) {
        if (resolver == null)
            return GetDefaultScale(code);

        double value;
        // A resolved number wins; otherwise the default chain applies.
        if (resolver.TryResolveNumber(code, encoding.ValueAt, out value))
            return value;

        return GetDefaultScale(code);
    }

    public double GetDefaultScale(int code) {
        double value;
        // The default chain is the explicit per-code width, then the shared default width, then
        // the settings' threshold, and 1000 when there are no settings.
        if (widths.TryGetValue(code, out value))
            return value;

        if (defaultWidth.HasValue)
            return defaultWidth.Value;

        return (double)(GetMetadata()?.GetThreshold() ?? new decimal(1000));
    }

    public RotatedRectangle GetEntry(int code) {
        // Without a resolver, or when the resolver finds no box, the settings' unit box is
        // returned.
        if (resolver == null)
            return GetMetadata().GetUnit();

        RotatedRectangle bounds;
        if (resolver.TryResolveWithFallback(code, encoding.ValueAt, out bounds))
            return bounds;

        return GetMetadata().GetUnit();
    }

    public GlyphOutline GetSlot(int code) {
        // The renderer receives the scale that GetScale resolves for this code.
        double scale = GetScale(code);
        return renderer.xeu(code, scale);
    }

    public GlyphOutline GetChannel(int code) {
        return renderer.xev(code);
    }

    public bool TryGetPaths(int code, out System.Collections.Generic.IReadOnlyList<VectorPath> paths) {
        return TryGetPathsWithMapping(code, encoding.ValueAt, out paths);
    }

    /// <summary>
    /// Lets the caller replace the encoding mapping; without a resolver no paths are found.
    /// </summary>
    public bool TryGetPathsWithMapping(int code, System.Func<int, System.Nullable<int>> mapping, out System.Collections.Generic.IReadOnlyList<VectorPath> paths) {
        paths = null;
        if (resolver == null)
            return false;

        return resolver.TryResolveListWithFallback(code, mapping, out paths);
    }

    public bool TryGetTransformedPaths(int code, out System.Collections.Generic.IReadOnlyList<VectorPath> paths) {
        if (!TryGetPaths(code, out paths))
            return false;

        // The paths are scaled by the header matrix and collected into a list.
        paths = System.Linq.Enumerable.ToList<VectorPath>(GetHeader().Transform((System.Collections.Generic.IEnumerable<VectorPath>)paths));
        return true;
    }
}
