/*
 * Builds a two-dimensional k-d tree over items placed by a caller-supplied position function and
 * answers nearest and k-nearest queries against it. Build sorts on X at even depths and on Y at
 * odd depths and splits on the median, and Node derives its split axis from the same depth parity,
 * so the two must stay in step. Both searches descend toward the query point first, then visit the
 * far side only when the splitting line lies within the best distance so far. The query item
 * itself, matched with Equals, never appears in a result, and an item's index is its position in
 * the input list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal class NearestSearchTree<T0> {
    public readonly Node<T0> Root;
    /// <summary>
    /// Number of items passed in, fixed at construction.
    /// </summary>
    public readonly int ItemCount;

    /// <summary>
    /// Each item is paired with its input position and its point once, so R2XFunc runs once per
    /// item; a null or empty list throws.
    /// </summary>
    public NearestSearchTree(IReadOnlyList<T0> itemsTree, Func<T0, DoublePoint> R2XFunc) {
        if (itemsTree == null || itemsTree.Count == 0) {
            throw new ArgumentException("Cannot be null or empty", "itemsTree");
        }

        this.ItemCount = itemsTree.Count;
        var photoTuples = itemsTree.Zip(Enumerable.Range(0, itemsTree.Count), (i, index) => (index, R2XFunc(i), i)).ToArray();
        this.Root = Build(photoTuples, 0);
    }

    /// <summary>
    /// Returns null for no tuples and a leaf for one. Sorting happens in place, but Take and Skip
    /// copy, so the recursive calls never reorder each other's arrays.
    /// </summary>
    private Node<T0> Build((int i, DoublePoint x, T0 items)[] tuples, int rotationIndex) {
        if (tuples.Length == 0) {
            return null;
        }
        if (tuples.Length == 1) {
            return new LeafNode<T0>(tuples[0], rotationIndex);
        }

        if ((rotationIndex % 2) == 0) {
            Array.Sort(tuples, (p1, p2) => p1.x.GetX().CompareTo(p2.x.GetX()));
        } else {
            Array.Sort(tuples, (p1, p2) => p1.x.GetY().CompareTo(p2.x.GetY()));
        }

        // With two tuples, the smaller becomes a left leaf one level deeper and the larger becomes
        // the node, with no right child.
        if (tuples.Length == 2) {
            return new Node<T0>(new LeafNode<T0>(tuples[0], rotationIndex + 1), null, tuples[1], rotationIndex);
        } else {
            // Median split: with five sorted tuples i is 2, tuples 0 and 1 go left, 3 and 4 go
            // right, and tuple 2 becomes this node, so left items never exceed the split
            // coordinate.
            var i = tuples.Length / 2;
            var left = Build(tuples.Take(i).ToArray(), rotationIndex + 1);
            var right = Build(tuples.Skip(i + 1).ToArray(), rotationIndex + 1);
            return new Node<T0>(left, right, tuples[i], rotationIndex);
        }
    }

    /// <summary>
    /// Returns the closest sample. In case two or more points are placed at the same distance, only one of them is returned.
    /// </summary>
    /// <param name="getTreePoint">Returns the 2d node point of an element.</param>
    /// <param name="getDistance">Returns the distance of 2 points of the 2d node tree.</param>
    public T0 FindNearest(T0 item, Func<T0, DoublePoint> getTreePoint, Func<DoublePoint, DoublePoint, double> getDistance, out int index, out double minRange) {
        // The node and distance come straight from the recursive search; if nothing qualifies, for
        // example when the tree's only item is the query, the result is index -1, NaN and
        // default(T0).
        var tree = FindNearest(Root, item, getTreePoint, getDistance);

        index = tree.Item1 != null ? tree.Item1.GetIndex() : -1;
        minRange = tree.Item2 ?? double.NaN;
        if (tree.Item1 == null) {
            return default(T0);
        }
        return tree.Item1.GetValue();
    }

    /// <summary>
    /// Returns the best node in this subtree with its distance, or (null, null) when the subtree is
    /// empty or holds only the query item. Items must be non-null, since Equals is called on each
    /// node's value.
    /// </summary>
    private static (Node<T0>, double?) FindNearest(Node<T0> comparableNode, T0 searchnode, Func<T0, DoublePoint> getTreePoint, Func<DoublePoint, DoublePoint, double> getDistance) {
        if (comparableNode == null) {
            return (null, null);
        }
        // Base case: leaf node
        if (comparableNode.IsLeaf()) {
            if (comparableNode.GetValue().Equals(searchnode)) {
                return (null, null);
            }
            return (comparableNode, getDistance(comparableNode.GetPoint(), getTreePoint(searchnode)));
        }

        var searchPoint = getTreePoint(searchnode);
        var distance = getDistance(comparableNode.GetPoint(), searchPoint);
        var bestNode = comparableNode;
        // The query's own node is not a candidate, so the best starts at infinity and any other
        // node wins.
        if (comparableNode.GetValue().Equals(searchnode)) {
            bestNode = null;
            distance = double.PositiveInfinity;
        }

        Node<T0> candidate = null;
        double? mindist = null;
        // The query's coordinate on this node's split axis decides which child is the near side.
        var dim = comparableNode.IsSplitOnX() ? searchPoint.GetX() : searchPoint.GetY();

        if (dim < comparableNode.SplitCoordinate()) {
            (candidate, mindist) = FindNearest(comparableNode.GetLeft(), searchnode, getTreePoint, getDistance);

            // A tie (<=) replaces the current best, so which of two equidistant items is returned
            // depends on visit order.
            if (mindist.HasValue && (mindist.GetValueOrDefault() <= distance) && candidate.GetValue().Equals(searchnode) == false) {
                distance = mindist.Value;
                bestNode = candidate;
            }

            // The far side can hold something closer only when the gap to the splitting line is
            // within the best distance: with dim 3, split 5 and distance 1.5 the right child is
            // skipped, while with distance 2.5 it is searched.
            if (comparableNode.GetRight() != null && (dim + distance >= comparableNode.SplitCoordinate())) {
                (candidate, mindist) = FindNearest(comparableNode.GetRight(), searchnode, getTreePoint, getDistance);
            }
        } else {
            (candidate, mindist) = FindNearest(comparableNode.GetRight(), searchnode, getTreePoint, getDistance);

            if (mindist.HasValue && (mindist.GetValueOrDefault() <= distance) && candidate.GetValue().Equals(searchnode) == false) {
                distance = mindist.Value;
                bestNode = candidate;
            }

            // The mirrored test for the left child is inclusive, so a query lying exactly on the
            // line visits both sides.
            if (comparableNode.GetLeft() != null && (dim - distance <= comparableNode.SplitCoordinate())) {
                (candidate, mindist) = FindNearest(comparableNode.GetLeft(), searchnode, getTreePoint, getDistance);
            }
        }

        // Adopts the far-side result; when the far side was skipped, candidate still holds the
        // near-side result, which compares again with the same outcome.
        if (mindist.HasValue && (mindist.GetValueOrDefault() <= distance) && candidate.GetValue().Equals(searchnode) == false) {
            distance = mindist.Value;
            bestNode = candidate;
        }

        return (bestNode, bestNode != null ? distance : (double?)null);
    }

    /// <param name="getTreePoint">Returns the 2d node point of an element.</param>
    /// <param name="getDistance">Returns the distance of 2 points of the 2d node tree.</param>
    public IReadOnlyList<(T0 item, int index, double minRange)> FindNearestK(T0 item, int maxExpectedElementsInRange, Func<T0, DoublePoint> getTreePoint, Func<DoublePoint, DoublePoint, double> getDistance) {
        // maxExpectedElementsInRange caps the number of distinct distances kept, not the number of
        // items: equidistant nodes share one entry.
        var best = new NearestResults(maxExpectedElementsInRange);

        FindNearestK(this.Root, item, maxExpectedElementsInRange, getTreePoint, getDistance, best);

        // Results are flattened in ascending distance, and equidistant items follow set order;
        // with a cap of 2 and distances 1, 1 and 3, three items come back.
        return best.SelectMany(f => f.Value.Select(i => (i.GetValue(), i.GetIndex(), f.Key))).ToList();
    }

    /// <summary>
    /// Offers nodes into orderedResults as it goes and returns the set's current farthest node and
    /// distance, which the caller uses as its pruning radius; (null, NaN) means an empty subtree or
    /// a leaf holding the query.
    /// </summary>
    private static (Node<T0>, double) FindNearestK(Node<T0> comparableNode, T0 searchnode, int expectedForResults, Func<T0, DoublePoint> getTreePoint, Func<DoublePoint, DoublePoint, double> getDistance, NearestResults orderedResults) {
        if (comparableNode == null) {
            return (null, double.NaN);
        }

        // Base case: leaf node
        if (comparableNode.IsLeaf()) {
            if (comparableNode.GetValue().Equals(searchnode)) {
                return (null, double.NaN);
            }

            var distance = getDistance(comparableNode.GetPoint(), getTreePoint(searchnode));
            var comparableRay = comparableNode;

            // A leaf is offered while the set has room or when it is no farther than the current
            // farthest; otherwise it returns its own node and distance for the parent to compare.
            if (orderedResults.IsFull() == false || distance <= orderedResults.GetFarthestDistance()) {
                orderedResults.Offer(distance, comparableRay);
                distance = orderedResults.GetFarthestDistance();
                comparableRay = orderedResults.GetFarthestNode();
            }

            return (comparableRay, distance);
        }

        var searchPoint = getTreePoint(searchnode);
        var distance2 = getDistance(comparableNode.GetPoint(), searchPoint);
        var comparableRay2 = comparableNode;

        // The node's own item is offered under the same rule, unless it is the query.
        if (orderedResults.IsFull() == false || distance2 <= orderedResults.GetFarthestDistance()) {
            if (comparableNode.GetValue().Equals(searchnode) == false) {
                orderedResults.Offer(distance2, comparableRay2);
                distance2 = orderedResults.GetFarthestDistance();
                comparableRay2 = orderedResults.GetFarthestNode();
            }
        }

        Node<T0> bestNode = null;
        double minRange = double.NaN;

        var dim = comparableNode.IsSplitOnX() ? searchPoint.GetX() : searchPoint.GetY();

        if (dim < comparableNode.SplitCoordinate()) {
            var (best1, mindist1) = FindNearestK(comparableNode.GetLeft(), searchnode, expectedForResults, getTreePoint, getDistance, orderedResults);
            bestNode = best1;
            minRange = mindist1;

            // Re-offering a child's result is usually absorbed by the HashSet, since that node is
            // normally already stored at that distance; it changes the set only when the pair is
            // new.
            if (double.IsNaN(minRange) == false && minRange <= distance2) {
                if (bestNode.GetValue().Equals(searchnode) == false) {
                    orderedResults.Offer(minRange, bestNode);
                    distance2 = orderedResults.GetFarthestDistance();
                    comparableRay2 = orderedResults.GetFarthestNode();
                }
            }

            // The far side is searched when the splitting line lies within distance2, which
            // becomes the farthest kept distance once anything has been offered here.
            if (comparableNode.GetRight() != null && (dim + distance2 >= comparableNode.SplitCoordinate())) {
                var (best2, mindist2) = FindNearestK(comparableNode.GetRight(), searchnode, expectedForResults, getTreePoint, getDistance, orderedResults);
                bestNode = best2;
                minRange = mindist2;
            }
        } else {
            var (best1, mindist1) = FindNearestK(comparableNode.GetRight(), searchnode, expectedForResults, getTreePoint, getDistance, orderedResults);
            bestNode = best1;
            minRange = mindist1;

            if (double.IsNaN(minRange) == false && minRange <= distance2) {
                if (bestNode.GetValue().Equals(searchnode) == false) {
                    orderedResults.Offer(minRange, bestNode);
                    distance2 = orderedResults.GetFarthestDistance();
                    comparableRay2 = orderedResults.GetFarthestNode();
                }
            }

            if (comparableNode.GetLeft() != null && (dim - distance2 <= comparableNode.SplitCoordinate())) {
                var (best2, mindist2) = FindNearestK(comparableNode.GetLeft(), searchnode, expectedForResults, getTreePoint, getDistance, orderedResults);
                bestNode = best2;
                minRange = mindist2;
            }
        }

        // The last child result is offered once more before this level reports the set's farthest
        // entry upward.
        if (double.IsNaN(minRange) == false && minRange <= distance2) {
            if (bestNode.GetValue().Equals(searchnode) == false) {
                orderedResults.Offer(minRange, bestNode);
                distance2 = orderedResults.GetFarthestDistance();
                comparableRay2 = orderedResults.GetFarthestNode();
            }
        }

        return (comparableRay2, distance2);
    }

    /// <summary>
    /// Holds one item with its point and input index; internal nodes carry items too, not only
    /// leaves.
    /// </summary>
    public class Node<T1> {
        private readonly DoublePoint point;
        private Node<T1> left;
        private Node<T1> right;
        private readonly T1 value;
        private readonly bool splitOnX;
        private readonly int depth;
        private readonly int index;

        internal Node(Node<T1> left, Node<T1> right, (int index, DoublePoint point, T1 item) entry, int depth) {
            SetLeft(left);
            SetRight(right);
            this.point = entry.point;
            this.value = entry.item;
            this.depth = depth;
            // Even depth splits on X and odd depth on Y, the same parity Build used to sort this
            // node's items.
            this.splitOnX = (depth & 1) == 0;
            this.index = entry.index;
        }

        /// <summary>
        /// The node's own coordinate on its split axis, against which the searches compare the
        /// query.
        /// </summary>
        public double SplitCoordinate() {
            if (this.IsSplitOnX() == false) {
                return this.GetPoint().GetY();
            }
            return this.GetPoint().GetX();
        }

        public DoublePoint GetPoint() {
            return this.point;
        }

        public Node<T1> GetLeft() {
            return this.left;
        }

        internal void SetLeft(Node<T1> node) {
            this.left = node;
        }

        public Node<T1> GetRight() {
            return this.right;
        }

        internal void SetRight(Node<T1> node) {
            this.right = node;
        }

        /// <summary>
        /// The actual item this node holds.
        /// </summary>
        public T1 GetValue() => this.value;

        public bool IsSplitOnX() => this.splitOnX;

        /// <summary>
        /// The deepness of the tree for this node.
        /// </summary>
        public int GetDepth() => this.depth;

        public virtual bool IsLeaf() => false;

        public int GetIndex() => this.index;

        /// <summary>
        /// Enumerates all tree leaves.
        /// </summary>
        /// <returns>Enumerable of all tree leaves.</returns>
        public IEnumerable<LeafNode<T1>> GetLeaves() {
            // Collects the LeafNode instances below this node, left before right; the items of
            // internal nodes and of this node are not included, so the result is not every item in
            // the subtree.
            var items = new List<LeafNode<T1>>();
            GetAllLeaves(this.GetLeft(), ref items);
            GetAllLeaves(this.GetRight(), ref items);
            return items;
        }

        private void GetAllLeaves(Node<T1> node, ref List<LeafNode<T1>> list) {
            if (node == null) {
                return;
            }
            if (node is LeafNode<T1> leaf) {
                list.Add(leaf);
                return;
            }

            GetAllLeaves(node.GetLeft(), ref list);
            GetAllLeaves(node.GetRight(), ref list);
        }

        public override string ToString() {
            return "Node : " + this.GetPoint().ToString();
        }
    }

    /// <summary>
    /// Kept results keyed by distance in ascending order, each key holding the nodes at that
    /// distance; Node does not override Equals, so the set compares nodes by reference.
    /// </summary>
    private sealed class NearestResults : SortedList<double, HashSet<Node<T0>>> {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public readonly int Capacity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Node<T0> farthestNode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double farthestDistance;

        /// <summary>
        /// Capacity also sizes the base list, and the farthest distance starts at infinity until
        /// the first node arrives.
        /// </summary>
        public NearestResults(int capacity) : base(capacity) {
            this.Capacity = capacity;
            SetFarthestDistance(double.PositiveInfinity);
        }

        public Node<T0> GetFarthestNode() {
            return this.farthestNode;
        }

        private void SetFarthestNode(Node<T0> node) {
            this.farthestNode = node;
        }

        public double GetFarthestDistance() {
            return this.farthestDistance;
        }

        private void SetFarthestDistance(double distance) {
            this.farthestDistance = distance;
        }

        /// <summary>
        /// Counts distinct distances, not nodes.
        /// </summary>
        public bool IsFull() {
            return Count >= this.Capacity;
        }

        /// <summary>
        /// Rejects a node farther than the farthest while full. A new distance key is inserted in
        /// order, and if that pushes the count past Capacity, the largest key is dropped with all
        /// its nodes; it is never the new key, since a larger distance while full has already
        /// returned.
        /// </summary>
        public void Offer(double distance, Node<T0> node) {
            if (distance > GetFarthestDistance() && IsFull()) {
                return;
            }

            if (!ContainsKey(distance)) {
                Add(distance, new HashSet<Node<T0>>());
                if (Count > this.Capacity) {
                    RemoveAt(Count - 1);
                }
            }

            // The farthest node and distance are refreshed from the largest key, and only when the
            // node is new to its set.
            if (this[distance].Add(node)) {
                var last = this.Last();
                SetFarthestNode(last.Value.Last());
                SetFarthestDistance(last.Key);
            }
        }
    }

    /// <summary>
    /// Leaf that only holds an item, but no sub-items.
    /// </summary>
    public sealed class LeafNode<T1> : Node<T1> {
        /// <summary>
        /// deepnessInTree is stored as the node's depth and sets its split axis like any other
        /// node's.
        /// </summary>
        internal LeafNode((int i, DoublePoint x, T1 items) item, int deepnessInTree) : base(null, null, item, deepnessInTree) { }

        public override bool IsLeaf() => true;

        public override string ToString() {
            return "Leave : " + this.GetPoint().ToString();
        }
    }
}
