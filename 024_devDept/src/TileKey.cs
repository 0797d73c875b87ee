/*
 * Immutable tiling-pattern key. The base holds the tiling fill style, the source's dictionary, the
 * properties and the matrix; this class adds style, tiling mode, bounds, scale, offset, color and
 * raw data. Equality compares the base values through GetPrimary, GetMode and GetRight, every
 * added field, and the data element by element; the source is not compared directly. The hash uses
 * the same values except the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class TileKey : PatternBase, IEquatable<TileKey>
{
    private readonly CachedValue source;
    private readonly ColorMode style;
    private readonly TilingMode format;
    private readonly RotatedRectangle bounds;
    private readonly double scale;
    private readonly double offset;
    private readonly PropertyMap color;
    private readonly IReadOnlyList<byte> data;

    /// <summary>
    /// The fill style is fixed to tiling, and the base dictionary comes from
    /// source.GetDictionary(), so source must be non-null.
    /// </summary>
    public TileKey(TransformMatrix matrix, PropertyMap properties, CachedValue source, ColorMode style, TilingMode format, RotatedRectangle bounds, double scale, double offset, PropertyMap color, IReadOnlyList<byte> data)
        : base(FillStyle.Tiling, source.GetDictionary(), properties, matrix)
    {
        this.source = source;
        this.style = style;
        this.format = format;
        this.bounds = bounds;
        this.scale = scale;
        this.offset = offset;
        this.color = color;
        this.data = data;
    }

    public CachedValue GetSource()
    {
        return source;
    }

    public ColorMode GetStyle()
    {
        return style;
    }

    public TilingMode GetFormat()
    {
        return format;
    }

    public RotatedRectangle GetMode2()
    {
        return bounds;
    }

    public double GetScale()
    {
        return scale;
    }

    public double GetOffset()
    {
        return offset;
    }

    public PropertyMap GetColor()
    {
        return color;
    }

    public IReadOnlyList<byte> GetData()
    {
        return data;
    }

    public override bool Equals(object other)
    {
        // A non-TileKey argument, including null, gives false.
        return other is TileKey key && Equals(key);
    }

    public bool Equals(TileKey other)
    {
        // The data is compared by content with SequenceEqual, so two separate lists with the same
        // bytes still match.
        return GetPrimary().Equals(other.GetPrimary())
            && GetMode().Equals(other.GetMode())
            && GetRight().Equals(other.GetRight())
            && GetStyle().Equals(other.GetStyle())
            && GetFormat().Equals(other.GetFormat())
            && GetMode2().Equals(other.GetMode2())
            && GetScale().Equals(other.GetScale())
            && GetOffset().Equals(other.GetOffset())
            && GetColor().Equals(other.GetColor())
            && GetData().SequenceEqual(other.GetData());
    }

    public override int GetHashCode()
    {
        // The data bytes are left out of the hash. Keys that differ only in data share a hash but
        // stay unequal, which keeps hashing consistent with Equals.
        return (GetPrimary(), GetMode(), GetRight(), GetStyle(), GetFormat(), GetMode2(), GetScale(), GetOffset(), GetColor()).GetHashCode();
    }

    public override string ToString()
    {
        // Appends style and tiling mode to the base text.
        return base.ToString() + string.Format(StringTable.GetString(873886987), GetStyle(), GetFormat());
    }

    public static bool operator ==(TileKey left, TileKey right)
    {
        // The default equality comparer handles null on either side before calling Equals.
        return EqualityComparer<TileKey>.Default.Equals(left, right);
    }

    public static bool operator !=(TileKey left, TileKey right)
    {
        return !(left == right);
    }
}
