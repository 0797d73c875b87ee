using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

/// <summary>
/// A destination that is referred to by its label instead of being written out in place.
/// </summary>
internal sealed class NamedDestination : SceneLayerBase
{
    private readonly string label;

    public NamedDestination(LayerOptions options, string label)
        : base(DataContext.Named, options)
    {
        this.label = label;
    }

    public string GetLabel()
    {
        return label;
    }
}

internal static class ExtensionMethods
{
    /// <summary>
    /// Reads the first count bytes, starting at index 0, most significant byte first. For bytes
    /// 0x01 0x02 with count 2 this gives 258. With count above 4, the earlier bytes are shifted out
    /// and only the last four count. A list shorter than count throws.
    /// </summary>
    public static int ReadBigEndianInt(this IReadOnlyList<byte> bytes, int count)
    {
        int value = 0;

        for (int i = 0; i < count; i++)
        {
            value <<= 8;
            value |= bytes[i] & 255;
        }

        return value;
    }

    /// <summary>
    /// Keys that already exist in target are overwritten, so on a clash source wins. Keys that
    /// exist only in target are kept.
    /// </summary>
    public static void CopyFrom<TKey, TValue>(this Dictionary<TKey, TValue> target, IReadOnlyDictionary<TKey, TValue> source)
    {
        foreach (KeyValuePair<TKey, TValue> entry in source)
        {
            target[entry.Key] = entry.Value;
        }
    }
}

/// <summary>
/// The CMYK space has a single shared instance. Decoding and byte conversion pass their input
/// through unchanged.
/// </summary>
internal sealed class CmykColorSpace : ChannelMapperBase
{
    private CmykColorSpace()
        : base(ColorSpaceKind.DeviceCMYK)
    {
    }

    public static readonly CmykColorSpace Instance = new CmykColorSpace();

    public override int ChannelCount()
    {
        return 4;
    }

    internal override int MaxValue()
    {
        return ChannelCount();
    }

    /// <summary>
    /// Returns the caller's own array, not a copy.
    /// </summary>
    internal override double[] Decode(params double[] values)
    {
        return values;
    }

    public override IColorSource Encode(params double[] values)
    {
        // Exactly four components are required. A null array is reported as length 0.
        if (values == null || values.Length != ChannelCount())
        {
            throw new ArgumentException(string.Format(ResourceStrings.GetString(984696363), ChannelCount(), values == null ? 0 : values.Length), ResourceStrings.GetString(984696619));
        }

        double cyan = values[0];
        double magenta = values[1];
        double yellow = values[2];
        double black = values[3];

        // Exact comparisons. Pure black (0,0,0,1) and pure white (0,0,0,0) reuse shared instances,
        // and every other combination gets a new CmykColor.
        if (cyan == 0d && magenta == 0d && yellow == 0d && black == 1d)
        {
            return CmykColor.GetBlack();
        }

        if (cyan == 0d && magenta == 0d && yellow == 0d && black == 0d)
        {
            return CmykColor.GetWhite();
        }

        return new CmykColor(cyan, magenta, yellow, black);
    }

    public override IColorSource GetInitialColor()
    {
        return CmykColor.GetBlack();
    }

    internal override IReadOnlyList<byte> TransformBytes(IReadOnlyList<byte> bytes)
    {
        return bytes;
    }
}

internal static class DestinationParser
{
    /// <summary>
    /// The catalog's own Dests dictionary takes precedence. The Names/Dests name tree is read only
    /// when that dictionary is absent. Entries that fail to parse are left out instead of failing
    /// the whole read.
    /// </summary>
    internal static ScopedLookup ParseDestinations(ValueDictionary catalog, ComponentKind kind, SymbolTable symbols, ILogSink logger)
    {
        var destinations = new Dictionary<string, LayerOptions>();
        ValueDictionary dests;

        if (LookupExtensions.TryGetTable<ValueDictionary>(catalog, ComponentTypes.Dests, kind, out dests))
        {
            // A later entry with the same key overwrites an earlier one.
            foreach (KeyValuePair<string, Expression2> entry in dests.GetValue())
            {
                LayerOptions destination;

                if (TryParseDestination(entry.Value, kind, symbols, logger, false, out destination))
                {
                    destinations[entry.Key] = destination;
                }
            }
        }
        else
        {
            ValueDictionary names;

            if (LookupExtensions.TryGetTable<ValueDictionary>(catalog, ComponentTypes.Names, kind, out names) &&
                LookupExtensions.TryGetTable<ValueDictionary>(names, ComponentTypes.Dests, kind, out dests))
            {
                NameTreeReader.ReadInto<LayerOptions>(dests, kind, value =>
                {
                    LayerOptions destination;
                    // Returning null marks the entry as unusable for the name tree reader.
                    return TryParseDestination(value, kind, symbols, logger, false, out destination) ? destination : null;
                }, destinations);
            }
        }

        return new ScopedLookup(destinations, symbols);
    }

    /// <summary>
    /// The bare array form is tried first, then a dictionary whose D entry holds the array. If
    /// neither form parses, the result is false and destination is null.
    /// </summary>
    private static bool TryParseDestination(Expression2 value, ComponentKind kind, SymbolTable symbols, ILogSink logger, bool isRemote, out LayerOptions destination)
    {
        destination = null;
        ReadOnlyCommandList operands;

        if (TypeCastResolver.TryCast<ReadOnlyCommandList>(value, kind, out operands) &&
            TryParseExplicitDestination(operands, symbols, logger, isRemote, out destination))
        {
            return true;
        }

        ValueDictionary dictionary;

        if (TypeCastResolver.TryCast<ValueDictionary>(value, kind, out dictionary) &&
            LookupExtensions.TryGetTable<ReadOnlyCommandList>(dictionary, ComponentTypes.D, kind, out operands) &&
            TryParseExplicitDestination(operands, symbols, logger, isRemote, out destination))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Operand 0 is the page: either a page reference or a zero-based page number. Operand 1 is the
    /// fit name, and the operands after it are coordinates. Missing or non-numeric coordinates
    /// become null instead of failing.
    /// </summary>
    internal static bool TryParseExplicitDestination(ReadOnlyCommandList operands, SymbolTable symbols, ILogSink logger, bool isRemote, out LayerOptions destination)
    {
        destination = null;

        if (operands == null || operands.GetCount() == 0)
        {
            return false;
        }

        int pageNumber;
        Expression2 pageOperand = operands[0];
        FontCollection pageReference = pageOperand as FontCollection;

        if (pageReference != null)
        {
            // A remote destination cannot point at a page object in this document, so a reference
            // here is refused with a warning.
            if (isRemote)
            {
                string message = ResourceStrings.GetString(984654389);
                logger?.Warn(message);
                return false;
            }

            PageEntry page = symbols.Find(pageReference.GetValue());

            // A reference to an unknown page, or to a page with no number, makes the destination
            // unusable.
            if (page == null || !page.GetPageNumber().HasValue)
            {
                return false;
            }

            pageNumber = page.GetPageNumber().Value;
        }
        else
        {
            NumericObject pageIndex = pageOperand as NumericObject;

            if (pageIndex != null)
            {
                // Numeric page operands are zero-based, while pageNumber is one-based, so 0
                // becomes page 1.
                pageNumber = pageIndex.ToInt() + 1;
            }
            else
            {
                string message = string.Format(ResourceStrings.GetString(984654563), ResourceStrings.GetString(984654514), operands);
                logger?.Warn(message);
                return false;
            }
        }

        ComponentTypes fit = null;

        if (operands.GetCount() > 1)
        {
            fit = operands[1] as ComponentTypes;
        }

        // A missing or non-name fit operand is accepted with a warning and treated as fitting the
        // whole page.
        if (fit == null)
        {
            string message = string.Format(ResourceStrings.GetString(984654674), operands);
            logger?.Warn(message);
            destination = new LayerOptions(pageNumber, DestinationKind.FitPage, DecimalBounds.GetUnbounded());
            return true;
        }

        if (fit.Matches(ComponentTypes.XYZ))
        {
            // Operand 4, the zoom, is not read.
            decimal? left = ReadNumber(2);
            decimal? top = ReadNumber(3);
            destination = new LayerOptions(pageNumber, DestinationKind.XyzCoordinates, new DecimalBounds(left, top));
            return true;
        }

        if (fit.Matches(ComponentTypes.Fit))
        {
            destination = new LayerOptions(pageNumber, DestinationKind.FitPage, DecimalBounds.GetUnbounded());
            return true;
        }

        if (fit.Matches(ComponentTypes.FitH))
        {
            decimal? top = ReadNumber(2);
            destination = new LayerOptions(pageNumber, DestinationKind.FitHorizontally, new DecimalBounds(default(decimal?), top));
            return true;
        }

        if (fit.Matches(ComponentTypes.FitV))
        {
            decimal? left = ReadNumber(2);
            destination = new LayerOptions(pageNumber, DestinationKind.FitVertically, new DecimalBounds(left));
            return true;
        }

        if (fit.Matches(ComponentTypes.FitR))
        {
            // The operands are in left, bottom, right, top order, but DecimalBounds takes left,
            // top, right, bottom. The reordering in the call below is deliberate.
            decimal? left = ReadNumber(2);
            decimal? bottom = ReadNumber(3);
            decimal? right = ReadNumber(4);
            decimal? top = ReadNumber(5);
            destination = new LayerOptions(pageNumber, DestinationKind.FitRectangle, new DecimalBounds(left, top, right, bottom));
            return true;
        }

        if (fit.Matches(ComponentTypes.FitB))
        {
            destination = new LayerOptions(pageNumber, DestinationKind.FitBoundingBox, DecimalBounds.GetUnbounded());
            return true;
        }

        if (fit.Matches(ComponentTypes.FitBH))
        {
            decimal? top = ReadNumber(2);
            destination = new LayerOptions(pageNumber, DestinationKind.FitBoundingBoxHorizontally, new DecimalBounds(default(decimal?), top));
            return true;
        }

        if (fit.Matches(ComponentTypes.FitBV))
        {
            decimal? left = ReadNumber(2);
            destination = new LayerOptions(pageNumber, DestinationKind.FitBoundingBoxVertically, new DecimalBounds(left));
            return true;
        }

        // A fit name not matched above makes the whole destination fail.
        return false;

        // Returns null when the index is past the end or the operand is not numeric.
        decimal? ReadNumber(int index)
        {
            if (index >= operands.GetCount())
            {
                return null;
            }

            NumericObject operand = operands[index] as NumericObject;

            if (operand != null)
            {
                return operand.GetValue();
            }

            return null;
        }
    }
}

internal struct SampleDescription
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int X;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Y;

    public SampleDescription(int x, int y)
    {
        X = x;
        Y = y;
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984712790), X, Y);
    }
}

internal sealed class SignatureAnnotation : DescriptorBase
{
    public SignatureAnnotation(ValueDictionary dictionary, string name, uint flags, LabelInfo label, int? page, PdfRectangle? bounds)
        : base(dictionary, name, flags, FormFieldKind.Signature, label, page, bounds)
    {
    }
}

/// <summary>
/// Gives the glyph widths, bounds, outlines and table for one font. It prefers the glyph reader's
/// data and falls back to the width table, the default width and the resolved node.
/// </summary>
internal sealed class PageRenderState : IFontDocumentReader
{
    private readonly GlyphReaderBase glyphReader;
    private readonly LookupTable colorTable;
    private readonly IReadOnlyDictionary<int, double> widths;
    private readonly double? defaultWidth;
    private readonly IndexMap indexMap;
    private readonly ComponentTypes vectorA;
    private readonly ComponentTypes vectorB;
    private readonly ComponentTypes vectorC;
    private readonly ParameterKey name;
    private readonly Catalog transform;
    private readonly ResolvedNode resolvedNode;

    public PageRenderState(ComponentTypes vectorA, ComponentTypes vectorB, ComponentTypes vectorC, ParameterKey name, ResolvedNode resolvedNode,
        GlyphReaderBase glyphReader, LookupTable colorTable, IReadOnlyDictionary<int, double> widths, double? defaultWidth, IndexMap indexMap)
    {
        this.vectorA = vectorA;
        this.vectorB = vectorB;
        this.vectorC = vectorC;
        this.name = name;
        this.resolvedNode = resolvedNode;
        this.glyphReader = glyphReader;
        this.colorTable = colorTable;
        this.widths = widths;
        this.defaultWidth = defaultWidth;
        this.indexMap = indexMap;
        // Glyph units are scaled to text space by 1/unitsPerEm. With no glyph reader, 1000 units
        // per em is assumed, so a glyph coordinate of 500 becomes 0.5.
        double scale = 1d / (glyphReader != null ? glyphReader.GetUnitsPerEm() : 1000);
        transform = Catalog.Create(scale, 0d, 0d, scale, 0d, 0d);
    }

    public ComponentTypes GetVectorA()
    {
        return vectorA;
    }

    public ComponentTypes GetVectorB()
    {
        return vectorB;
    }

    public ComponentTypes GetVectorC()
    {
        return vectorC;
    }

    public ParameterKey GetName()
    {
        return name;
    }

    public Catalog GetFilter()
    {
        return transform;
    }

    public FontFormat GetRange()
    {
        return FontFormat.TrueType;
    }

    public ResolvedNode GetResolvedNode()
    {
        return resolvedNode;
    }

    public BlockData GetTable()
    {
        // Lookup order: the glyph reader's own table, then the resolved node's table for vectorC's
        // name, then a table looked up by that name.
        BlockData table = glyphReader?.GetTable();

        if (table == null)
        {
            table = GetResolvedNode()?.ResolveTable(GetVectorC()?.GetValue()) ?? BlockData.ForName(GetVectorC()?.GetValue());
        }

        return table;
    }

    /// <summary>
    /// The width from the glyph program wins. The declared widths are used only when there is no
    /// reader or the reader has no width for this code.
    /// </summary>
    public double GetWeightB(int code)
    {
        if (glyphReader == null)
        {
            return GetWeightA(code);
        }

        double width;

        if (glyphReader.TryGetWidth(code, indexMap.Lookup, out width))
        {
            return width;
        }

        return GetWeightA(code);
    }

    /// <summary>
    /// Lookup order: the explicit width table, then defaultWidth, then the node's default width,
    /// and 1000 when there is no node.
    /// </summary>
    public double GetWeightA(int code)
    {
        double width;

        if (widths.TryGetValue(code, out width))
        {
            return width;
        }

        if (defaultWidth.HasValue)
        {
            return defaultWidth.Value;
        }

        return (double)(GetResolvedNode()?.GetDefaultWidth() ?? 1000m);
    }

    public PdfRectangle GetItem(int code)
    {
        if (glyphReader == null)
        {
            // Without a glyph reader, every code gets the node's overall bounding box.
            return GetResolvedNode().GetBoundingBox();
        }

        PdfRectangle bounds;

        if (glyphReader.TryGetBounds(code, indexMap.Lookup, out bounds))
        {
            return bounds;
        }

        return GetResolvedNode().GetBoundingBox();
    }

    public Vector2D GetEntry(int code)
    {
        // The width passed on is the glyph-program width when available, the same one GetWeightB
        // returns.
        double width = GetWeightB(code);
        return colorTable.LookupColor(code, width);
    }

    public Vector2D FindEntry(int code)
    {
        return colorTable.LookupScalarColor(code);
    }

    public bool TryGetItems(int code, out IReadOnlyList<ContentElement> items)
    {
        return TryGetItems(code, indexMap.Lookup, out items);
    }

    public bool TryGetItems(int code, Func<int, int?> lookup, out IReadOnlyList<ContentElement> items)
    {
        items = null;

        if (glyphReader == null)
        {
            return false;
        }

        return glyphReader.TryGetItems(code, lookup, out items);
    }

    /// <summary>
    /// The outline is mapped from glyph units to text space with the 1/unitsPerEm transform. ToList
    /// makes the result a fixed list instead of a deferred sequence.
    /// </summary>
    public bool TryGetResolvedItems(int code, out IReadOnlyList<ContentElement> items)
    {
        if (!TryGetItems(code, out items))
        {
            return false;
        }

        items = GetFilter().Transform(items).ToList();
        return true;
    }
}

internal sealed class ResourceBinding3 : IConverter3
{
    private readonly ComponentKind kind;
    private readonly IFontCatalog fontCatalog;
    private readonly TableContext tableContext;

    public ResourceBinding3(ComponentKind kind, IFontCatalog fontCatalog, TableContext tableContext)
    {
        this.kind = kind;
        this.fontCatalog = fontCatalog;
        this.tableContext = tableContext;
    }
}

internal sealed class StandardEncoding : FontCharCodeTable
{
    private StandardEncoding()
    {
        // The constructor reads codes, so the codes field must stay declared above instance.
        // Static initializers run in textual order.
        foreach ((int, string) entry in codes)
        {
            int code = entry.Item1;
            string name = entry.Item2;
            // The formatted code is parsed in base 8. Convert throws FormatException if the text
            // holds a character outside 0–7, so every key in the table uses only digits 0–7.
            int value = Convert.ToInt32(string.Format(ResourceStrings.GetString(984716616), code), 8);
            Register(value, name);
        }
    }

    private static readonly (int, string)[] codes = new (int, string)[]
    {
        (255, ResourceStrings.GetString(984680220)),
        (260, ResourceStrings.GetString(984680205)),
        (262, ResourceStrings.GetString(984680194)),
        (263, ResourceStrings.GetString(984680242)),
        (266, ResourceStrings.GetString(984680415)),
        (267, ResourceStrings.GetString(984680393)),
        (270, ResourceStrings.GetString(984680441)),
        (271, ResourceStrings.GetString(984680431)),
        (272, ResourceStrings.GetString(984680422)),
        (275, ResourceStrings.GetString(984680343)),
        (303, ResourceStrings.GetString(984680331)),
        (305, ResourceStrings.GetString(984680377)),
        (306, ResourceStrings.GetString(984680363)),
        (327, ResourceStrings.GetString(984684639)),
        (333, ResourceStrings.GetString(984684621)),
        (360, ResourceStrings.GetString(984684614))
    };

    private static readonly StandardEncoding instance = new StandardEncoding();

    public static StandardEncoding GetInstance2()
    {
        return instance;
    }
}
