/*
 * Resizes a segment list in place to exactly b items, trimming the tail or appending c repeatedly.
 */
using System;
using System.Collections.Generic;
internal static class SegmentListExtensions {
    internal static void ResizeWith(this System.Collections.Generic.List<alp.Segment> a, int b, alp.Segment c) {
        // A negative b makes RemoveRange throw ArgumentOutOfRangeException.
        if (a.Count > b) {
            a.RemoveRange(b, a.Count - b);
        } else if (a.Count < b) {
            for (int i = a.Count; i < b; i++) {
                a.Add(c);
            }
        }
    }
}
