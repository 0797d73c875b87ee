internal sealed class ValueComparer : System.Collections.Generic.IComparer<IncumbentPoint> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private IncumbentPoint reference;
    public ValueComparer(IncumbentPoint reference) {
        this.reference = reference;
    }
    /// <summary>
    /// Orders points by their value under the reference point, ascending. Equal values compare as
    /// 0, and a NaN value also compares as 0 with anything.
    /// </summary>
    public int Compare(IncumbentPoint x, IncumbentPoint y) {
        if (reference.GetValue(x) > reference.GetValue(y)) {
            return 1;
        }
        if (reference.GetValue(x) < reference.GetValue(y)) {
            return -1;
        }
        return 0;
    }
}
internal sealed class AlwaysEnabled {
    public AlwaysEnabled() {
    }
    public static bool IsEnabled() {
        return true;
    }
}
internal sealed class PointOrderComparer : System.Collections.Generic.IComparer<HiddenLinesWire> {
    public PointOrderComparer() {
    }
    /// <summary>
    /// Sorts by offsetThree first, and by offsetFour only to break ties.
    /// </summary>
    public int Compare(HiddenLinesWire x, HiddenLinesWire y) {
        if (x.offsetThree < y.offsetThree) {
            return -1;
        }
        if (x.offsetThree > y.offsetThree) {
            return 1;
        }
        if (x.offsetFour < y.offsetFour) {
            return -1;
        }
        if (x.offsetFour > y.offsetFour) {
            return 1;
        }
        return 0;
    }
}
internal sealed class Batch {
    private int count;
    private long total;
    private System.Collections.Generic.List<BatchEntry> items;
    public Batch() {
        count = 0;
        total = 0L;
        items = new System.Collections.Generic.List<BatchEntry>();
    }
    public int GetCount() {
        return count;
    }
    public void SetCount(int value) {
        count = value;
    }
    public long GetTotal() {
        return total;
    }
    public void SetTotal(long value) {
        total = value;
    }
    public System.Collections.Generic.List<BatchEntry> GetItems() {
        return items;
    }
}
internal sealed class AngleEqualityComparer : System.Collections.Generic.IEqualityComparer<devDept.Eyeshot.PointOnCircle> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private double radius;
    public AngleEqualityComparer(double radius) {
        this.radius = radius;
    }
    /// <summary>
    /// Angles match when they are closer than the angular tolerance divided by the radius, which
    /// makes this an arc-length test. They also match when they differ by 2π, so 0 and 2π count as
    /// the same point. A radius of 0 makes the tolerance infinite.
    /// </summary>
    public bool Equals(devDept.Eyeshot.PointOnCircle x, devDept.Eyeshot.PointOnCircle y) {
        double difference = System.Math.Abs(x.Angle - y.Angle);
        return difference < devDept.Geometry.Utility.AngularTolerance / radius || System.Math.Abs(difference - 6.283185307179586) < 1e-12;
    }
    /// <summary>
    /// A constant hash is needed because the tolerance-based equality is not transitive. Every
    /// point lands in one bucket, so lookups are linear.
    /// </summary>
    public int GetHashCode(devDept.Eyeshot.PointOnCircle point) {
        return 0;
    }
}
internal sealed class SolverNode {
    internal LongPair first;
    internal LongPair second;
    internal LongPair third;
    internal LongPair fourth;
    internal double value;
    internal NodePayload payload;
    internal NodeTag tag;
    internal int depth;
    internal int rank;
    internal int size;
    internal int flags;
    internal SolverNode parent;
    internal SolverNode left;
    internal SolverNode right;
    internal SolverNode previous;
    internal SolverNode next;
    internal SolverNode nearest;
    internal SolverNode sibling;
    public SolverNode() {
    }
}
internal sealed class DocumentSummaryInfo : ISurfaceKeyAccessor {
    private ChunkData handle;
    public ushort version;
    public string title;
    public string subject;
    public string keywords;
    public string comment;
    public uint createdTicks;
    public uint modifiedTicks;
    public uint flags;
    public ushort widthPx;
    public ushort heightPx;
    public ushort depth;
    public ushort xResolution;
    public ushort yResolution;
    public ushort colorsUsed;
    public ushort colorsImportant;
    public ushort compression;
    public uint imageSize;
    public string profileName;
    public uint profileSize;
    public RequestContext[] children;
    public Frame2 extra;
    public DocumentSummaryInfo() {
    }
    public ChunkData GetHandle() {
        return handle;
    }
    public void SetHandle(ChunkData value) {
        handle = value;
    }
}
internal sealed class LinkRecord : ISurfaceKeyAccessor {
    private ChunkData handle;
    public uint width;
    public uint height;
    public BoundsRecord bounds;
    public LinkRecord() {
    }
    public ChunkData GetHandle() {
        return handle;
    }
    public void SetHandle(ChunkData value) {
        handle = value;
    }
}
internal class GridVertex : devDept.Geometry.IVertex {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public bool flagged;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public int index;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long gridX;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public long gridY;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public devDept.Geometry.Point2D point2D;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public devDept.Geometry.Point3D point3D;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Collections.Generic.LinkedList<devDept.Geometry.Point3D> chain;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public double cost = -1d;
    public GridVertex(devDept.Geometry.Point2D point) {
        point2D = point;
        flagged = false;
        index = -1;
    }
    public GridVertex(int index, devDept.Geometry.Point2D point) {
        point2D = point;
        this.index = index;
        flagged = false;
    }
    public GridVertex(int index, devDept.Geometry.Point2D point, long gridX, long gridY) {
        point2D = point;
        this.gridX = gridX;
        this.gridY = gridY;
        this.index = index;
        flagged = false;
    }
    public GridVertex(int index, long gridX, long gridY, devDept.Geometry.IntegerGrid grid) {
        double worldX, worldY;
        grid.ScaleToWorld(gridX, gridY, out worldX, out worldY);
        this.gridX = gridX;
        this.gridY = gridY;
        point2D = new devDept.Geometry.Point2D(worldX, worldY);
        this.index = index;
        flagged = false;
    }
    /// <summary>
    /// Snaps the point to an integer grid of divisions cells over the larger extent of size. For
    /// example, an offset of 2.5 with size.Max 10 and divisions 4 gives grid 1, since 1.0 rounds to
    /// 1. Rounding uses banker's rounding, so 0.5 goes to 0. The index stays 0, not -1.
    /// </summary>
    public GridVertex(devDept.Geometry.Point3D point, devDept.Geometry.Point3D origin, devDept.Geometry.Size2D size, int divisions) {
        double scaledX = (point.X - origin.X) / size.Max * divisions;
        gridX = (long)System.Math.Round(scaledX);
        double scaledY = (point.Y - origin.Y) / size.Max * divisions;
        gridY = (long)System.Math.Round(scaledY);
        point2D = point;
    }
    /// <summary>
    /// The inverse of the snapping above: grid cell times the cell size size.Max / divisions,
    /// measured from the origin.
    /// </summary>
    public GridVertex(int gridX, int gridY, devDept.Geometry.Point3D origin, devDept.Geometry.Size2D size, int divisions) {
        this.gridX = gridX;
        this.gridY = gridY;
        point2D = new devDept.Geometry.Point3D(origin.X + gridX * size.Max / divisions, origin.Y + gridY * size.Max / divisions);
    }
    public GridVertex(int index, GridVertex other) : this(index, other.point2D) {
        gridX = other.gridX;
        gridY = other.gridY;
        cost = other.cost;
    }
    public override string ToString() {
        return string.Format(StringResources.GetString(922898350), base.ToString(), flagged, index);
    }
    public static bool SameGrid(GridVertex first, GridVertex second) {
        return first.gridX == second.gridX && first.gridY == second.gridY;
    }
    /// <summary>
    /// Euclidean distance in grid cells, not world units.
    /// </summary>
    public static double GridDistance(GridVertex first, GridVertex second) {
        double deltaX = second.gridX - first.gridX;
        double deltaY = second.gridY - first.gridY;
        return System.Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
    }
    public double[] ToArray() {
        return point2D.ToArray();
    }
}
