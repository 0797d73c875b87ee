/// <summary>
/// Provides small helper types: comparers that order incumbent points by a value the stored
/// reference computes, order wires by two offset fields, and treat points on a circle as equal
/// within an angular tolerance. It also provides plain holders for a batch tally, a linked solver
/// node and a surface link record. The comparers keep only what their constructors store, so one
/// instance serves a whole sort or lookup. None of the holders check the values they are given.
/// </summary>
internal sealed class ValueComparer : System.Collections.Generic.IComparer<IncumbentPoint> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private IncumbentPoint reference;
    public ValueComparer(IncumbentPoint reference) {
        this.reference = reference;
    }
    /// <summary>
    /// Sorts ascending by reference.GetValue. For example, values 2 and 5 give -1, so x sorts
    /// first. Equal values give 0, which leaves their relative order to the sort.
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
    /// Orders by offsetThree first and uses offsetFour only to break ties. For example, (1, 9)
    /// comes before (2, 0) because offsetThree decides.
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
    /// <summary>
    /// The count and total fields are stored apart from items, and no setter touches the list, so
    /// callers must keep all three consistent.
    /// </summary>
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
    public bool Equals(devDept.Eyeshot.PointOnCircle x, devDept.Eyeshot.PointOnCircle y) {
        // The tolerance is divided by radius, so on a larger circle two angles must lie closer to
        // count as equal.
        double difference = System.Math.Abs(x.Angle - y.Angle);
        // The second test treats angles a full turn (2π) apart, such as 0 and 2π, as the same
        // point.
        return difference < devDept.Geometry.Utility.AngularTolerance / radius || System.Math.Abs(difference - 6.283185307179586) < 1e-12;
    }
    /// <summary>
    /// Returning a constant puts every point in one hash bucket, so hashed collections always fall
    /// back to the tolerance test in Equals. Points that match within tolerance could otherwise
    /// hash apart.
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
