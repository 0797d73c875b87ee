/// <summary>
/// Projects a line's 3D bounding box onto one coordinate plane and keeps the resulting 2D rectangle
/// together with the source line.
/// </summary>
internal sealed class ViewportBounds : IStyleProvider
{
    public IndexLine2 Source;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly BoundsRect bounds;

    /// <summary>
    /// Leaves Source null and bounds at its default value.
    /// </summary>
    public ViewportBounds()
    {
    }

    public ViewportBounds(IndexLine2 line, int plane)
    {
        double minU;
        double maxU;
        double minV;
        double maxV;
        // Plane 0 uses X and Y, plane 1 uses Y and Z, and any other value uses X and Z.
        switch (plane)
        {
            case 0:
                minU = line.Box.Min.X;
                maxU = line.Box.Max.X;
                minV = line.Box.Min.Y;
                maxV = line.Box.Max.Y;
                break;
            case 1:
                minU = line.Box.Min.Y;
                maxU = line.Box.Max.Y;
                minV = line.Box.Min.Z;
                maxV = line.Box.Max.Z;
                break;
            default:
                minU = line.Box.Min.X;
                maxU = line.Box.Max.X;
                minV = line.Box.Min.Z;
                maxV = line.Box.Max.Z;
                break;
        }

        Source = line;
        // BoundsRect takes the minimum U, the minimum V, then the two maxima.
        bounds = new BoundsRect(minU, minV, maxU, maxV);
    }

    public BoundsRect GetResources()
    {
        return bounds;
    }
}
