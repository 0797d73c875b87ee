/*
 * Orders a mix of loose points and line segments into one closed route that cuts the travel
 * between them, and returns the point indices in visiting order. OptimizeOrder wraps each loose
 * point and each line in a ChainNode, puts them in a greedy nearest-neighbour order and links them
 * into a ring. It then asks Route.TrySwap again and again for a shorter cloned ring until the gain
 * gets too small. Distances run from where one item is left to where the next is entered, so each
 * edge is always walked from start to end. The file also holds a list resize extension, a boolean
 * holder and a Sketch constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using devDept.Geometry;

internal sealed partial class PathOptimizer
{
    /// <summary>
    /// Points each node at the one after it in enumeration order; with closeLoop the last node
    /// points back to the first, which takes at least one node.
    /// </summary>
    private static void LinkNodes(IEnumerable<PathOptimizer.ChainNode> nodes, bool closeLoop)
    {
        PathOptimizer.ChainNode previous = null;
        PathOptimizer.ChainNode first = null;
        foreach (PathOptimizer.ChainNode node in nodes)
        {
            if (first == null)
                first = node;
            if (previous != null)
                previous.SetNext(node);
            previous = node;
        }
        if (!closeLoop)
            return;
        previous.SetNext(first);
    }

    /// <summary>
    /// Returns the item with the smallest key; on ties the later item wins because the candidate
    /// replaces the accumulator unless its key is strictly greater. An empty sequence yields
    /// default(T) without calling keySelector.
    /// </summary>
    private static T FindMinimum<T, TComparable>(
      IEnumerable<T> items,
      Func<T, TComparable> keySelector)
      where TComparable : IComparable<TComparable>
    {
        Func<T, TComparable> func = keySelector;
        return Enumerable.Aggregate<T>(Enumerable.DefaultIfEmpty<T>(items), (Func<T, T, T>)((T accum, T candidate) =>
        {
            if (func(candidate).CompareTo(func(accum)) > 0)
                return accum;
            return candidate;
        }));
    }

    public static int[] OptimizeOrder<T>(
      IList<T> points,
      IList<IndexLine> lines,
      double minImprovement)
      where T : Point2D
    {
        // Only points that no line uses as V1 or V2 become standalone nodes, since line endpoints
        // are visited through their EdgeItem.
        List<PathOptimizer.ChainNode> nodes = points
            .Where((point, index) => lines.All(line => line.V1 != index && line.V2 != index))
            .Select(point => new PathOptimizer.ChainNode(new PathOptimizer.PointItem(point, points.IndexOf(point))))
            .ToList();
        nodes.AddRange(lines.Select(line => new PathOptimizer.ChainNode(new PathOptimizer.EdgeItem(points[line.V1], points[line.V2], line.V1, line.V2))));
        List<PathOptimizer.ChainNode> list = PathOptimizer.NearestNeighborOrder(nodes).ToList();
        // The greedy order is closed into a ring so Route.Length includes the trip from the last
        // item back to the first.
        PathOptimizer.LinkNodes(list, true);
        PathOptimizer.Route route = new PathOptimizer.Route(list);
        double length = route.Length();
        // Swap refinement runs only for at most 150 input points; larger inputs keep the greedy
        // order.
        while ((double)points.Count <= 150.0)
        {
            double newLength;
            PathOptimizer.Route candidate = route.TrySwap(length, out newLength);
            if (candidate == null)
                break;
            // Gain as a percentage of the current length: from 200 to 190 is 5, so with
            // minImprovement 5 the loop stops and keeps the 200 route.
            double improvement = (length - newLength) / length * 100.0;
            if (newLength >= length || improvement <= minImprovement)
                break;
            route = candidate;
            length = newLength;
        }
        List<int> intList = new List<int>(list.Count);
        // The final ring comes from route, not list, because each accepted candidate is built from
        // cloned nodes.
        foreach (PathOptimizer.ChainNode node in route.Head().Cycle())
        {
            intList.Add(node.Item.Index);
            // An edge gives its start index above and its end index here, so both endpoints appear
            // in order.
            if (node.Item is PathOptimizer.EdgeItem edge)
                intList.Add(edge.EndIndex);
        }
        return intList.ToArray();
    }

    private sealed class ChainNode
    {
        public PathOptimizer.RouteItem Item;
        private PathOptimizer.ChainNode next;

        public ChainNode(PathOptimizer.RouteItem item)
        {
            this.Item = item;
        }

        public PathOptimizer.ChainNode Next()
        {
            return this.next;
        }

        public void SetNext(PathOptimizer.ChainNode node)
        {
            this.next = node;
        }

        /// <summary>
        /// Copies only Item; the clone has no successor until the caller links it again.
        /// </summary>
        public PathOptimizer.ChainNode Clone()
        {
            return new PathOptimizer.ChainNode(this.Item);
        }

        public static double Distance(PathOptimizer.ChainNode a, PathOptimizer.ChainNode b)
        {
            return PathOptimizer.RouteItem.Distance(a.Item, b.Item);
        }

        /// <summary>
        /// Walks the ring from this node until it returns here, so the nodes must already be linked
        /// in a closed loop.
        /// </summary>
        public IEnumerable<PathOptimizer.ChainNode> Cycle()
        {
            PathOptimizer.ChainNode current = this;
            do
            {
                yield return current;
                current = current.Next();
            }
            while (current != this);
        }

        public override bool Equals(object obj)
        {
            return this.Item == ((PathOptimizer.ChainNode)obj).Item;
        }

        public override string ToString()
        {
            return this.Item.ToString();
        }
    }

    private abstract class RouteItem
    {
        public readonly int Index;

        protected RouteItem(int index)
        {
            this.Index = index;
        }

        /// <summary>
        /// Measures from a's exit (its point, or an edge's End) to b's entry (its point, or an
        /// edge's Start). Example: edge (0,0)-(10,0) then point (10,5) gives 5. The result is
        /// direction-dependent, which is why reversed routes can differ in length.
        /// </summary>
        public static double Distance(PathOptimizer.RouteItem a, PathOptimizer.RouteItem b)
        {
            double num = -1.0;
            if (a is PathOptimizer.PointItem point1)
            {
                switch (b)
                {
                    case PathOptimizer.PointItem point2:
                        num = point1.Point().DistanceTo(point2.Point());
                        break;
                    case PathOptimizer.EdgeItem edge:
                        num = point1.Point().DistanceTo(edge.Start());
                        break;
                }
            }
            else if (a is PathOptimizer.EdgeItem edge1)
            {
                switch (b)
                {
                    case PathOptimizer.EdgeItem edge2:
                        num = edge1.End().DistanceTo(edge2.Start());
                        break;
                    case PathOptimizer.PointItem point:
                        num = edge1.End().DistanceTo(point.Point());
                        break;
                }
            }
            // -1 stays only when either item is neither a PointItem nor an EdgeItem.
            if (num == -1.0)
                throw new Exception(StringResources.GetString(922908468));
            return num;
        }
    }

    private sealed class Route
    {
        private PathOptimizer.ChainNode head;

        public Route(IEnumerable<PathOptimizer.ChainNode> nodes)
        {
            this.SetHead(Enumerable.First<PathOptimizer.ChainNode>(nodes));
        }

        public PathOptimizer.ChainNode Head()
        {
            return this.head;
        }

        public void SetHead(PathOptimizer.ChainNode node)
        {
            this.head = node;
        }

        /// <summary>
        /// For each node, in parallel, tries reversing every segment that starts after it and ends
        /// before the head, and also the whole ring reversed. Each node keeps its shortest
        /// candidate, and under the lock only one strictly shorter than currentLength replaces the
        /// best. With no gain it returns this and currentLength.
        /// </summary>
        public PathOptimizer.Route TrySwap(double currentLength, out double bestLength)
        {
            PathOptimizer.Route best = this;
            double shortest = currentLength;
            object sync = new object();
            Parallel.ForEach<PathOptimizer.ChainNode>(this.Nodes(), node =>
            {
                // The node just before the head has no segment left that would not wrap past the
                // head.
                if (node.Next() == this.Head())
                    return;
                PathOptimizer.Route candidate = null;
                double candidateLength = -1.0;
                // Starting two steps ahead skips segments of a single node, whose reversal changes
                // nothing.
                for (PathOptimizer.ChainNode other = node.Next().Next(); other != this.Head(); other = other.Next())
                {
                    PathOptimizer.Route swapped = this.SwapSegment(node.Item, other.Item);
                    // The fully reversed ring is measured too, because directional edge distances
                    // make it a different length.
                    PathOptimizer.Route reversed = swapped.Reversed();
                    double swappedLength = swapped.Length();
                    double reversedLength = reversed.Length();
                    if (candidate == null || swappedLength < candidateLength)
                    {
                        candidateLength = swappedLength;
                        candidate = swapped;
                    }
                    if (reversedLength < candidateLength)
                    {
                        candidateLength = reversedLength;
                        candidate = reversed;
                    }
                }
                // Candidates come from concurrent iterations, so the shared best and shortest are
                // only read and written under sync.
                lock (sync)
                {
                    if (candidate != null && candidateLength < shortest)
                    {
                        shortest = candidateLength;
                        best = candidate;
                    }
                }
            });
            bestLength = shortest;
            return best;
        }

        private PathOptimizer.Route Reversed()
        {
            // Reverses the visiting order on fresh clones, so A→B→C becomes C→B→A with head C, and
            // this route stays untouched.
            IEnumerable<PathOptimizer.ChainNode> nodes = Enumerable.Reverse<PathOptimizer.ChainNode>(this.CloneNodes());
            PathOptimizer.LinkNodes(nodes, true);
            return new PathOptimizer.Route(nodes);
        }

        private PathOptimizer.Route SwapSegment(PathOptimizer.RouteItem first, PathOptimizer.RouteItem second)
        {
            PathOptimizer.ChainNode firstNode = null;
            PathOptimizer.ChainNode secondNode = null;
            // Works on clones linked in the same order, so the parallel callers never change the
            // shared ring.
            IList<PathOptimizer.ChainNode> nodes = this.CloneNodes();
            PathOptimizer.LinkNodes(nodes, true);
            foreach (PathOptimizer.ChainNode node in nodes)
            {
                // Items are shared between a node and its clone, so a reference match finds the
                // clone standing for each original.
                if (node.Item == first)
                    firstNode = node;
                if (node.Item == second)
                    secondNode = node;
            }
            PathOptimizer.ChainNode segmentStart = firstNode.Next();
            PathOptimizer.ChainNode stopNode = secondNode.Next();
            // Reverses the run from firstNode.Next through secondNode by pointing each node at the
            // one before it. Example: A B C D E with first A and second D becomes A D C B E after
            // the next two lines.
            PathOptimizer.LinkNodes(Enumerable.Reverse<PathOptimizer.ChainNode>(segmentStart.Cycle().TakeWhile(node => node != stopNode)), false);
            // The old segment start is now its tail and must lead to the node that followed
            // secondNode.
            segmentStart.SetNext(stopNode);
            firstNode.SetNext(secondNode);
            return new PathOptimizer.Route(nodes);
        }

        private IList<PathOptimizer.ChainNode> CloneNodes()
        {
            return this.Nodes().Select(node => node.Clone()).ToList();
        }

        /// <summary>
        /// Sums the directional distance from each node to its successor around the whole ring,
        /// closing step included.
        /// </summary>
        public double Length()
        {
            return this.Nodes().Aggregate(0.0, (sum, node) => sum + PathOptimizer.ChainNode.Distance(node, node.Next()));
        }

        private IEnumerable<PathOptimizer.ChainNode> Nodes()
        {
            return this.Head().Cycle();
        }

        public override string ToString()
        {
            string path = string.Join(StringResources.GetString(922908390), this.Nodes().Select(node => node.ToString()).ToArray());
            return $"{StringResources.GetString(922908381)}{this.Length()}{StringResources.GetString(922908368)}{path}";
        }
    }

    private sealed class EdgeItem : PathOptimizer.RouteItem
    {
        public readonly int EndIndex;
        private Point2D start;
        private Point2D end;

        public EdgeItem(Point2D startPoint, Point2D endPoint, int startIndex, int endIndex)
          : base(startIndex)
        {
            this.SetStart(startPoint);
            this.SetEnd(endPoint);
            this.EndIndex = endIndex;
        }

        public Point2D Start()
        {
            return this.start;
        }

        private void SetStart(Point2D point)
        {
            this.start = point;
        }

        public Point2D End()
        {
            return this.end;
        }

        private void SetEnd(Point2D point)
        {
            this.end = point;
        }

        public override string ToString()
        {
            return $"{StringResources.GetString(923163388)}{this.Index}{StringResources.GetString(922908399)}{this.EndIndex}{StringResources.GetString(923163380)}";
        }
    }

    private sealed class PointItem : PathOptimizer.RouteItem
    {
        private Point2D point;

        public PointItem(Point2D point, int index)
          : base(index)
        {
            this.SetPoint(point);
        }

        public Point2D Point()
        {
            return this.point;
        }

        private void SetPoint(Point2D value)
        {
            this.point = value;
        }

        public override string ToString()
        {
            return this.Index.ToString();
        }
    }
}

internal sealed class SettingsLoader
{
}

internal static class ListResizeExtensions
{
    /// <summary>
    /// Shrinking drops the tail; growing appends copies of value; an equal size does nothing. A
    /// negative size reaches RemoveRange, which throws.
    /// </summary>
    public static void Resize<T>(this List<T> list, int size, T value)
    {
        int count = list.Count;
        if (size < count)
        {
            list.RemoveRange(size, count - size);
        }
        else
        {
            if (size <= count)
                return;
            // Capacity is set to exactly size before the append.
            if (size > list.Capacity)
                list.Capacity = size;
            list.AddRange(Enumerable.Repeat<T>(value, size - count));
        }
    }

    /// <summary>
    /// One T is created and every added slot gets that same value, so for a class type all new
    /// slots share a single instance.
    /// </summary>
    public static void Resize<T>(this List<T> list, int size) where T : new()
    {
        list.Resize<T>(size, new T());
    }
}

internal sealed class FlagState
{
    private bool enabled;

    public bool GetEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool value)
    {
        this.enabled = value;
    }
}

internal sealed class Sketch : LayoutBase
{
    public Sketch()
    {
    }

    /// <summary>
    /// With misuraX 40 and misuraY 10, jcq receives 20, 10 and 0, and hky is set to 10.
    /// </summary>
    public Sketch(double misuraX, double misuraY)
    {
        Cutter cutter = new Cylinder(misuraX, misuraY);
        this.jcq(cutter, misuraX / 2.0, misuraY, 0.0);
        this.hky = misuraY;
    }
}
