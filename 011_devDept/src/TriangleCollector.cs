/// <summary>
/// Accumulates triangles in insertion order and keeps a running Bounds32 over their corners. Each
/// corner is found by looking up the triangle's V1, V2 and V3 indices in a caller-supplied point
/// list.
/// </summary>
sealed class TriangleCollector : System.IDisposable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Collections.Generic.LinkedList<LevelTriangle> faces = new System.Collections.Generic.LinkedList<LevelTriangle>();

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Bounds32 bounds;

    public TriangleCollector()
    {
        this.bounds = new Bounds32();
    }

    /// <summary>
    /// Holds nothing to release, so the body is empty.
    /// </summary>
    public void Dispose()
    {
    }

    public void AddFace(LevelTriangle a, System.Collections.Generic.IList<devDept.Geometry.Point3D> b)
    {
        // The face is appended before its vertices are read. An out-of-range index therefore
        // throws with the face already in the list and the bounds left unchanged.
        this.faces.AddLast(a);
        Vector32 first = new Vector32(((b[a.V1]).X), ((b[a.V1]).Y), ((b[a.V1]).Z));
        Vector32 second = new Vector32(((b[a.V2]).X), ((b[a.V2]).Y), ((b[a.V2]).Z));
        Vector32 third = new Vector32(((b[a.V3]).X), ((b[a.V3]).Y), ((b[a.V3]).Z));
        this.bounds.Include(first, second, third);
    }

    public uint GetFaceCount()
    {
        return (uint)(this.faces).Count;
    }

    #region System.Object Overrides

    public override string ToString()
    {
        // Places the face count between two resource strings.
        return StringResources.GetString(922952764) + (this.faces).Count + StringResources.GetString(923163380);
    }
    #endregion
}
