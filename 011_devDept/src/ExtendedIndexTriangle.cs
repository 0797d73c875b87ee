using devDept.Geometry;

internal sealed partial class ExtendedIndexTriangle : IndexTriangle
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly int customId;

    public ExtendedIndexTriangle(int customId, int vert1, int vert2, int vert3) : base(vert1, vert2, vert3)
    {
        this.customId = customId;
    }

    /// <summary>
    /// Copy constructor; the id has to be taken from the source, or copies lose their tag.
    /// </summary>
    protected ExtendedIndexTriangle(ExtendedIndexTriangle source) : base(source)
    {
        customId = source.GetTriangleId();
    }

    public int GetTriangleId()
    {
        return customId;
    }
}
