using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An R-tree over items with two-dimensional envelopes, supporting single insertion,
/// sort-tile-recursive bulk loading, envelope queries and removal.
/// </summary>
/// <typeparam name="T">Item type stored in the R-tree</typeparam>
internal sealed class ItemList<T> : IEditableCollection<T>, IEnumerableSource<T>
    where T : IResultProvider
{
    /// <summary>
    /// # of maximum children for each parent node. At least 4.
    /// </summary>
    private int maxChildren;

    /// <summary>
    /// # of minimum children for each parent node. At least 2.
    /// </summary>
    private int minChildren;

    /// <summary>
    /// Root node of R-Tree. The root node begins with an empty tree.
    /// </summary>
    internal Node root;

    /// <summary>
    /// Number of data bounding boxes added to the R-Tree.
    /// </summary>
    private int count;

    /// <summary>
    /// Equality used to match items on removal.
    /// </summary>
    private System.Collections.Generic.EqualityComparer<T> comparer;

    /// <summary>
    /// Constructor to initialize default values.
    /// </summary>
    public ItemList()
        : this(9)
    {
    }

    /// <summary>
    /// Constructor to initialize default values.
    /// </summary>
    /// <param name="maxChildren">Maximum number of children for R-tree root, parent and internal nodes</param>
    public ItemList(int maxChildren)
        : this(maxChildren, System.Collections.Generic.EqualityComparer<T>.Default)
    {
    }

    /// <summary>
    /// Constructor to initialize default values
    /// </summary>
    /// <param name="maxChildren">Maximum number of children for R-tree root, parent and internal nodes</param>
    public ItemList(int maxChildren, System.Collections.Generic.EqualityComparer<T> comparer)
    {
        // Capacity is clamped to at least 4. The minimum fill is 40% of it, rounded up, and never
        // below 2. The default 9 gives ceil(3.6) = 4, and 4 gives 2.
        this.maxChildren = System.Math.Max(4, maxChildren);
        minChildren = System.Math.Max(2, (int)System.Math.Ceiling(this.maxChildren * 0.4));
        this.comparer = comparer ?? System.Collections.Generic.EqualityComparer<T>.Default;

        Clear();
    }

    // Comparer delegates for 2D space.

    private static readonly System.Collections.Generic.IComparer<IResultProvider> xComparer = new KeyedComparer<IResultProvider, double>(d => d.GetResult().MinX);
    /// <summary>
    /// Sort keys for splitting and bulk loading: x uses GetResult().MinX and y uses
    /// GetResult().MinY.
    /// </summary>
    private static readonly System.Collections.Generic.IComparer<IResultProvider> yComparer = new KeyedComparer<IResultProvider, double>(d => d.GetResult().MinY);

    /// <summary>
    /// # of data bounding boxes added to R-Tree.
    /// </summary>
    /// <remarks>
    /// Returns the number of data bounding box added to R-Tree.
    /// If R-Tree is empty then zero (0) is returned.
    /// </remarks>
    public int GetCount() { return count; }

    private void SetCount(int value) { count = value; }

    /// <summary>
    /// Resets R-Tree to its empty state.
    /// </summary>
    public void Clear()
    {
        // An empty tree is a single leaf at level 1. Level 1 is what IsLeaf tests and what AddItem
        // passes as the depth.
        root = new Node(new System.Collections.Generic.List<IResultProvider>(), 1);

        SetCount(0);
    }

    /// <summary>
    /// Gets all the bounding box that R-Tree contains.
    /// </summary>
    public System.Collections.Generic.IEnumerable<T> GetAll()
    {
        // Materialized, so the result does not follow later inserts or removals.
        return GetLeaves(root).ToList();
    }

    /// <summary>
    /// Gets the data bounding rectangles intersected by the bounding
    /// rectangle passed to the method.
    /// </summary>
    /// <param name="envelope">BoundingBox to search for</param>
    public System.Collections.Generic.IEnumerable<T> GetFiltered(ParameterRange envelope)
    {
        // Each path holds the matched data item on top and the root at the bottom.
        return FindPaths(envelope).Select(c => (T)c.Peek()).ToList();
    }

    /// <summary>
    /// Add a new boundingBox object to the R-tree.
    /// </summary>
    /// <param name="item">BoundingBox to add to R-Tree</param>
    public void AddItem(T item)
    {
        // Passing the root level as the depth makes ChooseNodes walk all the way to a leaf.
        Insert(item, root.GetLevel());

        SetCount(count + 1);

    }

    /// <summary>
    /// Adds multiple bounding boxes to the R-tree using STR(sort-tile-recursive) algorithm.
    /// </summary>
    public void AddRange(System.Collections.Generic.IEnumerable<T> items)
    {
        System.Collections.Generic.List<IResultProvider> newItems = System.Linq.Enumerable.Cast<IResultProvider>((System.Collections.IEnumerable)items).ToList();

        if (newItems.Count == 0)
            return;

        // The batch fits in the root leaf without overflowing, so plain inserts are cheaper than
        // building a subtree.
        if (root.IsLeaf() && root.GetEntries().Count + newItems.Count < maxChildren)
        {
            foreach (IResultProvider item in newItems)
                AddItem((T)item);

            return;
        }

        // A subtree built from fewer than minChildren items would have an underfilled top node.
        if (newItems.Count < minChildren)
        {
            foreach (IResultProvider item in newItems)
                AddItem((T)item);

            return;
        }

        // 바운더리 박스를 단위로 tree 생성.
        Node subtree = BuildTree(newItems);

        // tree의 데이터 갯수 갱신.
        SetCount(GetCount() + newItems.Count);

        int depth;
        // An empty root is simply replaced, so the bulk-built subtree becomes the whole tree.
        if (root.GetEntries().Count == 0)
        {
            root = subtree;
        }
        else if (root.GetLevel() == subtree.GetLevel())
        {
            // Same height: the children are merged when they fit. Otherwise both trees become the
            // children of a new root one level higher.
            if (root.GetEntries().Count + subtree.GetEntries().Count <= maxChildren)
            {
                foreach (IResultProvider entry in subtree.GetEntries())
                    root.AddEntry(entry);
            }
            else
            {
                GrowRoot(subtree);
            }
        }
        else
        {
            // Makes root the taller tree, so the shorter tree can hang below it. The count was
            // already raised for all the new items.
            if (root.GetLevel() < subtree.GetLevel()) // swap
            {
                Node previousRoot = root;
                root = subtree;
                subtree = previousRoot;
            }

            // Insert collects depth nodes from the root, and the last of them sits one level above
            // the subtree. Example: root level 4 and subtree level 2 give depth 2, so the subtree
            // is added to a level-3 node.
            depth = root.GetLevel() - subtree.GetLevel();
            Insert(subtree, depth);
        }
    }

    /// <summary>
    /// Delete a data rectangle from an index structure.
    /// </summary>
    /// <param name="item">BoundingBox to remove from R-Tree.</param>
    public void RemoveItem(T item)
    {
        // Candidates are found by envelope, then kept only if equal to item. Each equal occurrence
        // is removed once. Nodes are not merged or dropped when they fall below minChildren; only
        // their envelopes shrink.
        foreach (Stack<IResultProvider> stack in FindPaths(item.GetResult()).Where(path => comparer.Equals(item, (T)path.Peek())))
        {
            // pops the found item out of stack
            IResultProvider found = stack.Pop();
            ((Node)stack.Peek()).GetEntries().Remove(found);
            SetCount(count - 1);

            // Envelopes are refreshed bottom-up, from the leaf that lost the item to the root.
            while (stack.Count > 0)
            {
                ((Node)stack.Peek()).RecomputeEnvelope();
                stack.Pop();
            }
        }
    }

    /// <summary>
    /// Get a stack of paths to the nodes where the data given by a parameter presence in R-Tree node.
    /// </summary>
    private System.Collections.Generic.List<Stack<IResultProvider>> FindPaths(ParameterRange envelope)
    {
        // If the root envelope misses the query, the whole tree is skipped.
        if (!root.GetResult().Intersects(envelope))
            return new System.Collections.Generic.List<Stack<IResultProvider>>();

        var stacks = new System.Collections.Generic.List<Stack<IResultProvider>>();

        var queue = new System.Collections.Generic.Queue<Stack<IResultProvider>>();
        var stack = new Stack<IResultProvider>();

        stack.Clear();
        stack.Push(root);
        queue.Enqueue(stack);

        while (queue.Count > 0)
        {
            Stack<IResultProvider> path = queue.Dequeue();

            // Breadth-first walk. Every queued path is a separate stack, so branches do not share
            // state.
            foreach (IResultProvider boundingBoxItem in ((Node)path.Peek()).GetEntries())
            {
                if (boundingBoxItem.GetResult().Intersects(envelope))
                {
                    // A Stack enumerates from the top down, and the constructor pushes in
                    // enumeration order. Reverse keeps the same node on top; without it the copy
                    // would have the root on top.
                    var _stack = new Stack<IResultProvider>(path.Reverse());

                    _stack.Push(boundingBoxItem);

                    // Data items appear only in leaves. Every other entry is a Node that is
                    // searched further.
                    if (boundingBoxItem is T)
                        stacks.Add(_stack);
                    else
                        queue.Enqueue(_stack);
                }
            }
        }

        return stacks;
    }

    /// <summary>
    /// Get nodes by depth from root.
    /// </summary>
    private System.Collections.Generic.List<Node> ChooseNodes(ParameterRange envelope, int depth)
    {
        var result = new System.Collections.Generic.List<Node>();
        Node node = root;

        while (true)
        {
            result.Add(node);

            // depth counts the nodes collected so far, so the walk stops after depth nodes or at a
            // leaf, whichever comes first.
            if (node.IsLeaf() || result.Count == depth)
                break;

            // Picks the child with the smallest Area() of Union(envelope). Ties go to the smaller
            // child Area(), and then to the earlier entry, because OrderBy is stable.
            node = System.Linq.Enumerable.Select(
                System.Linq.Enumerable.ThenBy(
                    System.Linq.Enumerable.OrderBy(
                        from child in node.GetEntries()

                        select new
                        {
                            // Primary sort key computed from the child's envelope and the given one.
                            distance = child.GetResult().Union(envelope).Area(),

                            // If the distances are equal, choose narrower one, which Area is smaller.
                            area = child.GetResult().Area(),

                            node = child as Node
                        },

                        pair => pair.distance),

                    pair => pair.area),

                pair => pair.node).First();
        }

        return result;
    }

    /// <summary>
    /// Add data to the chosen node.
    /// </summary>
    private void Insert(IResultProvider item, int level)
    {
        ParameterRange boundBoundingBox = item.GetResult();
        System.Collections.Generic.List<Node> selectedNodes = ChooseNodes(boundBoundingBox, level);

        // After the decrement, level is the index in selectedNodes of the node that just received
        // the entry.
        selectedNodes.Last().AddEntry(item);
        for (int i = selectedNodes.Count - 1; i >= 0; i--)
            selectedNodes[i].RecomputeEnvelope();
        level--;

        // Splits move upward only while a node holds more than maxChildren entries. A split at
        // index 0 grows a new root.
        while (level >= 0 && selectedNodes[level].GetEntries().Count > maxChildren)
        {
            Node sibling = Split(selectedNodes[level]);

            if (level == 0)
                GrowRoot(sibling);
            else
                selectedNodes[level - 1].AddEntry(sibling);

            level--;
        }
    }

    private void GrowRoot(Node sibling)
    {
        // The tree grows only here, at the top, so all leaves stay at the same depth.
        root = new Node(new System.Collections.Generic.List<IResultProvider> { root, sibling }, root.GetLevel() + 1);
    }

    /// <summary>
    /// Split overflowing tree node into two tree nodes.
    /// </summary>
    /// <param name="node">Node to split</param>
    /// <returns>Newly split tree node</returns>
    private Node Split(Node node)
    {
        SortForSplit(node);

        int num = FindSplitIndex(node.GetEntries());

        System.Collections.Generic.List<IResultProvider> list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Skip(node.GetEntries(), num));
        // The node keeps the entries before num; the entries from num on go to the new sibling at
        // the same level.
        node.GetEntries().RemoveRange(num, node.GetEntries().Count - num);
        node.RecomputeEnvelope();

        return new Node(list, node.GetLevel());
    }

    /// <summary>
    /// Sort given node so that the child tree nodes can be splitted into half without heavy overlapping.
    /// </summary>
    private void SortForSplit(Node node)
    {
        // Each axis is scored in turn. The entries stay in y order unless the x score is strictly
        // smaller, so ties keep y.
        node.GetEntries().Sort(xComparer); // Sort along x

        double a_width = ComputeSplitCost(node.GetEntries());

        node.GetEntries().Sort(yComparer); // Sort along y

        double a_length = ComputeSplitCost(node.GetEntries());

        if (a_width < a_length)
            node.GetEntries().Sort(xComparer);
    }

    /// <summary>
    /// Sums the running cost of the entries in both directions.
    /// </summary>
    private double ComputeSplitCost(System.Collections.Generic.List<IResultProvider> entries)
    {
        // The reversed list scores the same split positions from the other end.
        return ComputeRunningCost(entries) + ComputeRunningCost(entries.AsEnumerable().Reverse().ToList());
    }

    /// <summary>
    /// Grows an envelope over the entries in order and sums its measure at each split position.
    /// </summary>
    private double ComputeRunningCost(System.Collections.Generic.List<IResultProvider> entries)
    {
        // The first minChildren entries always stay together. Example: 10 entries with minChildren
        // 4 give one base term plus k = 4 and 5, so three Margin() terms.
        ParameterRange extent = ParameterRange.Empty();

        int k = 0;
        for (; k < minChildren; k++)
            extent.Expand(entries[k].GetResult());

        double result = extent.Margin();

        for (; k < entries.Count - minChildren; k++)
        {
            extent.Expand(entries[k].GetResult());
            result += extent.Margin();
        }

        return result;
    }

    /// <summary>
    /// Find the best seperator from the child nodes. The seperator whose two halves overlap the least is favored,
    /// then the one with the smaller total area.
    /// </summary>
    private int FindSplitIndex(System.Collections.Generic.List<IResultProvider> entries)
    {
        // Candidate indexes run from minChildren to Count - 1, so the left part always holds at
        // least minChildren entries. Example: 10 entries with minChildren 4 give i = 4..9. The
        // order is by Area() of left.Intersection(right), then by the sum of both Area() values, and ties
        // keep the lowest index.
        return (from k in

                    from i in Enumerable.Range(minChildren, entries.Count - minChildren)

                    let left = ItemList<T>.ComputeEnvelope(entries.Take(i))
                    let right = ItemList<T>.ComputeEnvelope(entries.Skip(i))

                    select new
                    {
                        index = i,
                        area = left.Intersection(right).Area(),
                        circumference = left.Area() + right.Area()
                    }

                orderby k.area, k.circumference

                select k.index
                ).First();
    }

    /// <summary>
    /// Builds a subtree holding all the given entries.
    /// </summary>
    private Node BuildTree(System.Collections.Generic.List<IResultProvider> entries)
    {
        // Height is ceil(log base maxChildren of N), and s is the number of entries the top node
        // gets. Example: N = 100 and M = 9 give height 3 and s = ceil(100 / 81) = 2. AddRange
        // calls this only with at least minChildren >= 2 items, so the log is positive.
        int num = (int)System.Math.Ceiling(System.Math.Log(entries.Count) / System.Math.Log(maxChildren));
        int s = (int)System.Math.Ceiling(entries.Count / System.Math.Pow(maxChildren, num - 1));

        return BuildNode(entries, 0, entries.Count - 1, num, s);
    }

    /// <summary>
    /// Gets max depth.
    /// </summary>
    private int GetHeight(int itemCount)
    {
        return (int)System.Math.Ceiling(System.Math.Log(itemCount) / System.Math.Log(maxChildren));
    }

    /// <summary>
    /// Recursive part of BuildTree() method.
    /// </summary>
    private Node BuildNode(System.Collections.Generic.List<IResultProvider> items, int start, int end, int height, int capacity)
    {
        int length = end - start + 1; // data count
        // The range fits in one node. Above level 1 it is wrapped in a single-child chain down to
        // a leaf.
        if (length <= capacity)
        {
            if (height == 1)
            {
                // leaf node.
                return new Node(System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(items, start), length).ToList(), height);
            }

            // not at bottom level, but has few enough things that they can
            // all be put under a single node.

            // 원본 MaxChildren을 넘기면 바운더리 범위만 나누어지고, 등분(boundingbox)이 제대로 안이루어져서 트리구조가
            // 끝단노드의 데이터 갯수가 MaxChildren 보다 훨씬 적어져서, 결국 같은 데이터 갯수로 중첩되는게 MaxChildren 만큼 돌게 된다.
            return new Node(new System.Collections.Generic.List<IResultProvider> { BuildNode(items, start, end, height - 1, maxChildren) }, height);
        }

        // sort on first co-ordinate.
        items.Sort(start, length, xComparer);

        // sliceNodes is the item count per child. Example: 100 items with capacity 9 give
        // sliceNodes 12 and sliceSize 36. The slices are 36, 36 and 28 items, cut into runs of 12,
        // which yields 9 children.
        int sliceNodes = (length + capacity - 1) / capacity;

        int sliceSize = sliceNodes * (int)System.Math.Ceiling(System.Math.Sqrt(capacity));

        var children = new System.Collections.Generic.List<IResultProvider>(capacity);

        // for each slice, tile in second dimension.
        for (int i = start; i <= end; i += sliceSize)
        {
            // The last slice may be shorter than sliceSize.
            int sliceEnd = System.Math.Min(i + sliceSize - 1, end);

            // sort on second co-ordinate (se).
            items.Sort(i, sliceEnd - i + 1, yComparer);

            for (var j = i; j <= sliceEnd; j += sliceNodes)
            {
                // build a child node.
                children.Add(BuildNode(items, j, System.Math.Min(j + sliceNodes - 1, sliceEnd), height - 1, maxChildren));
            }
        }

        return new Node(children, height);
    }

    /// <summary>
    /// Starts from ParameterRange.Empty() and widens it with each entry through Expand. With no entries the
    /// result is Empty() unchanged.
    /// </summary>
    private static ParameterRange ComputeEnvelope(System.Collections.Generic.IEnumerable<IResultProvider> entries)
    {
        ParameterRange result = ParameterRange.Empty();

        foreach (IResultProvider d in entries)
            result.Expand(d.GetResult());

        return result;
    }

    /// <summary>
    /// Gets every leaf nodes.
    /// </summary>
    private System.Collections.Generic.IEnumerable<T> GetLeaves(Node node)
    {
        // Leaves hold items of type T; every higher level holds only Nodes.
        if (node.IsLeaf())
            return System.Linq.Enumerable.Cast<T>(node.GetEntries());

        return System.Linq.Enumerable.SelectMany(System.Linq.Enumerable.Cast<Node>(node.GetEntries()), GetLeavesOf);
    }

    private System.Collections.Generic.IEnumerable<T> GetLeavesOf(Node node)
    {
        return GetLeaves(node);
    }

    /// <summary>
    /// Tree node. Level 1 holds data items; level L holds Nodes of level L - 1.
    /// </summary>
    internal sealed class Node : IResultProvider
    {
        /// <summary>
        /// Child TreeNodes and/or LeafNodes
        /// </summary>
        private System.Collections.Generic.List<IResultProvider> entries;

        /// <summary>
        /// Level of the node; 1 means a leaf node
        /// </summary>
        private int level;

        /// <summary>
        /// BoundingBox enclosing all child nodes
        /// </summary>
        private ParameterRange envelope;

        /// <summary>Initializes class instance.</summary>
        public Node(System.Collections.Generic.List<IResultProvider> entries, int level)
        {
            SetLevel(level);
            // The list is stored as given, not copied, so later changes made through GetEntries
            // change this node.
            SetEntries(entries);
            RecomputeEnvelope();
        }

        /// <summary>
        /// Add child.
        /// </summary>
        public void AddEntry(IResultProvider entry)
        {
            GetEntries().Add(entry);
            // This only widens the envelope. After an entry is removed, RecomputeEnvelope is
            // needed to shrink it.
            GetResult().Expand(entry.GetResult());
        }

        /// <summary>
        /// Reestimates bounding box.
        /// </summary>
        public void RecomputeEnvelope()
        {
            SetEnvelope(ComputeEnvelope(GetEntries()));
        }

        /// <summary>
        /// Child entries.
        /// </summary>
        public System.Collections.Generic.List<IResultProvider> GetEntries()
        {
            return entries;
        }

        /// <summary>
        /// Child entries.
        /// </summary>
        public void SetEntries(System.Collections.Generic.List<IResultProvider> value)
        {
            entries = value;
        }

        /// <summary>
        /// Tree level.
        /// </summary>
        public int GetLevel()
        {
            return level;
        }

        /// <summary>
        /// Tree level.
        /// </summary>
        public void SetLevel(int value)
        {
            level = value;
        }

        /// <summary>
        /// Determines whether node is bottom node or not.
        /// </summary>
        public bool IsLeaf()
        {
            return GetLevel() == 1;
        }

        /// <summary>
        /// Returns bounding volume.
        /// </summary>
        public ParameterRange GetResult()
        {
            return envelope;
        }

        /// <summary>
        /// Sets bounding volume.
        /// </summary>
        public void SetEnvelope(ParameterRange value)
        {
            envelope = value;
        }
    }
}
