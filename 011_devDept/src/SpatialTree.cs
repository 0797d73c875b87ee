/*
 * Indexes items by their 2D bounding range in an R-tree style structure. Leaves (level 1) hold
 * items, and inner nodes hold child nodes together with the union of their bounds. Single items
 * descend from the root by smallest union area, and an overflowing node is split along the axis
 * with the smaller margin sum. Large batches are first packed into a separate subtree by sorting
 * on MinX and then MinY, and that subtree is grafted in at the matching level. Queries walk
 * breadth-first while keeping the root-to-item path, and Append uses those paths to detach
 * matching items and shrink bounds back up to the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal sealed class SpatialTree<T0> : IMutableSequence<T0>, IItemsProvider<T0> where T0 : IContextProvider
{
    private int maxEntries;
    private int minEntries;

    private EqualityComparer<T0> comparer;

    internal TreeNode root;

    private int itemCount = 0;

    public SpatialTree() : this(9)
    {
    }

    public SpatialTree(int maxEntries) : this(maxEntries, EqualityComparer<T0>.Default)
    {
    }

    public SpatialTree(int maxEntries, EqualityComparer<T0> comparer)
    {
        // With the default 9, minEntries is max(2, ceil(3.6)) = 4. A request below 4 is raised to
        // 4, which gives minEntries max(2, ceil(1.6)) = 2.
        this.maxEntries = Math.Max(4, maxEntries);
        this.minEntries = Math.Max(2, (int)Math.Ceiling(this.maxEntries * 0.4));
        // The comparer is used only by Append, to decide which found items equal the one being
        // removed.
        this.comparer = comparer ?? EqualityComparer<T0>.Default;
        this.Clear();
    }

    /// <summary>
    /// These static comparers order entries by the MinX or MinY of their bounds; BuildNode uses
    /// them to sort slices during packing.
    /// </summary>
    private static readonly IComparer<IContextProvider> xComparer = LookupFactory<IContextProvider>.Create<double>(item => item.GetContext().MinX);
    private static readonly IComparer<IContextProvider> yComparer = LookupFactory<IContextProvider>.Create<double>(item => item.GetContext().MinY);

    public int GetItemCount()
    {
        return this.itemCount;
    }

    private void SetItemCount(int value)
    {
        this.itemCount = value;
    }

    public void Clear()
    {
        // The root starts as an empty leaf at level 1.
        this.root = new TreeNode(new List<IContextProvider>(), 1);
        this.SetItemCount(0);
    }

    public IEnumerable<T0> Items()
    {
        // ToList takes a snapshot, so later inserts or removals do not affect the returned
        // sequence.
        return EnumerateItems(this.root).ToList();
    }

    public IEnumerable<T0> Items(ParameterRange range)
    {
        // Each path has the matching item on top, so Peek yields the item whose bounds intersect
        // range.
        return FindPaths(range).Select(path => (T0)path.Peek()).ToList();
    }

    public void Prepend(T0 item)
    {
        // Passing the root's level as depth lets ChoosePath run down to a leaf: a path reaches
        // that length exactly when it hits level 1.
        this.InsertAtLevel(item, this.root.GetNodeLevel());
        var count = this.GetItemCount();
        this.SetItemCount(count + 1);
    }

    public void AddRange(IEnumerable<T0> items)
    {
        List<IContextProvider> entries = items.Cast<IContextProvider>().ToList();

        if (entries.Count == 0)
        {
            return;
        }

        // A batch that still fits in a leaf root, or one smaller than minEntries, is inserted item
        // by item; anything larger is packed into its own subtree first.
        if (this.root.IsLeaf() && this.root.GetChildren().Count + entries.Count < this.maxEntries)
        {
            foreach (var entry in entries)
            {
                this.Prepend((T0)entry);
            }
        }
        else if (entries.Count < this.minEntries)
        {
            foreach (var entry in entries)
            {
                this.Prepend((T0)entry);
            }
        }
        else
        {
            var node = this.BulkLoad(entries);
            // The packed items bypass Prepend, so the count is raised here by the batch size.
            this.SetItemCount(this.GetItemCount() + entries.Count);

            // An empty root is simply replaced by the packed subtree.
            if (this.root.GetChildren().Count == 0)
            {
                this.root = node;
            }
            else
            {
                // When both trees have the same height, the subtree's children join the root if
                // the total stays within maxEntries; otherwise a new root is grown above the two.
                if (this.root.GetNodeLevel() == node.GetNodeLevel())
                {
                    if (this.root.GetChildren().Count + node.GetChildren().Count <= this.maxEntries)
                    {
                        foreach (var child in node.GetChildren())
                        {
                            this.root.AddChild(child);
                        }
                    }
                    else
                    {
                        this.GrowRoot(node);
                    }
                }
                else
                {
                    // The taller tree becomes the root, and the shorter one is inserted as a
                    // single entry.
                    if (this.root.GetNodeLevel() < node.GetNodeLevel())
                    {
                        var previous = this.root;
                        this.root = node;
                        node = previous;
                    }
                    // ChoosePath stops after depth nodes, one level above the subtree's own level.
                    // For example, with root level 3 and subtree level 1, depth is 2 and the
                    // subtree becomes a child of a level-2 node, which keeps every leaf at the
                    // same depth.
                    var depth = this.root.GetNodeLevel() - node.GetNodeLevel();
                    this.InsertAtLevel(node, depth);
                }
            }
        }
    }

    public void Append(T0 item)
    {
        var target = item;
        // Every item whose bounds intersect the target's range and that the comparer deems equal
        // is removed, so duplicates all go.
        var paths = this.FindPaths(target.GetContext()).Where(candidate => this.comparer.Equals(target, (T0)candidate.Peek()));
        foreach (var path in paths)
        {
            // Popping the item leaves its parent leaf on top of the path.
            var found = path.Pop();
            var parent = path.Peek() as TreeNode;
            parent.GetChildren().Remove(found);
            this.SetItemCount(this.GetItemCount() - 1);
            // Walks back to the root, recomputing each node's bounds from its remaining children
            // so they shrink after the removal.
            while (path.Count > 0)
            {
                var node = path.Peek() as TreeNode;
                node.UpdateBounds();
                path.Pop();
            }
        }
    }

    /// <summary>
    /// Runs a breadth-first search in which each queue entry is a stack holding the path from the
    /// root to a node. A child that intersects range extends a copy of that path: items are
    /// collected as results and inner nodes are queued for further search.
    /// </summary>
    private List<Stack<IContextProvider>> FindPaths(ParameterRange range)
    {
        var start = this.root;
        if (!start.GetContext().Intersects(range))
        {
            return new List<Stack<IContextProvider>>();
        }

        var result = new List<Stack<IContextProvider>>();

        var queue = new Queue<Stack<IContextProvider>>();
        var first = new Stack<IContextProvider>();
        first.Clear();
        first.Push(start);
        queue.Enqueue(first);

        do
        {
            var current = queue.Dequeue();
            var node = current.Peek() as TreeNode;
            foreach (var child in node.GetChildren())
            {
                if (child.GetContext().Intersects(range))
                {
                    // Enumerating a stack yields its top first, and the Stack constructor pushes
                    // in enumeration order. Reverse therefore keeps the root at the bottom and the
                    // current node on top of the copy.
                    var path = new Stack<IContextProvider>(current.Reverse());
                    path.Push(child);

                    // Testing for T0 is how items are told apart from inner TreeNodes.
                    if (child is T0)
                    {
                        result.Add(path);
                    }
                    else
                    {
                        queue.Enqueue(path);
                    }
                }
            }
        } while (queue.Count != 0);

        return result;
    }

    /// <summary>
    /// Descends from the root and records each node visited. It stops at a leaf, or once the path
    /// holds depth nodes.
    /// </summary>
    private List<TreeNode> ChoosePath(ParameterRange range, int depth)
    {
        var path = new List<TreeNode>();

        TreeNode node = this.root;
        while (true)
        {
            path.Add(node);

            if (node.IsLeaf()) { break; }

            if (path.Count == depth) { break; }

            // Picks the child whose bounds united with range have the smallest area, with ties
            // going to the smaller current area. For example, a child of area 4 with union 11
            // beats one of area 10 with union 12.
            node = node.GetChildren().Select(child => new Triple2<double, double, TreeNode>(child.GetContext().Union(range).Area(), child.GetContext().Area(), child as TreeNode)).OrderBy(entry => entry.GetFirst()).ThenBy(entry => entry.GetSecond()).Select(entry => entry.GetThird()).First();
        }

        return path;
    }

    private void InsertAtLevel(IContextProvider entry, int depth)
    {
        var range = entry.GetContext();
        var path = this.ChoosePath(range, depth);
        for (int i = 0; i < path.Count - 1; i++)
        {
            // Every node above the receiving one is expanded to cover the new entry; AddChild
            // expands the receiving node itself.
            path[i].GetContext().Expand(range);
        }
        path.Last().AddChild(entry);

        // In both callers the path holds exactly depth nodes, so depth-1 indexes the receiving
        // node. The loop walks upward and stops at the first node within maxEntries.
        for (depth--; depth >= 0 && path[depth].GetChildren().Count > this.maxEntries; depth--)
        {
            var sibling = this.Split(path[depth]);
            if (depth == 0)
            {
                // A split at the root adds a level, because the old root and its new sibling
                // become the two children of a new root.
                this.GrowRoot(sibling);
            }
            else
            {
                // The sibling joins the parent, whose own child count is checked on the next pass.
                path[depth - 1].AddChild(sibling);
            }
        }
    }

    private void GrowRoot(TreeNode sibling)
    {
        // The sibling must sit at the root's level for the leaves to stay equally deep, and both
        // callers meet this.
        this.root = new TreeNode(new List<IContextProvider>() { this.root, sibling }, this.root.GetNodeLevel() + 1);
    }

    /// <summary>
    /// Sorts the children along the chosen axis, keeps the entries before the split index, and
    /// moves the rest into a new node at the same level.
    /// </summary>
    private TreeNode Split(TreeNode node)
    {
        this.ChooseSplitAxis(node);

        var index = ChooseSplitIndex(node.GetChildren());

        var moved = node.GetChildren().Skip(index).ToList();
        node.GetChildren().RemoveRange(index, node.GetChildren().Count - index);
        node.UpdateBounds();
        return new TreeNode(moved, node.GetNodeLevel());
    }

    /// <summary>
    /// Sorts by MinX and then by MinY, summing margins over all candidate splits for each. If X
    /// gives the smaller sum it sorts by MinX again; otherwise the list is left in MinY order.
    /// </summary>
    private void ChooseSplitAxis(TreeNode node)
    {
        node.GetChildren().Sort((left, right) => left.GetContext().MinX.CompareTo(right.GetContext().MinX));
        var marginX = this.ComputeMarginSum(node.GetChildren());

        node.GetChildren().Sort((left, right) => left.GetContext().MinY.CompareTo(right.GetContext().MinY));
        var marginY = this.ComputeMarginSum(node.GetChildren());

        if (marginX < marginY)
        {
            node.GetChildren().Sort((left, right) => left.GetContext().MinX.CompareTo(right.GetContext().MinX));
        }
    }

    private double ComputeMarginSum(List<IContextProvider> entries)
    {
        // Summing prefix margins from both ends covers both halves of every candidate split.
        return ComputeMargin(entries) + ComputeMargin(entries.AsEnumerable().Reverse().ToList());
    }

    /// <summary>
    /// Begins with the bounds of the first minEntries entries, then grows that prefix one entry at
    /// a time up to Count - minEntries, adding each Margin(). With 10 entries and minEntries 4, the
    /// prefixes have 4, 5 and 6 entries, giving three terms.
    /// </summary>
    private double ComputeMargin(List<IContextProvider> entries)
    {
        var bounds = ParameterRange.Empty();
        int i = 0;
        for (; i < this.minEntries; i++)
        {
            bounds.Expand(entries[i].GetContext());
        }

        var sum = bounds.Margin();

        for (; i < entries.Count - this.minEntries; i++)
        {
            bounds.Expand(entries[i].GetContext());
            sum += bounds.Margin();
        }

        return sum;
    }

    private int ChooseSplitIndex(List<IContextProvider> entries)
    {
        var list = entries;

        // The candidate split indices run from minEntries to Count-1. The chosen index has the
        // smallest overlap area between the head and tail bounds, with ties going to the smaller
        // total area.
        var best = Enumerable.Range(this.minEntries, list.Count - this.minEntries)
            .Select(index => new
            {
                Pos = index,
                Size = ComputeBounds(list.Take(index)).Intersection(ComputeBounds(list.Skip(index))).Area(),
                Norm = ComputeBounds(list.Take(index)).Area() + ComputeBounds(list.Skip(index)).Area(),
            })
            .OrderBy(h => h.Size)
            .ThenBy(h => h.Norm)
            .Select(h => h.Pos)
            .First();

        return best;
    }

    private TreeNode BulkLoad(List<IContextProvider> entries)
    {
        // Gives depth = ceil(log n / log maxEntries) and capacity = ceil(n /
        // maxEntries^(depth-1)). For example, n=100 and maxEntries 9 give depth 3 and capacity
        // ceil(100/81) = 2. AddRange calls this only with at least minEntries (≥2) entries, so
        // depth is at least 1.
        int depth = ComputeDepth(entries.Count);
        int capacity = (int)Math.Ceiling((double)entries.Count / Math.Pow(this.maxEntries, depth - 1));

        TreeNode node = this.BuildNode(entries, 0, entries.Count - 1, depth, capacity);

        return node;
    }

    private int ComputeDepth(int count)
    {
        return (int)Math.Ceiling(Math.Log(count) / Math.Log(this.maxEntries));
    }

    /// <summary>
    /// Packs entries[left..right] into one node at the given level, sorting that range of the list
    /// in place.
    /// </summary>
    private TreeNode BuildNode(List<IContextProvider> entries, int left, int right, int level, int capacity)
    {
        int len = right - left + 1;

        // A range that fits becomes a leaf at level 1. At a higher level it is wrapped as the
        // single child of this node, so every leaf ends up at level 1.
        if (len <= capacity) //then we have a leaf
        {
            if (level == 1)
            {
                return new TreeNode(entries.Skip(left).Take(len).ToList(), level);
            }

            return new TreeNode(new List<IContextProvider>() { this.BuildNode(entries, left, right, level - 1, this.maxEntries) }, level);
        }

        entries.Sort(left, len, xComparer);

        // s is the integer ceiling of len/capacity, which is how many entries each child receives.
        // For example, len 50 and capacity 9 give s 6.
        int s = (int)((len + (capacity - 1)) / capacity);

        // Entries are sorted by MinX and cut into vertical slices of s·ceil(√capacity) entries.
        // Each slice is then sorted by MinY and cut into groups of s, and each group becomes a
        // child one level down.
        int subCount = s * (int)Math.Ceiling(Math.Sqrt(capacity));

        var nodes = new List<IContextProvider>(capacity);

        int i;
        int j;
        for (i = left; i <= right; i += subCount)
        {
            int right2 = Math.Min(i + subCount - 1, right);

            entries.Sort(i, right2 - i + 1, yComparer);

            for (j = i; j <= right2; j += s)
            {
                nodes.Add(this.BuildNode(entries, j, Math.Min(j + s - 1, right2), level - 1, this.maxEntries));
            }
        }
        return new TreeNode(nodes, level);
    }

    /// <summary>
    /// Returns the union of every entry's range, starting from ParameterRange.Empty(). The method
    /// is static so TreeNode.UpdateBounds can share it.
    /// </summary>
    private static ParameterRange ComputeBounds(IEnumerable<IContextProvider> entries)
    {
        var bounds = ParameterRange.Empty();

        foreach (var entry in entries)
        {
            bounds.Expand(entry.GetContext());
        }

        return bounds;
    }

    /// <summary>
    /// A recursive depth-first walk: leaves yield their children as T0, and inner nodes recurse
    /// into their TreeNode children.
    /// </summary>
    private IEnumerable<T0> EnumerateItems(TreeNode node)
    {
        if (node.IsLeaf())
        {
            return node.GetChildren().Cast<T0>();
        }

        return node.GetChildren().Cast<TreeNode>().SelectMany(EnumerateSubtree);
    }

    private IEnumerable<T0> EnumerateSubtree(TreeNode node)
    {
        return EnumerateItems(node);
    }

    /// <summary>
    /// A tree node holding children, which are items at level 1 and TreeNodes above it, plus cached
    /// bounds that the constructor computes from those children.
    /// </summary>
    internal sealed class TreeNode : IContextProvider
    {
        private List<IContextProvider> children;
        private int level;
        private ParameterRange bounds;

        public TreeNode(List<IContextProvider> children, int level)
        {
            this.SetNodeLevel(level);
            this.SetChildren(children);
            this.UpdateBounds();
        }

        /// <summary>
        /// Grows the cached bounds to cover only the new child. UpdateBounds is the full recompute
        /// that removals and splits need.
        /// </summary>
        public void AddChild(IContextProvider child)
        {
            this.GetChildren().Add(child);
            this.GetContext().Expand(child.GetContext());
        }

        public void UpdateBounds()
        {
            this.SetBounds(ComputeBounds(this.GetChildren()));
        }

        public List<IContextProvider> GetChildren()
        {
            return this.children;
        }

        public void SetChildren(List<IContextProvider> value)
        {
            this.children = value;
        }

        public int GetNodeLevel()
        {
            return this.level;
        }

        public void SetNodeLevel(int value)
        {
            this.level = value;
        }

        public bool IsLeaf()
        {
            return this.GetNodeLevel() == 1;
        }

        public ParameterRange GetContext()
        {
            return this.bounds;
        }

        public void SetBounds(ParameterRange value)
        {
            this.bounds = value;
        }
    }

    private sealed class NodeBuffer
    {
        public List<IContextProvider> items;
    }
}
