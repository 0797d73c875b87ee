using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;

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
