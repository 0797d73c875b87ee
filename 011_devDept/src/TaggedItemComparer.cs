using System;

/// <summary>
/// Segment comparer for duplicate checking.
/// </summary>
internal sealed class TaggedItemComparer : System.Collections.Generic.IEqualityComparer<SegmentInfo>
{
    // Equals method for the comparison.
    public bool Equals(SegmentInfo x, SegmentInfo y) {
        return x.Index == y.Index;
    }

    // GetHashCode method for the comparison.
    public int GetHashCode(SegmentInfo obj) {
        // Hash uses only Index to stay consistent with Equals.
        return obj.Index.GetHashCode();
    }
}
