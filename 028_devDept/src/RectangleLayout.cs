/*
 * Finds large empty rectangles inside the bounding box of a set of obstacle boxes, using a
 * best-first split search. The first overload derives minimum sizes from cell dimensions and fixes
 * the threshold at 0.15. The second overload gathers non-degenerate item and page bounds as
 * obstacles. Search repeatedly takes the highest-scoring candidate region. If little enough
 * obstacle area overlaps it, the region becomes a result and an obstacle for later candidates.
 * Otherwise it is cut around one obstacle into up to four smaller candidates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class RectangleLayout
{
    public static IReadOnlyList<Box> ComputeLayout(IEnumerable<ItemResult> items, IEnumerable<IPageInfo> pages, int maxResults, int capacity)
    {
        // The minimum sizes are 1.25 times the Percentile.Compute value; a computed width of 8
        // gives minWidth 10. Items is enumerated several times here and in the next overload, so
        // it must be re-enumerable.
        double minWidth = Percentile.Compute(items.SelectMany(item => item.GetCells()).Select(cell => cell.GetBounds().Width())) * 1.25;
        double minHeight = Percentile.Compute(items.SelectMany(item => item.GetCells()).Select(cell => cell.GetBounds().Height())) * 1.25;

        return ComputeLayout(items, pages, minWidth, minHeight, maxResults, 0.15, capacity);
    }

    public static IReadOnlyList<Box> ComputeLayout(IEnumerable<ItemResult> items, IEnumerable<IPageInfo> pages, double minWidth, double minHeight, int maxResults, double threshold, int capacity)
    {
        // Boxes with zero or negative width or height are left out of the obstacle set.
        List<Box> obstacles = items
            .Where(item => item.GetBounds().Width() > 0d && item.GetBounds().Height() > 0d)
            .Select(item => item.GetBounds())
            .ToList();

        if (pages != null && pages.Any())
        {
            obstacles.AddRange(pages
                .Where(page => page.GetNode().Width() > 0d && page.GetNode().Height() > 0d)
                .Select(page => page.GetNode()));
        }

        return ComputeLayout(obstacles, minWidth, minHeight, maxResults, threshold, capacity);
    }

    public static IReadOnlyList<Box> ComputeLayout(IEnumerable<Box> boxes, double minWidth, double minHeight, int maxResults, double threshold, int capacity)
    {
        // Without boxes there is no bounding box to search, and BoundingBox's Min and Max would
        // throw on an empty sequence.
        if (!boxes.Any())
            return Empty2<Box>.Instance();

        // Copying into a set removes duplicate boxes. Search adds results to this set, not to the
        // caller's sequence.
        HashSet<Box> obstacles = new HashSet<Box>(boxes);

        return Search(BoundingBox(obstacles), obstacles, minWidth, minHeight, maxResults, threshold, capacity);
    }

    private static IReadOnlyList<Box> Search(Box bounds, HashSet<Box> obstacles, double minWidth, double minHeight, int maxResults, double threshold, int capacity)
    {
        CandidateQueue queue = new CandidateQueue(capacity);
        queue.Push(new Candidate(bounds, obstacles, threshold));

        HashSet<Box> results = new HashSet<Box>();
        HashSet<Candidate> deferred = new HashSet<Candidate>();

        while (queue.Any())
        {
            // Score is area times height / 4. A 10-wide, 20-high region scores 200 × 5 = 1000, so
            // at equal area, taller regions come out first.
            Candidate candidate = queue.PopMax();
            Box region = candidate.GetRegion();

            if (candidate.IsCovered(candidate.GetNeighbours()))
            {
                // A region inside an already accepted result (edges may coincide) adds nothing and
                // is dropped.
                if (results.Any(result => Encloses(result, region)))
                    continue;

                // A region must share a coordinate line with the outer bounds or touch an earlier
                // result. Otherwise it waits in deferred and is re-queued after each new result.
                if (!SharesSide(bounds, region) && !results.Any(result => Touches(result, region)))
                {
                    deferred.Add(candidate);
                    continue;
                }

                results.Add(region);

                // Results come from a HashSet, so their order is not meant to carry any ranking.
                if (results.Count >= maxResults)
                    return results.ToList();

                obstacles.Add(region);

                // Deferred is never cleared, so its candidates are re-pushed after every result.
                // Pushing a region that is already queued changes nothing, because the sorted set
                // treats equal score and coordinates as one item.
                foreach (Candidate waiting in deferred)
                    queue.Push(waiting);

                // Adding neighbours to queued candidates leaves their order intact, because
                // CompareTo looks only at score and region.
                foreach (Candidate queued in queue)
                {
                    if (Overlaps(region, queued.GetRegion()))
                        queued.AddNeighbour(region);
                }
            }
            else
            {
                Box seed = candidate.PickSeed();

                // The four cuts are the strips beside, below and above the seed, and corner areas
                // overlap between cuts. For region x 0..100 and seed x 40..60, leftCut spans
                // 60..100 and rightCut spans 0..40. Each cut shares an edge with the seed, so the
                // strict Overlaps test drops the seed from every cut's neighbours. A cut is kept
                // only if it is strictly larger than both minimums.
                Box leftCut = new Box(seed.Right(), region.Bottom(), region.Right(), region.Top());
                if (region.Right() > seed.Right() && leftCut.Height() > minHeight && leftCut.Width() > minWidth)
                    queue.Push(new Candidate(leftCut, new HashSet<Box>(candidate.GetNeighbours().Where(box => Overlaps(leftCut, box))), threshold));

                Box rightCut = new Box(region.Left(), region.Bottom(), seed.Left(), region.Top());
                if (region.Left() < seed.Left() && rightCut.Height() > minHeight && rightCut.Width() > minWidth)
                    queue.Push(new Candidate(rightCut, new HashSet<Box>(candidate.GetNeighbours().Where(box => Overlaps(rightCut, box))), threshold));

                Box topCut = new Box(region.Left(), region.Bottom(), region.Right(), seed.Bottom());
                if (region.Bottom() < seed.Bottom() && topCut.Height() > minHeight && topCut.Width() > minWidth)
                    queue.Push(new Candidate(topCut, new HashSet<Box>(candidate.GetNeighbours().Where(box => Overlaps(topCut, box))), threshold));

                Box bottomCut = new Box(region.Left(), seed.Top(), region.Right(), region.Top());
                if (region.Top() > seed.Top() && bottomCut.Height() > minHeight && bottomCut.Width() > minWidth)
                    queue.Push(new Candidate(bottomCut, new HashSet<Box>(candidate.GetNeighbours().Where(box => Overlaps(bottomCut, box))), threshold));
            }
        }

        return results.ToList();
    }

    /// <summary>
    /// True when the boxes meet or overlap and at least one side of one lies on the opposite side
    /// of the other. For example, x ranges 0..10 and 10..20 with overlapping y ranges touch.
    /// </summary>
    private static bool Touches(Box a, Box b)
    {
        if (a.Left() > b.Right() || b.Left() > a.Right() || a.Top() < b.Bottom() || b.Top() < a.Bottom())
            return false;

        return a.Left() == b.Right() || a.Right() == b.Left() || a.Bottom() == b.Top() || a.Top() == b.Bottom();
    }

    private static bool SharesSide(Box a, Box b)
    {
        return b.Bottom() == a.Bottom() || b.Top() == a.Top() || b.Left() == a.Left() || b.Right() == a.Right();
    }

    /// <summary>
    /// Strict comparisons mean boxes that only share an edge do not overlap.
    /// </summary>
    private static bool Overlaps(Box a, Box b)
    {
        return a.Left() < b.Right() && b.Left() < a.Right() && a.Top() > b.Bottom() && b.Top() > a.Bottom();
    }

    private static bool Encloses(Box outer, Box inner)
    {
        return inner.Right() <= outer.Right() && inner.Left() >= outer.Left() && inner.Top() <= outer.Top() && inner.Bottom() >= outer.Bottom();
    }

    private static Box BoundingBox(IEnumerable<Box> boxes)
    {
        return new Box(boxes.Min(box => box.Left()), boxes.Min(box => box.Bottom()), boxes.Max(box => box.Right()), boxes.Max(box => box.Top()));
    }

    private sealed class Candidate : IComparable<Candidate>
    {
        private readonly double score;

        private readonly double threshold;

        private readonly Box region;

        private readonly HashSet<Box> neighbours;

        public Candidate(Box region, HashSet<Box> neighbours, double threshold)
        {
            this.region = region;
            this.score = Score(GetRegion());
            this.neighbours = neighbours;
            this.threshold = threshold;
        }

        public Box GetRegion()
        {
            return region;
        }

        public HashSet<Box> GetNeighbours()
        {
            return neighbours;
        }

        public Box PickSeed()
        {
            Box area = GetRegion();
            double distance;

            // The centre list and ElementAt both follow the same set's enumeration order, so the
            // returned index maps back to the right box.
            int index = MinimumFinder.FindNearest<Coordinate>(
                area.Center(),
                GetNeighbours().Select(box => box.Center()).ToList(),
                point => point,
                point => point,
                MinimumFinder.Distance,
                out distance);

            if (index != -1)
                return GetNeighbours().ElementAt(index);

            // PickSeed runs only when IsCovered was false, which requires at least one neighbour,
            // so First has an element.
            return GetNeighbours().First();
        }

        public bool IsEmpty()
        {
            return GetNeighbours().Count == 0;
        }

        /// <summary>
        /// Returns false as soon as a neighbour does not intersect the region or one overlap
        /// exceeds threshold times the smaller area. With threshold 0.15, region area 1000 and
        /// neighbour area 100, an overlap above 15 fails, and the summed overlaps must stay below
        /// 150.
        /// </summary>
        public bool IsCovered(IEnumerable<Box> boxes)
        {
            if (IsEmpty())
                return true;

            double covered = 0d;

            foreach (Box box in boxes)
            {
                Box? overlap = Geometry2.Intersection(GetRegion(), box);

                if (!overlap.HasValue)
                    return false;

                double limit = Limit(box, GetRegion(), threshold);

                if (overlap.Value.Area() > limit)
                    return false;

                covered += overlap.Value.Area();
            }

            return covered < GetRegion().Area() * threshold;
        }

        public override string ToString()
        {
            return StringResolver.GetString(-436598694) + score.ToString(StringResolver.GetString(-436598715)) + StringResolver.GetString(-436598706) + GetNeighbours().Count.ToString() + StringResolver.GetString(-436497321) + GetRegion().ToString();
        }

        public void AddNeighbour(Box box)
        {
            GetNeighbours().Add(box);
        }

        /// <summary>
        /// Neighbours are ignored here, so candidates with the same region and score collapse into
        /// one entry in the queue.
        /// </summary>
        public int CompareTo(Candidate other)
        {
            int result = score.CompareTo(other.score);
            if (result == 0)
                result = GetRegion().Left().CompareTo(other.GetRegion().Left());
            if (result == 0)
                result = GetRegion().Bottom().CompareTo(other.GetRegion().Bottom());
            if (result == 0)
                result = GetRegion().Right().CompareTo(other.GetRegion().Right());
            if (result == 0)
                result = GetRegion().Top().CompareTo(other.GetRegion().Top());
            return result;
        }

        /// <summary>
        /// Neighbour sets are compared by reference, so deferred keeps one entry per candidate
        /// object's set rather than per region.
        /// </summary>
        public override bool Equals(object obj)
        {
            Candidate other = obj as Candidate;

            if (other == null)
                return false;

            return GetRegion().Left() == other.GetRegion().Left()
                && GetRegion().Right() == other.GetRegion().Right()
                && GetRegion().Top() == other.GetRegion().Top()
                && GetRegion().Bottom() == other.GetRegion().Bottom()
                && ReferenceEquals(GetNeighbours(), other.GetNeighbours());
        }

        public override int GetHashCode()
        {
            return (GetRegion().Left(), GetRegion().Right(), GetRegion().Top(), GetRegion().Bottom(), GetNeighbours()).GetHashCode();
        }

        private static double Limit(Box a, Box b, double factor)
        {
            return Math.Min(a.Area(), b.Area()) * factor;
        }

        private static double Score(Box box)
        {
            return box.Area() * (box.Height() / 4d);
        }
    }

    /// <summary>
    /// Sorted by score, then by region coordinates, so distinct regions with equal scores are
    /// all kept.
    /// </summary>
    private sealed class CandidateQueue : SortedSet<Candidate>
    {
        private readonly int capacity;

        public CandidateQueue(int capacity)
        {
            this.capacity = capacity;
        }

        public Candidate PopMax()
        {
            Candidate top = Max;
            Remove(top);
            return top;
        }

        public void Push(Candidate candidate)
        {
            // The lowest candidate is dropped only once Count exceeds capacity, so the queue can
            // reach capacity + 1 items. A capacity of zero or less leaves the queue unbounded.
            if (capacity > 0 && Count > capacity)
                Remove(Min);

            Add(candidate);
        }
    }
}
