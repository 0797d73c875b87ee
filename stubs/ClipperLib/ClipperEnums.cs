// Stand-in for ClipperLib (Clipper 6): the enums of its clipper and offsetter, named as the CAD library's code names their members.
namespace ClipperLib
{
    /// <summary>Boolean operation of a <see cref="Clipper"/> run.</summary>
    public enum ClipType { Intersection, Union, Difference, Xor }

    /// <summary>Role of a path given to a <see cref="Clipper"/>.</summary>
    public enum PolyType { Subject, Clip }

    /// <summary>Which regions count as filled, by winding number.</summary>
    public enum PolyFillType { EvenOdd, NonZero, Positive, Negative }

    /// <summary>Shape of the corners of an offset path.</summary>
    public enum JoinType { Square, Round, Miter }

    /// <summary>Whether an offset path is closed, and the shape of its ends when open.</summary>
    public enum EndType { ClosedPolygon, ClosedLine, OpenButt, OpenSquare, OpenRound }
}
