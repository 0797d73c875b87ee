internal static partial class SparseGraphAlgorithms
{
    /// <summary>
    /// Renumbers indices in place to 0, 1, 2, ... in order of first appearance and appends each
    /// distinct original value to uniqueValues. Entries equal to uint.MaxValue count as empty and
    /// are left as they are. Example: [7, 3, 7, MaxValue, 3] becomes [0, 1, 0, MaxValue, 1] with
    /// uniqueValues [7, 3]. Returns 0 on success, or -199 when lookup cannot be resized or the
    /// counts disagree.
    /// </summary>
    public static int RemapIndices(UIntVector indices, UIntVector uniqueValues, UIntVector lookup, bool lookupIsFresh)
    {
        uint position, counter, lookupPosition, nextId, lookupBase, value ;
        uint count = indices.GetLength();
        uniqueValues.Clear();
        lookup.Clear();
        if (indices.IsEmpty())
        {
            return 0;
        }

        uint oldValue;
        // lookup needs one slot for each possible value, so it is sized to the largest index plus
        // one.
        uint size = MeshUtilities2.GetMaxIndex(indices) + 1U;
        if (!lookup.Resize(size))
        {
            return -199;
        }

        // Both branches leave every slot the next pass reads set to uint.MaxValue. A fresh lookup
        // is filled whole, while an existing one has only the slots named by indices reset, which
        // is enough because no other slot is read.
        if (lookupIsFresh)
        {
            lookup.Fill(uint.MaxValue);
        }
        else
        {
            position =  indices.GetBaseOffset();
            lookupBase =  lookup.GetBaseOffset();
            counter = 0u;
            while (counter < count)
            {
                oldValue =  indices.GetValueAt(position);
                if (oldValue != uint.MaxValue)
                {
                    lookupPosition =  lookupBase + oldValue;
                    lookup.SetAt(lookupPosition, uint.MaxValue);
                }
                ++counter;
                ++position;
            }
        }

        position =  indices.GetBaseOffset();
        lookupBase =  lookup.GetBaseOffset();
        counter = nextId = 0u;
        while (counter < count)
        {
            value =  indices.GetValueAt(position);
            if (value != uint.MaxValue)
            {
                lookupPosition =  lookupBase + value;
                // A slot still at uint.MaxValue marks a value not seen before, which gets the next
                // new id; later occurrences of that value reuse the stored id.
                if (lookup.GetValueAt(lookupPosition) == uint.MaxValue)
                {
                    uniqueValues.Append(value);
                    lookup.SetAt(lookupPosition, nextId);
                    ++nextId;
                }

                indices.SetAt(position, lookup.GetValueAt(lookupPosition));
            }
            ++counter;
            ++position;
        }

        if (uniqueValues.GetLength() != nextId)
        {
            return -199;
        }

        return 0;
    }

    /// <summary>
    /// Checks that offsets and values fit together as row starts and their data. Two empty vectors
    /// pass, and non-empty offsets with empty values pass when VectorMath.Contains finds 0 in
    /// offsets. Otherwise offsets must pass MeshElementUtils.IsSorted and end at the length of
    /// values, so offsets [0, 2, 5] fit five values.
    /// </summary>
    public static bool AreStructurallyEqual(UIntVector offsets, UIntVector values)
    {
        if (offsets.IsEmpty())
        {
            return values.IsEmpty();
        }

        if (values.IsEmpty())
        {
            return VectorMath.Contains(offsets, 0u);
        }

        if (!MeshElementUtils.IsSorted(offsets))
        {
            return false;
        }

        if (offsets.Last() != values.GetLength())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Treats each grid row as one element whose entries are node ids, packs the rows, and hands
    /// them to ComputeNodeOrdering to fill offsets and adjacency. BuildAdjacency(grid, offsets,
    /// adjacency) reads those outputs back as nodeStarts and nodeElements.
    /// </summary>
    public static int BuildGraphStructure(PixelGrid grid, UIntVector offsets, UIntVector adjacency, bool fresh)
    {
        UIntVector values;
        uint width =  grid.GetWidth();
        UIntVector rowStarts;
        uint source;
        uint height =  grid.GetHeight();
        uint row;
        uint pitch =  grid.GetPitch();
        rowStarts = new UIntVector(height + 1u);
        values = new UIntVector();
        offsets.Clear();
        adjacency.Clear();
        // An empty grid yields offsets [0] and an empty adjacency, which is a valid empty
        // row-start layout.
        if (grid.IsEmpty())
        {
            offsets.ResizeFill(1u, 0u);
            return 0;
        }

        // When rows carry no padding, the grid storage is used as is. Otherwise only the first
        // width entries of each pitch-long row are copied, so values holds width * height entries
        // packed row after row.
        if (width ==  pitch)
        {
            values = grid.ToBase();
        }
        else
        {
            if (!values.Resize(width * height))
            {
                return -199;
            }

            source =  grid.GetBaseOffset();
            uint target = values.GetBaseOffset();
            row = 0u;
            while (row < height)
            {
                target = ArrayFiller.CopyRange(source, source + width, (UIntVector)grid, target, values);
                ++row;
                source = source + pitch;
            }
        }

        // rowStarts gets height + 1 boundaries so that row r spans rowStarts[r]..rowStarts[r+1];
        // with width 4 and height 3 these are 0, 4, 8, 12.
        ArrayFiller.FillSequential(rowStarts, 0u, rowStarts.GetLength());
        VectorMath.Scale(width, rowStarts);
        return ComputeNodeOrdering(rowStarts, values, offsets, adjacency, fresh);
    }

    /// <summary>
    /// Builds each node's neighbour list in compressed form. For node n, every element listed in
    /// nodeElements between nodeStarts[n] and nodeStarts[n+1] contributes its values between
    /// rowStarts[element] and rowStarts[element+1]. Each neighbour is kept once, node n itself and
    /// uint.MaxValue entries are skipped, and offsets holds running totals. Example: node 0 in
    /// elements [0, 1, 2] and [0, 2, 3] gets neighbours 1, 2, 3, and offsets[1] = 3. Every
    /// neighbour id must be below nodeCount because it indexes marker.
    /// </summary>
    public static int BuildAdjacency(UIntVector rowStarts, UIntVector values, UIntVector nodeStarts, UIntVector nodeElements, UIntVector offsets, UIntVector adjacency)
    {
        uint node;
        UIntVector marker = new UIntVector();
        offsets.Clear();
        adjacency.Clear();
        // Empty values give offsets [0] whatever nodeStarts holds.
        if (values.IsEmpty())
        {
            offsets.ResizeFill(1u, 0u);
            return 0;
        }

        uint total, neighbor, element;
        uint nodeCount = nodeStarts.GetLength() - 1u;
        if (!offsets.Resize(nodeCount + 1u))
        {
            return -199;
        }

        if (!marker.Resize(nodeCount))
        {
            offsets.Reset();
            return -199;
        }

        // marker[v] == n records that v is already taken for node n. Setting marker[n] first
        // excludes the node itself, and since each node marks with its own number, marker needs no
        // clearing between nodes.
        marker.Fill(uint.MaxValue);
        total = 0u;
        offsets.SetAt(0u, 0u);
        node = 0u;
        uint elementPos, valuePos, secondElementPos, secondValuePos, mark, end, valueEnd;
        // The first pass only counts, so that adjacency can be sized exactly before anything is
        // written.
        for (; node < nodeCount; node++)
        {
            mark = node;
            marker.SetAt(node, mark);
            uint start =  nodeStarts.GetValueAt(node);
            end =  nodeStarts.GetValueAt(node + 1u);
            for (elementPos = start; elementPos < end; elementPos++)
            {
                element =  nodeElements.GetValueAt(elementPos);
                uint valueStart =  values.GetBaseOffset() + rowStarts.GetValueAt(element);
                valueEnd =  values.GetBaseOffset() + rowStarts.GetValueAt(element + 1u);
                for (valuePos = valueStart; valuePos < valueEnd; valuePos++)
                {
                    neighbor =  values.GetValueAt(valuePos);
                    if (neighbor != uint.MaxValue && marker.GetValueAt(neighbor) !=  node)
                    {
                        mark = node;
                        marker.SetAt(neighbor, mark);
                        ++total;
                    }
                }
            }
            offsets.SetAt(node + 1u, total);
        }

        // On failure offsets is reset as well, so offsets is never left without a matching
        // adjacency.
        if (!adjacency.Resize(total))
        {
            offsets.Reset();
            return -199;
        }

        // The second pass repeats the first in the same order, so the neighbours written for node
        // n land exactly between offsets[n] and offsets[n+1].
        total = 0u;
        marker.Fill(uint.MaxValue);
        node = 0u;
        for (; node < nodeCount; node++)
        {
            marker.SetAt(node, node);
            uint secondStart =  nodeStarts.GetValueAt(node);
            end =  nodeStarts.GetValueAt(node + 1u);
            for (secondElementPos = secondStart; secondElementPos < end; secondElementPos++)
            {
                element =  nodeElements.GetValueAt(secondElementPos);
                uint secondValueStart =  values.GetBaseOffset() + rowStarts.GetValueAt(element);
                valueEnd =  values.GetBaseOffset() + rowStarts.GetValueAt(element + 1u);
                for (secondValuePos = secondValueStart; secondValuePos < valueEnd; secondValuePos++)
                {
                    neighbor =  values.GetValueAt(secondValuePos);
                    if (neighbor != uint.MaxValue && marker.GetValueAt(neighbor) !=  node)
                    {
                        marker.SetAt(neighbor, node);
                        adjacency.SetAt(total, neighbor);
                        ++total;
                    }
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Packs the grid rows the same way BuildGraphStructure does and uses them as the elements that
    /// nodeStarts and nodeElements refer to.
    /// </summary>
    public static int BuildAdjacency(PixelGrid grid, UIntVector nodeStarts, UIntVector nodeElements, UIntVector offsets, UIntVector adjacency)
    {
        UIntVector values;
        uint width =  grid.GetWidth();
        UIntVector rowStarts;
        uint source;
        uint height =  grid.GetHeight();
        uint row;
        uint pitch =  grid.GetPitch();
        rowStarts = new UIntVector(height + 1u);
        values = new UIntVector();
        offsets.Clear();
        adjacency.Clear();
        if (grid.IsEmpty())
        {
            offsets.ResizeFill(1u, 0u);
            return 0;
        }

        if (width ==  pitch)
        {
            values = grid.ToBase();
        }
        else
        {
            if (!values.Resize(width * height))
            {
                return -199;
            }

            source =  grid.GetBaseOffset();
            uint target = values.GetBaseOffset();
            row = 0u;
            while (row < height)
            {
                target = ArrayFiller.CopyRange(source, source + width, (UIntVector)grid, target, values);
                ++row;
                source = source + pitch;
            }
        }

        ArrayFiller.FillSequential(rowStarts, 0u, rowStarts.GetLength());
        VectorMath.Scale(width, rowStarts);
        return BuildAdjacency(rowStarts, values, nodeStarts, nodeElements, offsets, adjacency);
    }

    /// <summary>
    /// Runs the two grid steps in order: BuildGraphStructure with a fresh lookup to get the node
    /// lists, then the adjacency built from them. A negative result from the first step is returned
    /// without building the adjacency.
    /// </summary>
    public static int BuildAdjacency(PixelGrid grid, UIntVector offsets, UIntVector adjacency)
    {
        UIntVector nodeStarts = new UIntVector();
        UIntVector nodeElements = new UIntVector();
        int result = BuildGraphStructure(grid, nodeStarts, nodeElements, true);
        if (result >= 0)
        {
            result = BuildAdjacency(grid, nodeStarts, nodeElements, offsets, adjacency);
        }

        return result;
    }
}
