/*
 * Turns a list of points and index-pair lines into a visiting order of point indices.
 * OptimizeIndexOrder wraps each point that no line touches in a PointNode and each line in a
 * SegmentNode, orders them greedily by nearest neighbour through NodeSequence, and links them into
 * a closed cycle of Link objects. For at most 150 points it then repeats a parallel 2-opt search
 * on Tour until a pass gains no more than the given percentage. That search works on cloned links,
 * so the current tour stays intact. The final cycle is read from its head into the index array,
 * with two indices per segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed partial class TourOptimizer
{
    public TourOptimizer()
    {
    }
    /// <summary>
    /// Sets each link's next to the one after it in enumeration order. With closeCycle the last
    /// link points back to the first, which needs at least one link. Callers that pass a lazy
    /// sequence, such as Reversed, rely on it yielding the same Link objects when read again.
    /// </summary>
    private static void ChainLinks(IEnumerable<Link> links, bool closeCycle)
    {
        Link previous = null;
        Link first = null;

        foreach (Link link in links)
        {
            if (first == null)
            {
                first = link;
            }

            if (previous != null)
            {
                previous.SetNext(link);
            }

            previous = link;
        }

        if (closeCycle)
        {
            previous.SetNext(first);
        }
    }

    /// <summary>
    /// Returns the item with the smallest key, seeded with the first item. A later item wins on
    /// ties (&lt;= 0), so keys 3, 1, 1 give the second 1. An empty sequence yields default(T)
    /// through DefaultIfEmpty.
    /// </summary>
    private static T SelectMinimum<T, TComparable>(IEnumerable<T> items, Func<T, TComparable> selector) where TComparable : IComparable<TComparable>
    {
        Func<T, TComparable> key = selector;
        return System.Linq.Enumerable.Aggregate(items.DefaultIfEmpty(), (best, item) => key(item).CompareTo(key(best)) <= 0 ? item : best);
    }

    /// <summary>
    /// Wraps the links in a NodeSequence created in state -2, so the first GetEnumerator call on
    /// this thread reuses that object. Enumerating it yields the links in nearest-neighbour order.
    /// </summary>
    private static IEnumerable<Link> SequenceLinks(IEnumerable<Link> links)
    {
        NodeSequence sequence = new NodeSequence(-2);
        sequence.sourceParameter = links;
        return sequence;
    }

    /// <summary>
    /// Returns point indices in tour order: a free point contributes its index and a line
    /// contributes V1 then V2. minImprovement is a percentage, and a 2-opt step is kept only if it
    /// shortens the tour by more than that.
    /// </summary>
    public static int[] OptimizeIndexOrder<T>(IList<T> points, IList<IndexLine> lines, double minImprovement) where T : Point2D
    {
        TourBuildContext<T> context = new TourBuildContext<T>();
        context.Lines = lines;
        context.Points = points;
        // A point becomes a PointNode only if its list position appears in no line as V1 or V2.
        // For lines (0,1) and (2,3) over points 0..4, only point 4 does. Lines are appended after
        // these points, each as one SegmentNode.
        System.Collections.Generic.List<Link> links = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(context.Points, context.IsUnconnected), context.ToNode));
        links.AddRange(System.Linq.Enumerable.Select(context.Lines, context.ToSegmentNode));
        double length;
        Tour tour;
        // The nearest-neighbour order is materialized once, so the same Link objects are chained
        // into a cycle and handed to Tour, whose head is the first link.
        System.Collections.Generic.List<Link> sequence = System.Linq.Enumerable.ToList(SequenceLinks(links));
        ChainLinks(sequence, true);
        tour = new Tour(sequence);
        System.Collections.Generic.List<int> indices;
        double improvement = -1;
        length = tour.GetLength();
        // Optimization runs only for 150 points or fewer; larger inputs keep the greedy order.
        while (context.Points.Count <= 150d)
        {
            double newLength;
            // When no 2-opt move is shorter, the search returns the current tour with newLength
            // equal to length, and the check below ends the loop.
            Tour candidate = tour.FindBetterTour(length, out newLength);
            if (candidate == null)
            {
                break;
            }

            // Gain as a percentage of the current length. Going from 200 to 190 gives 5; with
            // minImprovement 5 the loop stops and the 190 tour is not taken.
            improvement = (length - newLength) / length * 100d;
            if (newLength >= length || improvement <= minImprovement)
            {
                break;
            }

            tour = candidate;
            length = newLength;
        }

        // Walks the final cycle from its head. The capacity is the link count, though each segment
        // adds a second index.
        indices = new System.Collections.Generic.List<int>(sequence.Count);
        foreach (Link link in tour.GetHead().EnumerateCycle())
        {
            indices.Add(link.Node.Index);
            SegmentNode segment = link.Node as SegmentNode;
            if (segment != null)
            {
                // ToSegmentNode stores V1 as the node's Index and V2 as LineIndex, so a segment
                // emits its endpoint indices in line order.
                indices.Add(segment.LineIndex);
            }
        }

        return indices.ToArray();
    }

    /// <summary>
    /// Tour node for a single point; distances to and from it both use that point.
    /// </summary>
    private sealed class PointNode : TourNode
    {
        private Point2D point;
        public PointNode(Point2D point, int index) : base(index)
        {
            SetPoint(point);
        }
        public Point2D GetPoint()
        {
            return point;
        }
        private void SetPoint(Point2D value)
        {
            point = value;
        }
        public override string ToString()
        {
            return Index.ToString();
        }
    }

    private sealed class TourBuildContext<T0> where T0 : Point2D
    {
        public System.Collections.Generic.IList<IndexLine> Lines;
        public System.Collections.Generic.IList<T0> Points;
        public TourBuildContext()
        {
        }
        /// <summary>
        /// Called with each point's list position and checks every line against it. With no lines,
        /// every point counts as unconnected.
        /// </summary>
        internal bool IsUnconnected(T0 point, int index)
        {
            LineFilter<T0> filter = new LineFilter<T0>();
            filter.Index = index;
            return System.Linq.Enumerable.All(Lines, filter.DoesNotTouch);
        }
        /// <summary>
        /// IndexOf returns the first matching entry, so a point present twice gets the earlier
        /// index for both of its nodes.
        /// </summary>
        internal Link ToNode(T0 point)
        {
            return new Link(new PointNode(point, Points.IndexOf(point)));
        }
        internal Link ToSegmentNode(IndexLine line, int index)
        {
            // The start point is Points[V1] and the end point is Points[V2], which fixes the
            // direction in which the segment is travelled.
            return new Link(new SegmentNode(Points[line.V1], Points[line.V2], line.V1, line.V2));
        }
    }

    /// <summary>
    /// A closed cycle of links identified by its head. Length, enumeration and the 2-opt search all
    /// walk around the cycle from the head.
    /// </summary>
    private sealed class Tour
    {
        private Link head;
        public Tour(IEnumerable<Link> links)
        {
            SetHead(System.Linq.Enumerable.First(links));
        }
        public Link GetHead()
        {
            return head;
        }
        public void SetHead(Link value)
        {
            head = value;
        }
        /// <summary>
        /// Runs TrySwap for every link in parallel against one shared TwoOptSearch seeded with this
        /// tour and its length. The result is therefore this tour unless some move is strictly
        /// shorter.
        /// </summary>
        public Tour FindBetterTour(double currentLength, out double bestLength)
        {
            Tour.TwoOptSearch search = new Tour.TwoOptSearch();
            search.Source = this;
            search.BestLength = currentLength;
            search.Best = this;
            System.Threading.Tasks.Parallel.ForEach(EnumerateLinks(), search.TrySwap);
            bestLength = search.BestLength;
            return search.Best;
        }
        /// <summary>
        /// Builds a copy that runs the cycle backwards. Its length differs from the original
        /// because segments are measured from their end point to the next node's start.
        /// </summary>
        private Tour Reversed()
        {
            // Enumerable.Reverse is lazy, but every pass reads the same cloned list, so ChainLinks
            // and the Tour constructor see the same Link objects. The new head is the clone of the
            // former last link.
            IEnumerable<Link> links = CloneLinks().Reverse();
            ChainLinks(links, true);
            return new Tour(links);
        }
        /// <summary>
        /// Performs a 2-opt move on a clone. The edges first→afterFirst and second→stop become
        /// first→second and afterFirst→stop, and the links between them are reversed. For the cycle
        /// A B C D E with first A and second D, the result is A D C B E.
        /// </summary>
        private Tour Reconnect(TourNode first, TourNode second)
        {
            Tour.StopFilter filter = new Tour.StopFilter();
            Link firstLink = null;
            Link secondLink = null;
            IList<Link> links = CloneLinks();
            // Clones carry no next pointer, so they are chained in list order, which is cycle
            // order from the head.
            ChainLinks(links, true);
            // Clones share their nodes with the source, so matching by node reference finds the
            // clones of the requested nodes.
            foreach (Link link in links)
            {
                if (link.Node == first)
                {
                    firstLink = link;
                }

                if (link.Node == second)
                {
                    secondLink = link;
                }
            }

            Link afterFirst = firstLink.GetNext();
            filter.Stop = secondLink.GetNext();
            // Reverse buffers the whole run from afterFirst to second before chaining starts, so
            // rewriting next pointers cannot disturb the walk along the cycle.
            ChainLinks(System.Linq.Enumerable.Reverse(System.Linq.Enumerable.TakeWhile(afterFirst.EnumerateCycle(), filter.IsBeforeStop)), false);
            afterFirst.SetNext(filter.Stop);
            firstLink.SetNext(secondLink);
            // The list order is unchanged, so the new tour keeps the clone of the old head as its
            // head.
            return new Tour(links);
        }
        /// <summary>
        /// Copies the links in cycle order from the head. The clones share nodes but have no next,
        /// so callers must chain them.
        /// </summary>
        private IList<Link> CloneLinks()
        {
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(EnumerateLinks(), (Link link) => link.Clone()));
        }
        public double GetLength()
        {
            // Sums the distance from each link to its next, including the edge from the last link
            // back to the head. The accumulator delegate is created on first use and kept in a
            // static field.
            return System.Linq.Enumerable.Aggregate(EnumerateLinks(), 0d, Tour.LengthAccumulator.CachedAccumulator ?? (Tour.LengthAccumulator.CachedAccumulator = new Func<double, Link, double>(Tour.LengthAccumulator.Instance.AddLinkLength)));
        }
        private IEnumerable<Link> EnumerateLinks()
        {
            return GetHead().EnumerateCycle();
        }
        public override string ToString()
        {
            string nodes = string.Join(StringLookup.GetString(1159908854), System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(EnumerateLinks(), (Link link) => link.ToString())));
            return string.Format(StringLookup.GetString(1159908367), GetLength(), nodes);
        }
        [Serializable]
        internal sealed class LengthAccumulator
        {
            public static Func<double, Link, double> CachedAccumulator;
            public static readonly LengthAccumulator Instance = new LengthAccumulator();
            public LengthAccumulator()
            {
            }
            internal double AddLinkLength(double total, Link link)
            {
                return total + Link.LinkDistance(link, link.GetNext());
            }
        }
        internal sealed class StopFilter
        {
            public Link Stop;
            public StopFilter()
            {
            }
            internal bool IsBeforeStop(Link link)
            {
                // Uses reference comparison, because Link overrides Equals but not ==.
                return !(link == Stop);
            }
        }
        /// <summary>
        /// Shared state of one parallel 2-opt pass. Source is only read; Best and BestLength are
        /// written under syncRoot.
        /// </summary>
        internal sealed class TwoOptSearch
        {
            private readonly object syncRoot = new object();
            public Tour Source;
            public Tour Best;
            public double BestLength;
            public TwoOptSearch()
            {
            }
            internal void TrySwap(Link link)
            {
                // The link just before the head is skipped, since no later link is left to pair
                // with it.
                if (link.GetNext() != Source.GetHead())
                {
                    // Pairs start two links ahead, so the two swapped edges never share a node.
                    // Stopping before the head means each pair is tried only from its earlier
                    // link.
                    Link other = link.GetNext().GetNext();
                    Tour bestCandidate = null;
                    double bestCandidateLength = -1.0d;
                    for (; other != Source.GetHead(); other = other.GetNext())
                    {
                        Tour swapped = Source.Reconnect(link.Node, other.Node);
                        // Both directions are measured because segment distances depend on the
                        // direction of travel.
                        Tour reversed = swapped.Reversed();
                        double swappedLength = swapped.GetLength();
                        double reversedLength = reversed.GetLength();
                        // The first candidate is always taken; after that only a strictly shorter
                        // one replaces it.
                        if (bestCandidate == null || swappedLength < bestCandidateLength)
                        {
                            bestCandidateLength = swappedLength;
                            bestCandidate = swapped;
                        }

                        if (reversedLength < bestCandidateLength)
                        {
                            bestCandidateLength = reversedLength;
                            bestCandidate = reversed;
                        }
                    }

                    // This link's best is compared with the shared best under the lock. On equal
                    // lengths, the tour that arrived first stays.
                    lock (syncRoot)
                    {
                        if (bestCandidate != null && bestCandidateLength < BestLength)
                        {
                            BestLength = bestCandidateLength;
                            Best = bestCandidate;
                        }
                    }
                }
            }
        }
    }

    private abstract class TourNode
    {
        public readonly int Index;
        protected TourNode(int index)
        {
            Index = index;
        }
        /// <summary>
        /// Measures from the end of the from node to the start of the to node. A point is its own
        /// start and end, while a segment starts at its start point and ends at its end point. A
        /// real distance is never -1, so -1 marks a pair that is neither point nor segment, and
        /// that case throws.
        /// </summary>
        public static double DistanceBetween(TourNode from, TourNode to)
        {
            double distance = -1d;
            PointNode fromPoint = from as PointNode;

            if (fromPoint != null)
            {
                PointNode toPoint = to as PointNode;
                if (toPoint != null)
                {
                    distance = fromPoint.GetPoint().DistanceTo(toPoint.GetPoint());
                }
                else
                {
                    SegmentNode toSegment = to as SegmentNode;
                    if (toSegment != null)
                    {
                        distance = fromPoint.GetPoint().DistanceTo(toSegment.GetStartPoint());
                    }
                }
            }
            else
            {
                SegmentNode fromSegment = from as SegmentNode;
                if (fromSegment != null)
                {
                    SegmentNode toSegment = to as SegmentNode;
                    if (toSegment != null)
                    {
                        distance = fromSegment.GetEndPoint().DistanceTo(toSegment.GetStartPoint());
                    }
                    else
                    {
                        PointNode toPoint = to as PointNode;
                        if (toPoint != null)
                        {
                            distance = fromSegment.GetEndPoint().DistanceTo(toPoint.GetPoint());
                        }
                    }
                }
            }

            if (distance == -1d)
            {
                throw new Exception(StringLookup.GetString(1159908776));
            }

            return distance;
        }
    }

    private sealed class SegmentNode : TourNode
    {
        /// <summary>
        /// Receives the fourth constructor argument; ToSegmentNode passes line.V2 here.
        /// </summary>
        public readonly int LineIndex;
        private Point2D startPoint;
        private Point2D endPoint;
        public SegmentNode(Point2D start, Point2D end, int index, int lineIndex) : base(index)
        {
            SetStartPoint(start);
            SetEndPoint(end);
            LineIndex = lineIndex;
        }
        public Point2D GetStartPoint()
        {
            return startPoint;
        }
        private void SetStartPoint(Point2D value)
        {
            startPoint = value;
        }
        public Point2D GetEndPoint()
        {
            return endPoint;
        }
        private void SetEndPoint(Point2D value)
        {
            endPoint = value;
        }
        public override string ToString()
        {
            return string.Format(StringLookup.GetString(1159908837), Index, LineIndex);
        }
    }

    private sealed partial class NodeSequence : IEnumerable<Link>, System.Collections.IEnumerable, System.Collections.Generic.IEnumerator<Link>, System.IDisposable, System.Collections.IEnumerator
    {
        /// <summary>
        /// -2 before the first GetEnumerator call, 0 ready to start, 1 after a link has been
        /// yielded, and -1 while moving or after the end.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int state;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Link current;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int initialThreadId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Collections.Generic.IEnumerable<Link> source;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.Collections.Generic.IEnumerable<Link> sourceParameter;
        /// <summary>
        /// Holds the last yielded link as the origin for nearest-neighbour distances.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DistanceProbe probe;
        /// <summary>
        /// Links not yet yielded; each step removes the current link.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private System.Collections.Generic.List<Link> remaining;
        [System.Diagnostics.DebuggerHidden]
        public NodeSequence(int state)
        {
            this.state = state;
            // Records the creating thread, so GetEnumerator reuses this instance only on that
            // thread.
            initialThreadId = Environment.CurrentManagedThreadId;
        }
        [System.Diagnostics.DebuggerHidden]
        void System.IDisposable.Dispose()
        {
            probe = null;
            remaining = null;
            state = -2;
        }
        Link System.Collections.Generic.IEnumerator<Link>.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return current;
            }
        }
        /// <summary>
        /// Yields the first link, then each time the remaining link nearest to the one yielded
        /// before it.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    state = -1;
                    // The source is copied, so removing yielded links does not change the caller's
                    // list.
                    remaining = System.Linq.Enumerable.ToList(source);
                    if (remaining.Count == 0)
                    {
                        return false;
                    }
                    probe = new DistanceProbe();
                    current = remaining[0];
                    break;
                case 1:
                    state = -1;
                    if (remaining.Count == 0)
                    {
                        return false;
                    }
                    // Picks the link nearest the previous one, measured from its end to the
                    // candidate's start. Among equal distances, the later entry in remaining wins.
                    current = SelectMinimum(remaining, probe.DistanceToOrigin);
                    break;
                default:
                    return false;
            }
            // Remove relies on Link.Equals, which compares nodes by reference, and removes the
            // first link holding the current node.
            remaining.Remove(current);
            probe.Origin = current;
            state = 1;
            return true;
        }
        [System.Diagnostics.DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }
        object System.Collections.IEnumerator.Current
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return current;
            }
        }
        [System.Diagnostics.DebuggerHidden]
        System.Collections.Generic.IEnumerator<Link> System.Collections.Generic.IEnumerable<Link>.GetEnumerator()
        {
            TourOptimizer.NodeSequence enumerator;
            // Only the first request on the creating thread reuses this object. Any other request
            // gets a fresh enumerator in state 0, so separate enumerations do not share remaining.
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                enumerator = this;
            }
            else
            {
                enumerator = new NodeSequence(0);
            }

            enumerator.source = sourceParameter;
            return enumerator;
        }
        [System.Diagnostics.DebuggerHidden]
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<Link>)this).GetEnumerator();
        }
    }

    private sealed class DistanceProbe
    {
        public Link Origin;
        public DistanceProbe()
        {
        }
        internal double DistanceToOrigin(Link link)
        {
            return Link.LinkDistance(Origin, link);
        }
    }

    /// <summary>
    /// A node plus a mutable next pointer. Tours are built by chaining links, and clones share the
    /// node.
    /// </summary>
    private sealed class Link
    {
        public TourNode Node;
        private Link next;
        public Link(TourNode node)
        {
            Node = node;
        }
        public Link GetNext()
        {
            return next;
        }
        public void SetNext(Link value)
        {
            next = value;
        }
        public Link Clone()
        {
            // Copies only the node; the clone's next is unset until it is chained.
            return new Link(Node);
        }
        public static double LinkDistance(Link from, Link to)
        {
            return TourNode.DistanceBetween(from.Node, to.Node);
        }
        /// <summary>
        /// Yields this link, then follows next until it returns here, so the links must already
        /// form a closed cycle.
        /// </summary>
        public IEnumerable<Link> EnumerateCycle()
        {
            Link start = this;
            Link link = start;
            do
            {
                yield return link;
                link = link.GetNext();
            } while (link != start);
        }
        public override bool Equals(object obj)
        {
            return Node == ((Link)obj).Node;
        }
        public override string ToString()
        {
            return Node.ToString();
        }
    }

    private sealed class LineFilter<T0> where T0 : Point2D
    {
        public int Index;
        public LineFilter()
        {
        }
        internal bool DoesNotTouch(IndexLine line)
        {
            // True when the line uses Index as neither endpoint.
            return line.V1 != Index && !(line.V2 == Index);
        }
    }
}
