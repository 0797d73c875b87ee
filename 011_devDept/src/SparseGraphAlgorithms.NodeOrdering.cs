internal static partial class SparseGraphAlgorithms
{
    /// <summary>
    /// Inverts a CSR list of element nodes (element e holds values[rowStarts[e]] up to
    /// values[rowStarts[e + 1]]) into a CSR list of the elements at each node (offsets into
    /// adjacency), each node's elements in increasing order. uint.MaxValue entries are empty and
    /// skipped; the node count is the largest node id plus one. The counts are filled whole, so a
    /// fresh or reused offsets vector gives the same result.
    /// </summary>
    public static int ComputeNodeOrdering(UIntVector rowStarts, UIntVector values, UIntVector offsets, UIntVector adjacency, bool fresh)
    {
        uint element, position, node, valueEnd;
        uint elementCount = rowStarts.GetLength() - 1u;
        uint nodeCount = 0u;
        offsets.Clear();
        adjacency.Clear();
        for (position = values.GetBaseOffset(); position < values.GetEndOffset(); position++)
        {
            node = values.GetValueAt(position);
            if (node != uint.MaxValue && node >= nodeCount)
            {
                nodeCount = node + 1u;
            }
        }

        if (!offsets.ResizeFill(nodeCount + 1u, 0u))
        {
            return -199;
        }

        // First pass: offsets[node + 1] counts the elements at node.
        for (element = 0u; element < elementCount; element++)
        {
            valueEnd = values.GetBaseOffset() + rowStarts.GetValueAt(element + 1u);
            for (position = values.GetBaseOffset() + rowStarts.GetValueAt(element); position < valueEnd; position++)
            {
                node = values.GetValueAt(position);
                if (node != uint.MaxValue)
                {
                    offsets.SetAt(node + 1u, offsets.GetValueAt(node + 1u) + 1u);
                }
            }
        }

        for (node = 1u; node <= nodeCount; node++)
        {
            offsets.SetAt(node, offsets.GetValueAt(node) + offsets.GetValueAt(node - 1u));
        }

        if (!adjacency.Resize(offsets.GetValueAt(nodeCount)))
        {
            offsets.Reset();
            return -199;
        }

        // Second pass: each element is written at its node's next free slot; elements are visited
        // in order, so every node's list comes out sorted.
        uint[] next = new uint[nodeCount];
        for (node = 0u; node < nodeCount; node++)
        {
            next[node] = offsets.GetValueAt(node);
        }

        for (element = 0u; element < elementCount; element++)
        {
            valueEnd = values.GetBaseOffset() + rowStarts.GetValueAt(element + 1u);
            for (position = values.GetBaseOffset() + rowStarts.GetValueAt(element); position < valueEnd; position++)
            {
                node = values.GetValueAt(position);
                if (node != uint.MaxValue)
                {
                    adjacency.SetAt(next[node], element);
                    next[node]++;
                }
            }
        }

        return 0;
    }
}
