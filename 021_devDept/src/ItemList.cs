using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// R-tree of bounded items. Leaves are at level 1 and hold T; inner nodes hold Node. Leaf entries
/// and nodes are told apart only by type.
/// </summary>
internal sealed class ItemList<T> : IEnumerableSource<T>, IContainer2<T> where T : BaseVisitor
{
    private int m_MaxNodeEntries;

    private int m_MinNodeEntries;

    private EqualityComparer<T> m_Comparer;

    internal ItemList<T>.Node root;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int m_Count;

    public ItemList()
        : this(9)
    {
    }

    public ItemList(int maxChildrenPerNode)
        : this(maxChildrenPerNode, EqualityComparer<T>.Default)
    {
    }

    public ItemList(int maxChildrenPerNode, EqualityComparer<T> equalityComparer)
    {
        // For example, max 9 gives min ceil(3.6) = 4. Max is at least 4 and min is at least 2.
        m_MaxNodeEntries = Math.Max(4, maxChildrenPerNode);
        m_MinNodeEntries = Math.Max(2, (int)Math.Ceiling(m_MaxNodeEntries * 0.4));
        m_Comparer = equalityComparer ?? EqualityComparer<T>.Default;
        Reset();
    }

    private static readonly IComparer<BaseVisitor> m_SortByMinX = Comparers<BaseVisitor>.jok<double>(delegate (BaseVisitor mbr)
    {
        return mbr.CreateBounds().MinX;
    });

    private static readonly IComparer<BaseVisitor> m_SortByMinY = Comparers<BaseVisitor>.jok<double>(delegate (BaseVisitor mbr)
    {
        return mbr.CreateBounds().MinY;
    });

    public int GetCount()
    {
        return m_Count;
    }

    private void SetCount(int value)
    {
        m_Count = value;
    }

    public void Reset()
    {
        root = new Node(new List<BaseVisitor>(), 1);
        SetCount(0);
    }

    public IEnumerable<T> Search()
    {
        var results = EnumerateItems(root).ToList();
        return results;
    }

    public IEnumerable<T> Search(BoundingBox2 rect)
    {
        var results = (from n in FindEntries(rect) select (T)(object)n.Peek()).ToList();
        return results;
    }

    public void Insert(T item)
    {
        Insert(item, root.GetLevel());
        int count = GetCount();
        SetCount(count + 1);
    }

    public void InsertRange(IEnumerable<T> items)
    {
        List<BaseVisitor> list = items.Cast<BaseVisitor>().ToList();

        if (list.Count == 0)
        {
            return;
        }

        // Small batches are inserted one by one. Larger ones are packed into a separate tree and
        // merged in by level.
        if (root.IsLeaf() && root.GetChildren().Count + list.Count < m_MaxNodeEntries)
        {
            foreach (BaseVisitor item in list)
            {
                Insert((T)(object)item);
            }
            return;
        }

        if (list.Count < m_MinNodeEntries)
        {
            foreach (BaseVisitor item2 in list)
            {
                Insert((T)(object)item2);
            }
            return;
        }

        Node node = BulkLoad(list);
        SetCount(GetCount() + list.Count);
        if (root.GetChildren().Count == 0)
        {
            root = node;
        }
        else if (root.GetLevel() == node.GetLevel())
        {
            // If both trees have the same height, children are merged when they fit; otherwise a
            // new root is placed over both.
            if (root.GetChildren().Count + node.GetChildren().Count <= m_MaxNodeEntries)
            {
                foreach (BaseVisitor item3 in node.GetChildren())
                {
                    root.AddChild(item3);
                }
            }
            else
            {
                GrowRoot(node);
            }
        }
        else if (root.GetLevel() < node.GetLevel())
        {
            // A taller packed tree becomes the root, and the old root is inserted into it at its
            // own level.
            Node previous = root;
            root = node;
            node = previous;
            Insert(node, root.GetLevel() - node.GetLevel());
        }
        else
        {
            Insert(node, root.GetLevel() - node.GetLevel());
        }
    }

    public void Remove5(T item)
    {
        T target = item;
        List<Stack<BaseVisitor>> list = FindEntries(target.CreateBounds());
        foreach (Stack<BaseVisitor> path in list.Where(delegate (Stack<BaseVisitor> n)
        {
            return m_Comparer.Equals(target, (T)n.Peek());
        }))
        {
            // The top of the path is the item. It is popped and removed from its parent, then
            // bounds are recomputed up to the root.
            BaseVisitor found = path.Pop();
            (path.Peek() as Node).GetChildren().Remove(found);
            SetCount(GetCount() - 1);
            while (path.Count > 0)
            {
                (path.Peek() as Node).RefreshBounds();
                path.Pop();
            }
        }
    }

    private List<Stack<BaseVisitor>> FindEntries(BoundingBox2 rect)
    {
        Node node = root;
        if (!node.CreateBounds().Overlaps(rect))
        {
            return new List<Stack<BaseVisitor>>();
        }
        List<Stack<BaseVisitor>> list = new List<Stack<BaseVisitor>>();
        Queue<Stack<BaseVisitor>> queue = new Queue<Stack<BaseVisitor>>();
        Stack<BaseVisitor> stack = new Stack<BaseVisitor>();
        stack.Clear();
        stack.Push(node);
        queue.Enqueue(stack);
        do
        {
            Stack<BaseVisitor> stack2 = queue.Dequeue();
            foreach (BaseVisitor item in (stack2.Peek() as Node).GetChildren())
            {
                if (item.CreateBounds().Overlaps(rect))
                {
                    // The Stack(IEnumerable) constructor pushes in enumeration order, so the
                    // reversed copy keeps root at the bottom and the newest entry on top.
                    Stack<BaseVisitor> stack3 = new Stack<BaseVisitor>(stack2.Reverse());
                    stack3.Push(item);
                    if (item is T)
                    {
                        list.Add(stack3);
                    }
                    else
                    {
                        queue.Enqueue(stack3);
                    }
                }
            }
        }
        while (queue.Count != 0);
        return list;
    }

    private List<Node> ChooseLeafPath(BoundingBox2 mbrToBeInserted, int insertLevelOfTreeIndex)
    {
        List<Node> list = new List<Node>();
        Node node = root;
        while (true)
        {
            list.Add(node);
            // Descent stops at a leaf or at the target depth. For example, root level 3 and an
            // inserted node of level 1 give depth 2, so the node lands under a level-2 node.
            if (node.IsLeaf() || list.Count == insertLevelOfTreeIndex)
            {
                return list;
            }
            node = node.GetChildren().Select(delegate (BaseVisitor chld)
            {
                // Picks the child whose bounds, unioned with the new box, have the smallest area;
                // ties go to the smaller current area.
                return new Triple2<double, double, Node>(chld.CreateBounds().Union(mbrToBeInserted).Area(), chld.CreateBounds().Area(), chld as Node);
            }).OrderBy(delegate (Triple2<double, double, Node> a)
            {
                return a.GetFirst();
            }).ThenBy(delegate (Triple2<double, double, Node> b)
            {
                return b.GetSecond();
            }).Select(delegate (Triple2<double, double, Node> c)
            {
                return c.GetThird();
            }).First();
        }
    }

    private void Insert(BaseVisitor nodeToBeInserted, int insertLevelOfTreeIndex)
    {
        BoundingBox2 bounds = nodeToBeInserted.CreateBounds();
        List<Node> list = ChooseLeafPath(bounds, insertLevelOfTreeIndex);
        Node target = list.Last();
        target.AddChild(nodeToBeInserted);
        for (int i = list.Count - 1; i >= 0; i--)
            list[i].RefreshBounds();
        // Walks back up the path splitting every overflowing node. An overflowing root adds a
        // level through GrowRoot.
        while (--insertLevelOfTreeIndex >= 0 && list[insertLevelOfTreeIndex].GetChildren().Count > m_MaxNodeEntries)
        {
            Node sibling = SplitNode(list[insertLevelOfTreeIndex]);
            if (insertLevelOfTreeIndex == 0)
            {
                GrowRoot(sibling);
            }
            else
            {
                list[insertLevelOfTreeIndex - 1].AddChild(sibling);
            }
        }
    }

    private void GrowRoot(Node sibling)
    {
        List<BaseVisitor> list = new List<BaseVisitor>();
        list.Add(root);
        list.Add(sibling);
        root = new Node(list, root.GetLevel() + 1);
    }

    private Node SplitNode(Node updatedOrSplittedLeafNode)
    {
        ChooseSplitAxis(updatedOrSplittedLeafNode);
        int splitIndex = ChooseSplitIndex(updatedOrSplittedLeafNode.GetChildren());
        List<BaseVisitor> movedChildren = updatedOrSplittedLeafNode.GetChildren().Skip(splitIndex).ToList();
        updatedOrSplittedLeafNode.GetChildren().RemoveRange(splitIndex, updatedOrSplittedLeafNode.GetChildren().Count - splitIndex);
        updatedOrSplittedLeafNode.RefreshBounds();
        return new Node(movedChildren, updatedOrSplittedLeafNode.GetLevel());
    }

    private void ChooseSplitAxis(Node updatedOrSplittedLeafNode)
    {
        // Sorts by each axis and compares margin sums. Children stay sorted by Y unless X gives
        // the smaller sum, because ChooseSplitIndex relies on this order.
        updatedOrSplittedLeafNode.GetChildren().Sort(m_SortByMinX);
        double num = GetMarginSum(updatedOrSplittedLeafNode.GetChildren());
        updatedOrSplittedLeafNode.GetChildren().Sort(m_SortByMinY);
        double num2 = GetMarginSum(updatedOrSplittedLeafNode.GetChildren());
        if (num < num2)
        {
            updatedOrSplittedLeafNode.GetChildren().Sort(m_SortByMinX);
        }
    }

    private double GetMarginSum(List<BaseVisitor> items)
    {
        double num = GetMarginValue(items) + GetMarginValue(items.AsEnumerable().Reverse().ToList());
        return num;
    }

    private double GetMarginValue(List<BaseVisitor> children)
    {
        // An inverted box lets the first Extend set the bounds.
        BoundingBox2 box = BoundingBox2.Inverted();
        for (int i = 0; i < m_MinNodeEntries; i++)
        {
            box.Extend(children[i].CreateBounds());
        }
        double num = box.Perimeter();
        // Adds up the perimeters of the growing prefix boxes between the two minimum-size ends.
        for (int j = m_MinNodeEntries; j < children.Count - m_MinNodeEntries; j++)
        {
            box.Extend(children[j].CreateBounds());
            num += box.Perimeter();
        }
        double result = num;
        return result;
    }

    private int ChooseSplitIndex(List<BaseVisitor> items)
    {
        // Candidate cuts run from the minimum index to Count-1. The cut with the least overlap
        // wins, then the one with the least total area.
        int result = Enumerable.Range(m_MinNodeEntries, items.Count - m_MinNodeEntries).Select(delegate (int idx)
        {
            BoundingBox2 first = GetBounds(items.Take(idx));
            BoundingBox2 second = GetBounds(items.Skip(idx));
            double overlap = first.Intersect(second).Area();
            double area = first.Area() + second.Area();
            return new Triple<int, double, double>(idx, overlap, area);
        }).OrderBy(delegate (Triple<int, double, double> a)
        {
            return a.GetSecond();
        }).ThenBy(delegate (Triple<int, double, double> b)
        {
            return b.GetThird();
        }).Select(delegate (Triple<int, double, double> c)
        {
            return c.GetFirst();
        })
            .First();
        return result;
    }

    private Node BulkLoad(List<BaseVisitor> entries)
    {
        int height = GetTreeHeight(entries.Count);
        // For 100 entries and 9 per node, height is ceil(2.096) = 3 and the top node takes
        // ceil(100/81) = 2 entries.
        int num = (int)Math.Ceiling(entries.Count / Math.Pow(m_MaxNodeEntries, height - 1));
        Node result = BuildPacked(entries, 0, entries.Count - 1, height, num);
        return result;
    }

    private int GetTreeHeight(int size)
    {
        // A size of 1 gives height 0; InsertRange only bulk-loads at least m_MinNodeEntries, which
        // is 2 or more.
        int result = (int)Math.Ceiling(Math.Log(size) / Math.Log(m_MaxNodeEntries));
        return result;
    }

    private Node BuildPacked(List<BaseVisitor> entries, int firstIndex, int lastIndex, int height, int maxEntriesPerLeafOrNode)
    {
        int num = lastIndex - firstIndex + 1;
        Node result;
        if (num <= maxEntriesPerLeafOrNode)
        {
            if (height == 1)
            {
                result = new Node((from chld in entries.Skip(firstIndex).Take(num)
                                   select chld).ToList(), height);
            }
            else
            {
                // A run that fits above level 1 is wrapped in single-child nodes, so all leaves
                // end up at level 1.
                Node node = BuildPacked(entries, firstIndex, lastIndex, height - 1, m_MaxNodeEntries);
                result = new Node(new List<BaseVisitor> { node }, height);
            }
        }
        else
        {
            entries.Sort(firstIndex, num, m_SortByMinX);
            // Sort-tile packing. For example, 100 entries with 9 per node give runs of 12 and
            // slices of 36. The slices are cut by X, each is sorted by Y, and each is split into
            // runs.
            int num2 = (num + (maxEntriesPerLeafOrNode - 1)) / maxEntriesPerLeafOrNode;
            int num3 = num2 * (int)Math.Ceiling(Math.Sqrt(maxEntriesPerLeafOrNode));
            List<BaseVisitor> list = new List<BaseVisitor>(maxEntriesPerLeafOrNode);
            int num4 = firstIndex;
            while (num4 <= lastIndex)
            {
                int num5 = Math.Min(num4 + num3 - 1, lastIndex);
                entries.Sort(num4, num5 - num4 + 1, m_SortByMinY);
                int num6 = num4;
                while (num6 <= num5)
                {
                    list.Add(BuildPacked(entries, num6, Math.Min(num6 + num2 - 1, num5), height - 1, m_MaxNodeEntries));
                    num6 += num2;
                }

                num4 += num3;
            }
            result = new Node(list, height);
        }
        return result;
    }

    private static BoundingBox2 GetBounds(IEnumerable<BaseVisitor> children)
    {
        BoundingBox2 box = BoundingBox2.Inverted();
        foreach (BaseVisitor child in children)
        {
            box.Extend(child.CreateBounds());
        }
        BoundingBox2 result = box;
        return result;
    }

    private IEnumerable<T> EnumerateItems(Node node)
    {
        if (node.IsLeaf())
        {
            return node.GetChildren().Cast<T>();
        }
        return node.GetChildren().Cast<Node>().SelectMany(child => EnumerateItems(child));
    }

    internal sealed class Node : BaseVisitor
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<BaseVisitor> m_children;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int m_level;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BoundingBox2 m_box;

        public Node(List<BaseVisitor> children, int level)
        {
            SetLevel(level);
            SetChildren(children);
            RefreshBounds();
        }

        public void AddChild(BaseVisitor node)
        {
            GetChildren().Add(node);
            // Bounds only grow here. Removing a child needs RefreshBounds.
            CreateBounds().Extend(node.CreateBounds());
        }

        public void RefreshBounds()
        {
            SetBounds(ItemList<T>.GetBounds(GetChildren()));
        }

        public List<BaseVisitor> GetChildren()
        {
            return m_children;
        }

        public void SetChildren(List<BaseVisitor> value)
        {
            m_children = value;
        }

        public int GetLevel()
        {
            return m_level;
        }

        public void SetLevel(int value)
        {
            m_level = value;
        }

        public bool IsLeaf()
        {
            bool result = GetLevel() == 1;
            return result;
        }

        public override BoundingBox2 CreateBounds()
        {
            return m_box;
        }

        public void SetBounds(BoundingBox2 value)
        {
            m_box = value;
        }
    }
}
