using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Runtime.CompilerServices;

class SelectionIndex
{
    private readonly Geometry2 geometry;
    private readonly PixelGrid primaryGrid;
    private readonly PixelGrid secondaryGrid;
    private readonly UIntVector indices;
    private BloomFilterSet filterSet;
    private readonly ValidVertexFilter validFilter;
    private readonly TetraElement element = new TetraElement();

    protected SelectionIndex() { }

    public SelectionIndex(Geometry2 geometry, PixelGrid primaryGrid, PixelGrid secondaryGrid, UIntVector indices)
    {
        this.geometry = geometry;
        this.primaryGrid = primaryGrid;
        this.secondaryGrid = secondaryGrid;
        this.indices = indices;
        filterSet = new BloomFilterSet(geometry, Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM));
        validFilter = new ValidVertexFilter(indices);
    }

    public virtual Geometry2 GetDatabase() { return geometry; }
    public PixelGrid GetPrimaryStore() { return primaryGrid; }
    public PixelGrid GetSecondaryStore() { return secondaryGrid; }
    public UIntVector GetIndexStore() { return indices; }
    public virtual bool IsIndexed() { return primaryGrid.IsEmpty(); }
    public uint GetCount() { return filterSet.GetCount2(); }
    public virtual bool ContainsItem(uint item) { return filterSet.ContainsItem(item); }
    public virtual void ResetMarks() { filterSet.ResetMarks(); }
    public virtual void ClearMarks() { filterSet.ClearMarks(); }

    /// <summary>
    /// Marks are reset first, so the count covers only this query's range over items.
    /// </summary>
    public uint Query(double[] min, double[] max, UIntVector items)
    {
        ResetMarks();
        filterSet.Query(min, max);
        return CountMarked(items.GetBaseOffset(), items.GetEndOffset(), items);
    }

    public virtual uint Query(double[] min, double[] max)
    {
        var items = new UIntVector();
        if (!primaryGrid.IsEmpty())
        {
            uint index;
            List<bool> flags;
            // The flag list has one slot per node index up to the grid's maximum, so every visited
            // index can be flagged.
            var capacity = (uint)(TetraElement.VertexCount() * primaryGrid.GetHeight());
            uint flagCount = MeshUtilities2.GetMaxIndex(primaryGrid) + 1;
            flags = new List<bool>();
            for (index = 0; index < flagCount; index++)
            {
                flags.Add(false);
            }
            // If the reservation fails, no items can be collected and the query reports 0.
            if (!items.Reserve(capacity, 1))
            {
                return 0;
            }
            FlagNotifier notifier = new FlagNotifier(items, flags);
            MeshHelpers.VisitNodeIndices(primaryGrid, notifier, element);
        }
        return Query(min, max, items);
    }

    public virtual uint Query()
    {
        var items = new UIntVector();
        // Without mesh nodes the query box is the unit cube. Otherwise it is replaced by the
        // bounds of the visited nodes.
        double[] min = new double[3];
        ArrayOps.FillArray(min, 0);
        double[] max = new double[3];
        ArrayOps.FillArray(max, 1);
        if (!primaryGrid.IsEmpty())
        {
            List<bool> flags;
            int index;
            var capacity = Convert.ToUInt32(TetraElement.VertexCount()) * primaryGrid.GetHeight();
            flags = new List<bool>(Convert.ToInt32(MeshUtilities2.GetMaxIndex(primaryGrid) + 1));
            for (index = 0; index < flags.Capacity; index++)
            {
                flags.Add(false);
            }
            if (!items.Reserve(capacity, 1))
            {
                return 0;
            }
            FlagNotifier notifier = new FlagNotifier(items, flags);
            MeshHelpers.VisitNodeIndices(primaryGrid, notifier, element);
            MeshHelpers.ComputeBounds(geometry, items.GetBaseOffset(), items.GetEndOffset(), items, min, max);
        }

        return Query(min, max, items);
    }

    public bool IsMarked(uint item) { return filterSet.TryAdd(item); }

    /// <summary>
    /// Counts over the half-open range first to last.
    /// </summary>
    public uint CountMarked(uint first, uint last, UIntVector items)
    {
        uint count = 0;

        for (; first != last; ++first)
        {
            if (IsMarked(items.GetValueAt(first)))
            {
                count++;
            }
        }
        return count;
    }

    public void MarkItem(uint item) { filterSet.TryRemove(item); }

    public void MarkRange(uint first, uint last, UIntVector items)
    {
        for (; first != last; ++first)
        {
            MarkItem(items.GetValueAt(first));
        }
    }

    public bool IsVisible(uint item) { return filterSet.Lookup(item); }

    public uint FindNearest(double[] point) { return filterSet.FindNearest(point, validFilter); }

    public uint FindClosest(double[] point)
    {
        double distance = double.MaxValue;
        return filterSet.NearestNeighbor(point, ref distance, validFilter);
    }

    public uint FindClosestWith(double[] point, ElementFilter filter)
    {
        var distance = double.MaxValue;
        return filterSet.NearestNeighbor(point, ref distance, new MeshUtilities.CombinedFilter(StringResources.GetString(922883807), validFilter, filter));
    }

    public virtual uint CollectInRange(double[] min, double[] max, uint limit, UIntVector result) { return filterSet.SearchRange(min, max, limit, result, validFilter); }

    /// <summary>
    /// A node of uint.MaxValue means "none". The search then starts from the nearest indexed
    /// element, and on failure the node is reset to that value.
    /// </summary>
    public bool TryPick(double[] point, ref uint node, double tolerance, bool searchNeighbors, Criteria criteria, ElementFilter filter)
    {
        int status;
        uint nearest;
        if (node == uint.MaxValue)
        {
            nearest = FindNearest(point);
            if (nearest == uint.MaxValue)
            {
                return false;
            }
            node = indices.GetValueAt(nearest);
        }
        if (node == uint.MaxValue)
        {
            return false;
        }
        status = PathSearch.RunSearchLoop(geometry, primaryGrid, secondaryGrid, point, ref node, tolerance, element, criteria);
        // A hit rejected by the filter counts as a miss, so the neighbour search can still run.
        if (status == 1 && !filter.Accepts(node))
        {
            status = 0;
            node = uint.MaxValue;
        }
        if (searchNeighbors && status == 0)
        {
            var neighbors = new UIntVector();
            uint position;
            var visited = new UIntVector();
            var seen = new UIntHashSet();
            var found = false;
            // Neighbours are gathered around the closest valid element, and each one is tried
            // until the first accepted hit.
            nearest = FindClosest(point);
            if (nearest == uint.MaxValue)
            {
                return false;
            }
            PathSearch.CollectNeighbors(nearest, indices.GetValueAt(nearest), primaryGrid, secondaryGrid, neighbors, ref found, visited, seen);
            for (position = neighbors.GetBaseOffset(); position != neighbors.GetEndOffset() && status == 0; ++position)
            {
                node = neighbors.GetValueAt(position);
                status = PathSearch.RunSearchLoop(geometry, primaryGrid, secondaryGrid, point, ref node, tolerance, element, criteria);
                if (status == 1 && !filter.Accepts(node))
                {
                    status = 0;
                }
            }
        }
        if (status != 1)
        {
            node = uint.MaxValue;
        }
        return status == 1;
    }

    public bool TryPick(double[] point, ref uint node, double[] projection, double tolerance, bool searchNeighbors, Criteria criteria, ElementFilter filter)
    {
        var picked = TryPick(point, ref node, tolerance, searchNeighbors, criteria, filter);
        if (picked)
        {
            // The projection is written only on a successful pick and is left untouched otherwise.
            TetraElement.CosNodalNormal(geometry, primaryGrid.RowOffset(node), primaryGrid, point, projection);
        }
        return picked;
    }

    public bool TryPickDefault(double[] point, ref uint node, double[] projection, double tolerance, bool searchNeighbors, Criteria criteria) { return TryPick(point, ref node, projection, tolerance, searchNeighbors, criteria, new ElementFilter()); }
    public bool TryPickDefault(double[] point, ref uint node, double tolerance, bool searchNeighbors, Criteria criteria) { return TryPick(point, ref node, tolerance, searchNeighbors, criteria, new ElementFilter()); }

    public uint PickNearest(double[] point, double tolerance, bool searchNeighbors, Criteria criteria)
    {
        var node = uint.MaxValue;
        if (!TryPick(point, ref node, tolerance, searchNeighbors, criteria, new ElementFilter()))
        {
            node = uint.MaxValue;
        }
        return node;
    }

    /// <summary>
    /// True when the path search returns -1 from this node's row.
    /// </summary>
    public bool HasIntersection(double[] point, uint node, double tolerance) { return PathSearch.FindNextCandidate(geometry, point, primaryGrid.RowOffset(node), primaryGrid, tolerance, element, 0) == -1; }
}
