/// <summary>
/// The element types of the curve lists that ListHelpers fills and resizes: the segments and the
/// vertices of a curve. Nothing reads their contents, so they hold none.
/// </summary>
internal static class CurveTypes
{
    /// <summary>A segment of a curve.</summary>
    internal sealed class Segment
    {
    }

    /// <summary>A vertex of a curve.</summary>
    internal sealed class Vertex
    {
    }
}
