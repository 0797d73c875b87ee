using System;
using System.Collections.Generic;

/// <summary>
/// Rebuilds a JT topologically compressed mesh in its dual form (nodes are the polygons, groups the
/// mesh vertices) from the symbols SystemAssembler hands out, one connected component at a time.
/// A seed node opens all its groups; then the active group with the fewest empty slots takes a new
/// node in its first empty slot after a known one, and each still empty slot of that node gets a
/// new group or, when the split symbol says so, an active group by position. Slots are kept
/// consistently oriented: where the groups at slots j and j + 1 of a node meet, the node before it
/// in the first is the node after it in the second, so every link also fills what it implies.
/// </summary>
internal sealed class SpanningTreeBuilder
{
    private readonly SystemAssembler source;
    private TopologyStore graph;
    private List<int> active;
    private int attributeCount;

    public SpanningTreeBuilder(SystemAssembler source)
    {
        this.source = source;
    }

    public TopologyStore GetGraph()
    {
        return graph;
    }

    public void Run()
    {
        graph = new TopologyStore();
        active = new List<int>();
        attributeCount = 0;
        while (RunComponent())
        {
        }
    }

    private bool RunComponent()
    {
        int seed = NewNode(false);
        if (seed < 0)
        {
            return false;
        }
        for (int slot = 0; slot < graph.GetNodeSection(seed); slot++)
        {
            if (graph.GetNodeLink(seed, slot) == -1)
            {
                Link(seed, slot, NewGroup(seed), 0);
            }
        }
        int group;
        while ((group = NextActive()) >= 0)
        {
            int degree = graph.GetGroupIndex(group);
            for (int slot = 0; slot < degree; slot++)
            {
                if (graph.GetGroupLink(group, slot) == -1 && graph.GetGroupLink(group, Wrap(slot - 1, degree)) != -1)
                {
                    int node = NewNode(true);
                    Link(node, 0, group, slot);
                    FillNode(node);
                    break;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Gives every empty slot of the node a group, walking on from its known slots.
    /// </summary>
    private void FillNode(int node)
    {
        int valence = graph.GetNodeSection(node);
        for (int step = 1; step < valence; step++)
        {
            if (graph.GetNodeLink(node, step) != -1)
            {
                continue;
            }
            int split = source.NextTail();
            if (split > 0)
            {
                int position = source.NextCode();
                if (position < 0 || position >= active.Count)
                {
                    throw new ArgumentException("Topology decoder: split position " + position.ToString() + " of " + active.Count.ToString() + " active groups");
                }
                int group = active[position];
                int degree = graph.GetGroupIndex(group);
                int slot = 0;
                while (slot < degree && !(graph.GetGroupLink(group, slot) == -1 && graph.GetGroupLink(group, Wrap(slot - 1, degree)) != -1))
                {
                    slot++;
                }
                if (slot == degree)
                {
                    throw new ArgumentException("Topology decoder: split group " + group.ToString() + " has no open slot");
                }
                Link(node, step, group, slot);
            }
            else
            {
                Link(node, step, NewGroup(node), 0);
            }
        }
    }

    /// <summary>
    /// Reads a node's valence, group and flags; -1 when the valences run out before a component.
    /// </summary>
    private int NewNode(bool required)
    {
        int valence = source.NextFirst();
        if (valence < 0 && !required)
        {
            return -1;
        }
        if (valence <= 0)
        {
            throw new ArgumentException("Topology decoder: bad node valence " + valence.ToString());
        }
        int node = graph.NodeCount();
        graph.AddNode(node, valence, source.NextSecond());
        graph.SetNodeAnchor(node, source.NextThird());
        return node;
    }

    /// <summary>
    /// Reads a group's degree in the context of the node it opens from, then its attribute mask:
    /// each set bit starts a new attribute at that slot.
    /// </summary>
    private int NewGroup(int node)
    {
        int degree = source.NextRowValue(source.ClassifyRow(node, graph));
        if (degree <= 0)
        {
            throw new ArgumentException("Topology decoder: bad group degree " + degree.ToString());
        }
        int group = graph.GroupCount();
        int attributes = 0;
        if (degree > 64)
        {
            BitSet mask = graph.AddPattern();
            source.CopyBits(mask, degree);
            for (int bit = 0; bit < degree; bit++)
            {
                if (mask.IsBitSet(bit)) attributes++;
            }
            graph.AddGroup(group, degree, attributes, mask, 0);
        }
        else
        {
            long mask = source.ReadMask(Math.Min(7, Math.Max(0, degree - 2)));
            for (int bit = 0; bit < degree; bit++)
            {
                if ((mask & (1L << bit)) != 0) attributes++;
            }
            graph.AddGroup(group, degree, attributes, mask, 0);
        }
        for (int slot = 0; slot < attributes; slot++)
        {
            graph.SetGroupEdge(group, slot, attributeCount++);
        }
        active.Add(group);
        return group;
    }

    /// <summary>
    /// The active group with the fewest empty slots; groups found full are dropped.
    /// </summary>
    private int NextActive()
    {
        int best = -1;
        int bestEmpty = int.MaxValue;
        for (int i = active.Count - 1; i >= 0; i--)
        {
            int empty = graph.GetGroupParent(active[i]);
            if (empty <= 0)
            {
                active.RemoveAt(i);
            }
            else if (empty <= bestEmpty)
            {
                best = active[i];
                bestEmpty = empty;
            }
        }
        return best;
    }

    /// <summary>
    /// Links node slot j with group slot i, then fills what the orientation implies: the nodes
    /// shared with the groups at j - 1 and j + 1, and the groups shared with the nodes at i - 1 and
    /// i + 1.
    /// </summary>
    private void Link(int node, int j, int group, int i)
    {
        int oldGroup = graph.GetNodeLink(node, j);
        int oldNode = graph.GetGroupLink(group, i);
        if (oldGroup == group && oldNode == node)
        {
            return;
        }
        if (oldGroup != -1 || oldNode != -1)
        {
            throw new ArgumentException("Topology decoder: node " + node.ToString() + " and group " + group.ToString() + " do not fit");
        }
        graph.SetNodeLink(node, j, group);
        graph.SetGroupLink(group, i, node);
        int valence = graph.GetNodeSection(node);
        int degree = graph.GetGroupIndex(group);
        int next = graph.GetNodeLink(node, Wrap(j + 1, valence));
        if (next != -1)
        {
            JoinNodes(group, Wrap(i - 1, degree), next, Wrap(graph.FindGroupLinkIndex(next, node) + 1, graph.GetGroupIndex(next)));
        }
        int previous = graph.GetNodeLink(node, Wrap(j - 1, valence));
        if (previous != -1)
        {
            JoinNodes(previous, Wrap(graph.FindGroupLinkIndex(previous, node) - 1, graph.GetGroupIndex(previous)), group, Wrap(i + 1, degree));
        }
        int after = graph.GetGroupLink(group, Wrap(i + 1, degree));
        if (after != -1)
        {
            JoinGroups(node, Wrap(j - 1, valence), after, Wrap(graph.FindNodeLinkIndex(after, group) + 1, graph.GetNodeSection(after)));
        }
        int before = graph.GetGroupLink(group, Wrap(i - 1, degree));
        if (before != -1)
        {
            JoinGroups(before, Wrap(graph.FindNodeLinkIndex(before, group) - 1, graph.GetNodeSection(before)), node, Wrap(j + 1, valence));
        }
    }

    /// <summary>
    /// The node at slot a of group p (before the shared node) is the node at slot b of group q
    /// (after it); around that node q comes right before p.
    /// </summary>
    private void JoinNodes(int p, int a, int q, int b)
    {
        int first = graph.GetGroupLink(p, a);
        int second = graph.GetGroupLink(q, b);
        if (first != -1 && second == -1)
        {
            Link(first, Wrap(graph.FindNodeLinkIndex(first, p) - 1, graph.GetNodeSection(first)), q, b);
        }
        else if (second != -1 && first == -1)
        {
            Link(second, Wrap(graph.FindNodeLinkIndex(second, q) + 1, graph.GetNodeSection(second)), p, a);
        }
        else if (first != second)
        {
            throw new ArgumentException("Topology decoder: groups " + p.ToString() + " and " + q.ToString() + " disagree");
        }
    }

    /// <summary>
    /// The group at slot a of node p (before the shared group) is the group at slot b of node q
    /// (after it); in that group q comes right before p.
    /// </summary>
    private void JoinGroups(int p, int a, int q, int b)
    {
        int first = graph.GetNodeLink(p, a);
        int second = graph.GetNodeLink(q, b);
        if (first != -1 && second == -1)
        {
            Link(q, b, first, Wrap(graph.FindGroupLinkIndex(first, p) - 1, graph.GetGroupIndex(first)));
        }
        else if (second != -1 && first == -1)
        {
            Link(p, a, second, Wrap(graph.FindGroupLinkIndex(second, q) + 1, graph.GetGroupIndex(second)));
        }
        else if (first != second)
        {
            throw new ArgumentException("Topology decoder: nodes " + p.ToString() + " and " + q.ToString() + " disagree");
        }
    }

    private static int Wrap(int index, int count)
    {
        return ((index % count) + count) % count;
    }
}
