/// <summary>
/// Merges annotations, keeping the first and testing each later one against the kept entries with
/// the same label and decoration name. If a kept entry's ThirdCorner of GetColor lies within a
/// tolerance square around the new one's corner, it is replaced by a rebuilt copy of the new
/// annotation. The copy gets a FormatSpec flag of true and null as its last argument. Otherwise the
/// new annotation is appended. Tolerance is width divided by label length (1 when empty), divided
/// by 3: width 30 with a 5-character label gives 2. Null input returns null, and empty input
/// returns a new empty list.
/// </summary>
internal static class PathSimplifier
{
    public static System.Collections.Generic.IReadOnlyList<
        LineAnnotation>
        Simplify(
            System.Collections.Generic.IEnumerable<
                LineAnnotation>
                a)
    {
        if (a == null || !System.Linq.Enumerable.Any((System.Collections.Generic.IEnumerable<LineAnnotation>)a))
        {
            if (a == null)
            {
                return null;
            }

            return System.Linq.Enumerable.ToList((System.Collections.Generic.IEnumerable<LineAnnotation>)a);
        }

        var queue = new System.Collections.Generic.Queue<LineAnnotation>(a);
        var list = new System.Collections.Generic.List<LineAnnotation>
        {
            queue.Dequeue()
        };
        while (queue.Count > 0)
        {
            var holder = new SegmentHolder();
            holder.Segment = queue.Dequeue();
            var index = -1;
            var isNew = true;
            var enumerable =    System.Linq.Enumerable.Where(list, holder.IsSameKey);
            if (System.Linq.Enumerable.Any(enumerable))
            {
                var filter = new BoundsFilter();
                var rectangle = holder.Segment.GetColor();
                var tolerance = rectangle.Width() / ((holder.Segment.GetLabel().Length == 0) ? 1 : holder.Segment.GetLabel().Length) / 3.0;
                var minXTarget = filter;
                rectangle = holder.Segment.GetColor();
                var corner = rectangle.ThirdCorner();
                minXTarget.MinX = corner.GetX() - tolerance;
                var maxXTarget = filter;
                rectangle = holder.Segment.GetColor();
                corner = rectangle.ThirdCorner();
                maxXTarget.MaxX = corner.GetX() + tolerance;
                var minYTarget = filter;
                rectangle = holder.Segment.GetColor();
                corner = rectangle.ThirdCorner();
                minYTarget.MinY = corner.GetY() - tolerance;
                var maxYTarget = filter;
                rectangle = holder.Segment.GetColor();
                corner = rectangle.ThirdCorner();
                maxYTarget.MaxY = corner.GetY() + tolerance;
                var match = System.Linq.Enumerable.FirstOrDefault(enumerable, filter.IsWithinBounds);
                if (match != null)
                {
                    isNew = false;
                    index = list.IndexOf(match);
                }
            }

            if (isNew)
            {
                list.Add(holder.Segment);
                continue;
            }

            if (index == -1)
            {
                continue;
            }

            var spec = new
                FormatSpec(holder.Segment.GetDecoration().GetLabel(),			true, holder.Segment.GetDecoration().GetMaxLength(), holder.Segment.GetDecoration().IsEscaped());
            var value = new LineAnnotation(holder.Segment.GetLabel(), holder.Segment.GetColor(), holder.Segment.GetStart(), holder.Segment.GetEnd(), holder.Segment.GetStartWidth(), holder.Segment.GetEndWidth(), spec, holder.Segment.GetKind(), holder.Segment.GetStrokePaint(), holder.Segment.GetHoverPaint(), holder.Segment.GetOpacity(), holder.Segment.GetLayer(), null);
            list[index] = value;
        }

        return list;
    }

    private sealed class SegmentHolder
    {
        public LineAnnotation Segment;
        public SegmentHolder() { }
        internal bool IsSameKey(LineAnnotation a)
        {
            return a.GetLabel().Equals(Segment.GetLabel()) && a.GetDecorationName().Equals(Segment.GetDecorationName());
        }
    }

    private sealed class BoundsFilter
    {
        public double MinX;
        public double MaxX;
        public double MinY;
        public double MaxY;
        public BoundsFilter() { }

        internal bool IsWithinBounds(LineAnnotation a)
        {
            if (MinX <= a.GetColor().ThirdCorner().GetX() && MaxX >= a.GetColor().ThirdCorner().GetX() && MinY <= a.GetColor().ThirdCorner().GetY())
            {
                return MaxY >= a.GetColor().ThirdCorner().GetY();
            }

            return false;
        }
    }
}
