internal sealed partial class EmptyDescriptor
{
    /// <summary>
    /// End caps of a line style, in the order a style's Cap name is tested.
    /// </summary>
    internal enum LineCapStyle
    {
        Butt,
        Round,
        Square,
        Projecting
    }

    /// <summary>
    /// Corners of a line style; a style's Join name is Miter or Bevel.
    /// </summary>
    internal enum LineJoinStyle
    {
        Miter,
        Bevel
    }
}
