/// <summary>
/// Extends PlanePoint with an edge kind, an Edge3 tag and a stored hash, and exposes X and Y
/// through an integer indexer.
/// </summary>
class TaggedPlanePoint : PlanePoint
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int hashValue;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal EdgeKind2 kind;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal Edge3 tag;

    public TaggedPlanePoint()
        : this(0.0, 0.0, 0)
    {
    }

    public TaggedPlanePoint(double a, double b)
        : this(a, b, 0)
    {
    }

    public TaggedPlanePoint(double a, double b, int c)
        : base(a, b, c)
    {
        // Every constructor path ends here, so each instance starts with EdgeKind2.None.
        this.kind = EdgeKind2.None;
    }

    public EdgeKind2 GetKind()
    {
        return this.kind;
    }

    [System.Runtime.CompilerServices.IndexerName("anyc")]
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double this[int a]
    {
        get
        {
            if (a == 0)
            {
                return base.X;
            }
            if (a == 1)
            {
                return base.Y;
            }
            throw new System.ArgumentOutOfRangeException(StringResources.GetString(923151665));
        }
    }

    /// <summary>
    /// The hash comes from hashValue rather than the coordinates, while the inherited Equals still
    /// compares X and Y.
    /// </summary>
    public override int GetHashCode()
    {
        return this.hashValue;
    }
}
