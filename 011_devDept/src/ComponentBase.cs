/*
 * Keeps a set of node indices as a growable list of flags with a running count of set entries. It
 * also keeps two hash sets of node pairs, primary and secondary, each hashed by its own comparer.
 * Mark rebuilds everything from a node vector and a grid: it clears state, resets the primary
 * comparer to the grid's height, recreates both sets, flags the nodes and adds one pair per grid
 * row. As an edge filter, ContainsEdge accepts a pair that is in the primary set, also requiring
 * both endpoints to be flagged when includeEndpoints is on.
 */
using System.Collections.Generic;
using System;

#nullable disable
internal class ComponentBase : ShellGenerator.EdgeFilter
{
    /// <summary>
    /// Number of true entries in flags, kept in step by SetFlag, UnionWith and ClearFlags.
    /// </summary>
    protected uint trueCount;
    protected List<bool> flags = new List<bool>();
    public bool includeEndpoints;
    public Segment2.SegmentEqualityComparer pairHasher = new Segment2.SegmentEqualityComparer(8);
    protected HashSet<Segment2> primaryPairs = new HashSet<Segment2>();
    public Segment2.SegmentEqualityComparer secondaryHasher = new Segment2.SegmentEqualityComparer(8);
    protected HashSet<Segment2> secondaryPairs = new HashSet<Segment2>();

    public ComponentBase(bool includeEndpoints)
    {
        this.trueCount = 0U;
        this.includeEndpoints = includeEndpoints;
        // Both sets are built on their comparers, so membership follows the comparers' equality.
        this.primaryPairs = new HashSet<Segment2>((IEqualityComparer<Segment2>) this.pairHasher);
        this.secondaryPairs = new HashSet<Segment2>((IEqualityComparer<Segment2>) this.secondaryHasher);
    }

    public virtual void Mark(Configuration.ErrorCatalog catalog, bool keepSecondary) => this.Mark(catalog.NodeFlags, catalog.FaceData, keepSecondary);

    public void Mark(UIntVector nodes, PixelGrid grid, bool keepSecondary)
    {
        // Capacity reserves room up to the larger of the two limits, plus one; SetFlag still grows
        // the list beyond that when needed.
        uint nodeLimit = 0;
        uint gridLimit = 0;
        this.Reset();
        if (!nodes.IsEmpty())
            nodeLimit = VectorMath.Min(nodes);
        if (!grid.IsEmpty())
            gridLimit = MathUtilities.MaxDepth(grid);
        this.flags.Capacity = Convert.ToInt32(Math.Max(nodeLimit, gridLimit)) + 1;
        this.pairHasher.Reset((int) grid.GetHeight());
        // The sets are recreated after pairHasher.Reset so that they start empty under the reset
        // comparer.
        this.primaryPairs = new HashSet<Segment2>((IEqualityComparer<Segment2>) this.pairHasher);
        this.secondaryPairs = new HashSet<Segment2>((IEqualityComparer<Segment2>) this.secondaryHasher);
        this.SetFlags(nodes);
        this.AddRange(grid, keepSecondary);
    }

    public virtual void Reset()
    {
        this.ClearFlags();
        this.ClearAll();
    }

    public void MergeInto(ElementSetTracker other)
    {
        this.UnionWith(other);
        MeshUtilities.CopyTo(other.primaryPairs, new MeshUtilities.FaceCollector(this.primaryPairs));
        MeshUtilities.CopyTo(other.secondaryPairs, new MeshUtilities.FaceCollector(this.secondaryPairs));
    }

    public void ClearFlags()
    {
        this.flags.Clear();
        this.trueCount = 0U;
    }

    public uint GetCount() => this.trueCount;

    /// <summary>
    /// Indices past the end of the list read as unset instead of throwing.
    /// </summary>
    public virtual bool IsSet(uint node) => (long) node < (long) this.flags.Count && this.flags[Convert.ToInt32(node)];

    public virtual bool SetFlag(uint node)
    {
        // Returns true only for a newly set index. For example, with 3 flags, node 5 appends false
        // at 3, 4 and 5, sets 5 and raises the count by one.
        bool added = !this.IsSet(node);
        if (added)
        {
            if ((long) this.flags.Count <= (long) node)
            {
                for (int count = this.flags.Count; (long) count < (long) node + 1L; ++count)
                    this.flags.Add(false);
            }
            this.flags[Convert.ToInt32(node)] = true;
            ++this.trueCount;
        }
        return added;
    }

    /// <summary>
    /// Reads length values starting at the vector's base offset and returns how many were newly
    /// set, so duplicates count once.
    /// </summary>
    public virtual uint SetFlags(UIntVector nodes)
    {
        uint before = this.GetCount();
        uint length = nodes.GetLength();
        uint offset = nodes.GetBaseOffset();
        for (uint index = 0; index < length; ++index, ++offset)
            this.SetFlag(nodes.GetValueAt(offset));
        return this.GetCount() - before;
    }

    /// <summary>
    /// Pads this list to the other's length and sets every index that is set there, returning the
    /// number newly set here.
    /// </summary>
    public uint UnionWith(ElementSetTracker other)
    {
        uint before = this.GetCount();
        int size = Math.Max(this.flags.Count, other.flags.Count);
        for (int index = this.flags.Count - 1; index >= size; --index)
            this.flags.RemoveAt(index);
        for (int count = this.flags.Count; count < size; ++count)
            this.flags.Add(false);
        int ownIndex = 0;
        int otherIndex = 0;
        for (uint index = 0; (long) index < (long) other.flags.Count; ++index)
        {
            if (other.flags[otherIndex] && !this.flags[ownIndex])
            {
                this.flags[ownIndex] = true;
                ++this.trueCount;
            }
            ++ownIndex;
            ++otherIndex;
        }
        return this.GetCount() - before;
    }

    /// <summary>
    /// Only sets entries of target, never clears them, and only over the shorter of the two
    /// lengths.
    /// </summary>
    public void MarkIn(List<bool> target)
    {
        uint count = Convert.ToUInt32(Math.Min(this.flags.Count, target.Count));
        int ownIndex = 0;
        int targetIndex = 0;
        for (uint index = 0; index < count; ++index)
        {
            if (this.flags[ownIndex])
                target[targetIndex] = true;
            ++ownIndex;
            ++targetIndex;
        }
    }

    /// <summary>
    /// Returns one past the highest set index, or 0 when none is set; for example, flags T,F,T,F,F
    /// give 3.
    /// </summary>
    public uint GetLength()
    {
        int index;
        int length = index = this.flags.Count;
        while (length != 0 && !this.flags[--index])
            --length;
        return Convert.ToUInt32(length);
    }

    /// <summary>
    /// Passes set indices in ascending order.
    /// </summary>
    public void ForEachSet(UIntVector target)
    {
        int count = this.flags.Count;
        int flagIndex = 0;
        for (uint node = 0; (long) node < (long) count; ++node)
        {
            if (this.flags[flagIndex])
                target.Append(node);
            ++flagIndex;
        }
    }

    public void ForEachSet(MeshUtilities2.HashSetAdder adder)
    {
        int count = this.flags.Count;
        int flagIndex = 0;
        for (uint node = 0; (long) node < (long) count; ++node)
        {
            if (this.flags[flagIndex])
                adder.Add(node);
            ++flagIndex;
        }
    }

    public HashSet<Segment2> GetPrimaryPairs() => this.primaryPairs;

    public uint GetPairCount() => (uint) (this.primaryPairs.Count + this.secondaryPairs.Count);

    /// <summary>
    /// The secondary set plays no part in this test.
    /// </summary>
    public override bool ContainsEdge(Segment2 segment) => (!this.includeEndpoints || (this.IsSet(segment.NodeAt(0U)) && this.IsSet(segment.NodeAt(1U)))) && this.primaryPairs.Contains(segment);

    /// <summary>
    /// When includeEndpoints is on, both endpoints are flagged even if the pair is then rejected,
    /// and a pair without distinct nodes returns false.
    /// </summary>
    public virtual bool AddPair(Segment2 segment, bool keepSecondary)
    {
        uint before = this.GetPairCount();
        Tuple<Segment2, bool> tuple = new Tuple<Segment2, bool>(new Segment2(), false);
        if (this.includeEndpoints)
        {
            this.SetFlag(segment.NodeAt(0U));
            this.SetFlag(segment.NodeAt(1U));
        }
        if (!segment.HasDistinctNodes())
            return false;
        tuple = new Tuple<Segment2, bool>(segment, this.primaryPairs.Add(segment));
        // Each new primary entry raises the comparer's count. When Grow reports true, every entry
        // is copied out and re-added so its bucket is recomputed through the comparer.
        if (tuple.Item2)
        {
            ++this.pairHasher.Count;
            if (this.pairHasher.Grow())
            {
                HashSet<Segment2> hashSet = new HashSet<Segment2>((IEnumerable<Segment2>) this.primaryPairs);
                this.primaryPairs.Clear();
                HashSet<Segment2>.Enumerator enumerator = hashSet.GetEnumerator();
                while (enumerator.MoveNext())
                    this.primaryPairs.Add(enumerator.Current);
            }
        }
        // A pair enters the secondary set only when keepSecondary is on, it was already in the
        // primary set, and the first node of pairHasher.LastItem equals its second node.
        if (keepSecondary && !tuple.Item2 && this.pairHasher.LastItem.NodeAt(0U) == segment.NodeAt(1U) && this.secondaryPairs.Add(segment))
        {
            ++this.secondaryHasher.Count;
            if (this.secondaryHasher.Grow())
            {
                HashSet<Segment2> hashSet = new HashSet<Segment2>((IEnumerable<Segment2>) this.secondaryPairs);
                this.secondaryPairs.Clear();
                HashSet<Segment2>.Enumerator enumerator = hashSet.GetEnumerator();
                while (enumerator.MoveNext())
                    this.secondaryPairs.Add(enumerator.Current);
            }
        }
        // True when either set grew.
        return this.GetPairCount() > before;
    }

    /// <summary>
    /// Builds one pair per grid row, starting at the grid's offset and advancing by pitch, and
    /// returns the number of pairs added across both sets.
    /// </summary>
    public uint AddRange(PixelGrid grid, bool keepSecondary)
    {
        uint before = this.GetPairCount();
        uint height = grid.GetHeight();
        uint pitch = grid.GetPitch();
        uint offset = grid.GetOffset();
        for (uint index = 0; index < height; ++index)
        {
            this.AddPair(new Segment2(offset, (UIntVector) grid), keepSecondary);
            offset += pitch;
        }
        return this.GetPairCount() - before;
    }

    /// <summary>
    /// Empties both pair sets but keeps their comparers; node flags are cleared separately by
    /// ClearFlags.
    /// </summary>
    public void ClearAll()
    {
        if (this.primaryPairs != null)
            this.primaryPairs.Clear();
        if (this.secondaryPairs == null)
            return;
        this.secondaryPairs.Clear();
    }

    public virtual void Remove(Segment2 segment)
    {
        this.primaryPairs.Remove(segment);
        this.secondaryPairs.Remove(segment);
    }

    public virtual uint Extend(PixelGrid grid, bool keepSecondary) => this.AddRange(grid, keepSecondary);

    /// <summary>
    /// FillCounts writes the values before a step and FillTotals the values after it; both count
    /// only primary pairs.
    /// </summary>
    public virtual void FillCounts(Configuration.ErrorCatalog catalog)
    {
        catalog.NodesBefore = this.trueCount;
        catalog.FacesBefore = Convert.ToUInt32(this.primaryPairs.Count);
    }

    public virtual void FillTotals(Configuration.ErrorCatalog catalog)
    {
        catalog.NodesAfter = this.trueCount;
        catalog.FacesAfter = Convert.ToUInt32(this.primaryPairs.Count);
    }
}
