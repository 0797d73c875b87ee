/*
 * Holds the parsed fields of a tiling pattern on top of the shared binding base, which receives
 * the geometry stream's dictionary together with the resources and catalog. Equality is by value.
 * It covers the base's source, context and second values and every field here except the geometry
 * stream, with the payload compared byte by byte. GetHashCode combines the same members, so equal
 * patterns hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class TilingPattern : BindingBase, IEquatable<TilingPattern>
{
    private readonly ByteSequenceValue Geometry;
    private readonly ColourMode ColorSpace;
    private readonly DistortionMode FunctionSet;
    private readonly PdfRectangle Bounds;
    private readonly double TileWidth;
    private readonly double TileHeight;
    private readonly ValueDictionary TransformData;
    private readonly IReadOnlyList<byte> Payload;

    public TilingPattern(
        Catalog catalog,
        ValueDictionary resources,
        ByteSequenceValue geometry,
        ColourMode colorSpace,
        DistortionMode functionSet,
        PdfRectangle bounds,
        double tileWidth,
        double tileHeight,
        ValueDictionary transformData,
        IReadOnlyList<byte> payload)
        : base(PatternKind.Tiling, geometry.GetDictionary(), resources, catalog)
    {
        Geometry = geometry;
        ColorSpace = colorSpace;
        FunctionSet = functionSet;
        Bounds = bounds;
        TileWidth = tileWidth;
        TileHeight = tileHeight;
        TransformData = transformData;
        Payload = payload;
    }

    public ByteSequenceValue GetGeometry() => Geometry;

    public ColourMode GetColorSpace() => ColorSpace;

    public DistortionMode GetFunctionSet() => FunctionSet;

    public PdfRectangle GetBounds() => Bounds;

    public double GetTileWidth() => TileWidth;

    public double GetTileHeight() => TileHeight;

    public ValueDictionary GetTransformData() => TransformData;

    public IReadOnlyList<byte> GetPayload() => Payload;

    public override bool Equals(object obj)
    {
        TilingPattern other = obj as TilingPattern;
        // The object cast makes this a plain reference null check rather than a call to the
        // overloaded operator.
        return (object)other != null && Equals(other);
    }

    public bool Equals(TilingPattern other)
    {
        // The payload is compared element by element, so two distinct lists holding the same bytes
        // count as equal. The other members rely on their own Equals.
        return GetSource().Equals(other.GetSource())
            && GetContext().Equals(other.GetContext())
            && GetSecond().Equals(other.GetSecond())
            && GetColorSpace().Equals(other.GetColorSpace())
            && GetFunctionSet().Equals(other.GetFunctionSet())
            && GetBounds().Equals(other.GetBounds())
            && GetTileWidth().Equals(other.GetTileWidth())
            && GetTileHeight().Equals(other.GetTileHeight())
            && GetTransformData().Equals(other.GetTransformData())
            && GetPayload().SequenceEqual(other.GetPayload());
    }

    public override int GetHashCode()
    {
        return (GetSource(), GetContext(), GetSecond(), GetColorSpace(), GetFunctionSet(), GetBounds(),
            GetTileWidth(), GetTileHeight(), GetTransformData(),
            GetPayload().Aggregate(17, (h, b) => unchecked(h * 31 + b))).GetHashCode();
    }

    public override string ToString()
    {
        // Appends the colour space and function set to the base text through a format string from
        // the resource table.
        return base.ToString() + string.Format(ResourceStrings.GetString(984701246), GetColorSpace(), GetFunctionSet());
    }

    public static bool operator ==(TilingPattern left, TilingPattern right)
    {
        // EqualityComparer.Default treats two nulls as equal and a single null as unequal before
        // it calls Equals, so both operators accept null operands.
        return EqualityComparer<TilingPattern>.Default.Equals(left, right);
    }

    public static bool operator !=(TilingPattern left, TilingPattern right)
    {
        return !(left == right);
    }
}
