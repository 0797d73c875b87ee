/// <summary>
/// A Coord3 that also carries a TopologyKind Style, which is NONE in every constructor not given
/// one; the copy constructor and CopyFrom take X, Y, Z and Style from another instance.
/// </summary>
internal sealed class ColoredPoint3D : Coord3
{
    public TopologyKind Style;

    public ColoredPoint3D()
    {
        Style = TopologyKind.NONE;
    }

    public ColoredPoint3D(double x, double y, double z)
        : base(x, y, z)
    {
        Style = TopologyKind.NONE;
    }

    public ColoredPoint3D(double x, double y, double z, TopologyKind style)
        : base(x, y, z)
    {
        Style = style;
    }

    public ColoredPoint3D(Coord3 point, TopologyKind style)
        : base(point)
    {
        Style = style;
    }

    public ColoredPoint3D(Coord3 point)
        : base(point)
    {
        Style = TopologyKind.NONE;
    }

    public ColoredPoint3D(ColoredPoint3D other)
        : base(other.X, other.Y, other.Z)
    {
        Style = other.Style;
    }

    /// <summary>
    /// Overwrites this instance in place and returns it, so calls can be chained.
    /// </summary>
    public ColoredPoint3D CopyFrom(ColoredPoint3D other)
    {
        X = other.X;
        Y = other.Y;
        Z = other.Z;
        Style = other.Style;
        return this;
    }

    public override string ToString()
    {
        // Interleaves resolved separator strings with X, Y, Z and Style; the same lookup separates
        // X from Y and Y from Z.
        return string.Concat(new object[]
        {
            StringResolver.Lookup(965905295), X,
            StringResolver.Lookup(966134271), Y,
            StringResolver.Lookup(966134271), Z,
            StringResolver.Lookup(965905305), Style,
            StringResolver.Lookup(966134232)
        });
    }
}
