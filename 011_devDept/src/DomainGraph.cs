/*
 * Stores a tetrahedral mesh as two sets of parallel arrays. Per point, Points holds the
 * coordinates, Values a sample, and Labels the index of one node that uses the point, or
 * UInt32.MaxValue for none. Per node, Adjacency holds a row of four corner point indices,
 * AdjacencyOrder four face-neighbour node indices with MaxValue for no neighbour, and Tags, Scores
 * and Marks hold per-node data. Adding methods append to all arrays of one kind together and roll
 * back when a later append fails; removal frees rows in place until RegisterNewNodes or RemapNodes
 * compacts them through a mapping. TryReassign and TryInsertNodes swap a group of nodes for new
 * rows and relink faces through the shared Solver and scratch buffers, and the Validate/Check
 * methods test that the arrays and links agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

partial class DomainGraph
{
    /// <summary>
    /// Point coordinate store with REFERENCE_DIM coordinates per point; the index that Add returns
    /// is the point id used to index Labels and Values.
    /// </summary>
    public Context2 Points;
    /// <summary>
    /// Set that AddRegions fills with unlabeled points; the full constructor builds it over Points
    /// itself, the default constructor over a separate Context2.
    /// </summary>
    public BloomFilterSet Regions;
    /// <summary>
    /// Working element handed to PathSearch by GetEdgeLabel and ComputeEdge; its contents are
    /// overwritten by each of those calls.
    /// </summary>
    public readonly TetraElement Buffer = new TetraElement();

    /// <summary>
    /// Index queried by every IsNodeFlagged overload and CountFlagged, and filled by
    /// EnqueueCandidate, CheckpointState and SaveBoundaries; AllReachable treats a face it contains
    /// as allowed to have no neighbour.
    /// </summary>
    public ElementSetTracker ForwardIndex = new ElementSetTracker(new TetraElement(), true);
    public ElementSetTracker BackwardIndex = new ElementSetTracker(new TetraElement(), false);
    /// <summary>
    /// One row per node, read with a stride of NBR_NODES (four) corner point indices; Occupy
    /// releases a row, and the row index is the node id used by every per-node array.
    /// </summary>
    public BitStore Adjacency = new BitStore(Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES));
    /// <summary>
    /// Per node, slot s holds the node that shares face s, or UInt32.MaxValue when no node lies
    /// across that face; FindNeighborSlot, FindSlot and SetNeighborSlot read and write it.
    /// </summary>
    public BitStore AdjacencyOrder = new BitStore(Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES));
    /// <summary>
    /// Per point, the index of a node that has the point as a corner, or UInt32.MaxValue;
    /// IsLabeled, ValidateTopology and the neighbourhood searches start from it.
    /// </summary>
    public UIntVector Labels = new UIntVector();
    /// <summary>
    /// Per node tag; RemoveNode sets ExcludedTag, and IsActiveNode accepts only tags above
    /// ExcludedTag that are not -1.
    /// </summary>
    public IIntVector Tags = new IIntVector();
    public BoundedWork Values = new BoundedWork();
    /// <summary>
    /// Per node quality score written by AddNode, SetAdjacencyRow and the Evaluate-based methods;
    /// Double.MinValue is skipped by GetScoreRange.
    /// </summary>
    public IDoubleVector Scores = new IDoubleVector();
    public MeshSettings Evaluator = new MeshSettings();
    /// <summary>
    /// Per node stamp taken from the CounterList's current value when a node is written; RemoveNode
    /// stores UInt32.MaxValue, which CompactMarks filters out.
    /// </summary>
    public CounterList Marks = new CounterList();
    /// <summary>
    /// Grown by LocatePoint and AddNode to track the highest point or node index, and passed to
    /// every PathSearch neighbourhood call.
    /// </summary>
    public IndexPredicate Counter = new IndexPredicate();
    /// <summary>
    /// Scratch vectors reserved to 128 entries: ScratchA is cleared and filled by the neighbourhood
    /// searches, ScratchB holds face pairs inside TryReassign, and both are overwritten by the next
    /// such call.
    /// </summary>
    public UIntVector ScratchA = new UIntVector();
    public UIntVector ScratchB = new UIntVector();
    public UIntVector ScratchC = new UIntVector();
    /// <summary>
    /// Connectivity solver shared by TryReassign and TryInsertNodes; each call reloads and prepares
    /// it, so state from a previous call does not carry over.
    /// </summary>
    public TopologySource Solver = new TopologySource(new PixelGrid(), new TetraElement(), new Triangle4(0xffffffff), 16u);
    /// <summary>
    /// Row and link grids used by TryReassign and TryInsertNodes, which clear them before
    /// returning.
    /// </summary>
    public PixelGrid LeftBuffer = new PixelGrid();
    public PixelGrid RightBuffer = new PixelGrid();
    public IDoubleVector Costs = new IDoubleVector();
    /// <summary>
    /// Builds Regions over this graph's own Points and takes the given values and settings in place
    /// of the field defaults; the scratch vectors start with room for 128 entries.
    /// </summary>
    public DomainGraph(DimensionTag dimensionTag, OverlapRatio overlapRatio, MeshSettings settings, BoundedWork values, MeshReconstructor reconstructor, SolverAdapter solverAdapter, MeshCore.MeshContext context)
    {
        this.Points = new Context2(Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM));
        this.Regions = new BloomFilterSet(this.Points, Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM));
        this.ScratchA.Reserve(128u, 1u);
        this.ScratchB.Reserve(128u, 1u);
        this.ScratchC.Reserve(128u, 1u);
        Values = values;
        Evaluator = settings;
    }
    /// <summary>
    /// Unlike the full constructor, Regions here is built over a fresh Context2 of its own rather
    /// than over Points, and Values and Evaluator keep their defaults.
    /// </summary>
    public DomainGraph()
    {
        this.Points = new Context2(Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM));
        this.Regions = new BloomFilterSet(new Context2(Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM)), Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM));
        this.ScratchA.Reserve(128u, 1u);
        this.ScratchB.Reserve(128u, 1u);
        this.ScratchC.Reserve(128u, 1u);
    }
    public ElementSetTracker GetForwardIndex()
    {
        return this.ForwardIndex;
    }
    public ElementSetTracker GetBackwardIndex()
    {
        return this.BackwardIndex;
    }
    public Context2 GetPoints()
    {
        return this.Points;
    }
    public BitStore GetAdjacency()
    {
        return this.Adjacency;
    }
    public BoundedWork GetValues()
    {
        return this.Values;
    }
    public IIntVector GetTags()
    {
        return this.Tags;
    }
    public CounterList GetMarks()
    {
        return this.Marks;
    }
    /// <summary>
    /// Clears indices, caches, region marks, scratch and buffers, then reserves the 128-entry
    /// scratch capacity again so later searches start as they do after construction.
    /// </summary>
    public virtual void ResetAll()
    {
        this.ForwardIndex.Reset();
        this.BackwardIndex.Reset();
        this.ClearCaches();
        this.Regions.ClearMarks();
        this.ScratchA.Reset();
        this.ScratchB.Reset();
        this.ScratchC.Reset();
        this.LeftBuffer.Reset();
        this.RightBuffer.Reset();
        this.Costs.Reset();
        this.ScratchA.Reserve(128u, 1u);
        this.ScratchB.Reserve(128u, 1u);
        this.ScratchC.Reserve(128u, 1u);
    }
    /// <summary>
    /// Empties every per-point and per-node array, Points included, so afterwards the graph holds
    /// no points or nodes; ForwardIndex, BackwardIndex, Regions and the scratch vectors are left as
    /// they are.
    /// </summary>
    public void ClearCaches()
    {
        this.Counter.Reset();
        this.Marks.Reset();
        this.Scores.Reset();
        this.Tags.Reset();
        this.AdjacencyOrder.Reset();
        this.Adjacency.Reset();
        this.Labels.Reset();
        this.Values.Reset();
        this.Points.Reset();
    }
    /// <summary>
    /// Reserves room for pointCount points and nodeCount nodes across the parallel arrays;
    /// &amp;&amp; stops at the first failing step, so reservations made before it stay in place.
    /// The last step passes the larger of the two counts to Counter.
    /// </summary>
    public virtual bool CanLink(uint pointCount, uint nodeCount)
    {
        return this.Points.Reserve(pointCount) && this.Values.Reserve(pointCount, 1u) && this.Labels.Reserve(pointCount, 1u) && this.Adjacency.Reserve(nodeCount) && this.AdjacencyOrder.Reserve(nodeCount) && this.Tags.EnsureCapacity(nodeCount, 1u) && this.Scores.Reserve(nodeCount, 1u) && this.Marks.Reserve(nodeCount, 1u) && this.Counter.IsMarked(Math.Max(pointCount, nodeCount));
    }
    /// <summary>
    /// Marks the catalog in ForwardIndex before FillCounts, so the counts written back into the
    /// catalog include this mark.
    /// </summary>
    public void EnqueueCandidate(Configuration.ErrorCatalog catalog, bool flag)
    {
        this.ForwardIndex.Mark(catalog, flag);
        this.ForwardIndex.FillCounts(catalog);
    }
    public uint GetPointCount()
    {
        return this.Points.GetCount();
    }
    public uint GetPointCapacity()
    {
        return this.Points.GetCapacity();
    }
    /// <summary>
    /// Adds one point and returns its index, or UInt32.MaxValue when it could not be added. A new
    /// point always starts with no node label.
    /// </summary>
    public uint LocatePoint(double[] coordinates, Sample sample)
    {
        uint labelCount = this.Labels.GetLength();
        uint index = this.Points.Add(coordinates);
        uint none = System.UInt32.MaxValue;
        // Points.Add signals failure with MaxValue, in which case nothing else is touched.
        if (index != System.UInt32.MaxValue)
        {
            // An index below the current Labels length is a slot freed earlier by RemovePoint, so
            // its label and value are overwritten instead of appended.
            if (index < labelCount)
            {
                this.Labels.SetAt(index, none);
                this.Values.SetValue(index, (double)sample);
            }
            else
            {
                // Values is appended only after Labels succeeded; if either append fails, both
                // vectors go back to their previous length and the point is removed, so Points,
                // Labels and Values stay the same length.
                if (!this.Labels.Append(none) || !this.Values.Add((double)sample))
                {
                    this.Labels.Resize(labelCount);
                    this.Values.Resize(labelCount);
                    this.Points.Remove(index);
                    index = none;
                }
                else
                    if (this.Counter.CountMarked() <= index)
                        this.Counter.HasMarkedBefore(index + 1u - this.Counter.CountMarked());
            }
        }
        return index;
    }
    /// <summary>
    /// Reserves room for all source points in Points, Labels and Values before adding any; the
    /// result reports only that reservation, not whether each LocatePoint call succeeded.
    /// </summary>
    public bool TryAddPoints(Geometry2 source)
    {
        uint index;
        Sample sample;
        uint total;
        BoundedWork samples = new BoundedWork();
        uint count = source.GetCount();
        total = count + this.Points.GetCount();
        bool reserved = this.Points.Reserve(total) && this.Labels.Reserve(total, 1u) && this.Values.Reserve(total, 1u);
        sample = new Sample();
        if (reserved)
        {
            for (index = 0u; index < samples.GetLength(); index++)
            {
                samples.CopyValueTo(index, sample);
                // Each point's coordinates are read three values at a time starting at that
                // point's offset in source.
                double[] coordinates = ArrayOps.ExtractSeries(source.ToOffset(index), source, 3u);
                LocatePoint(coordinates, sample);
            }
            // Points after the sample range are added with a zero sample.
            sample = sample.WithValue(0d);
            // index carries on from where the first loop stopped, so every source point is visited
            // once.
            for (; index < count; index++)
            {
                double[] remaining = ArrayOps.ExtractSeries(source.ToOffset(index), source, 3u);
                LocatePoint(remaining, sample);
            }
        }
        return reserved;
    }
    /// <summary>
    /// Adds the source points in the order listed by order, starting at its base offset, taking
    /// each point's sample from samples when that index is in range and 0 otherwise. Returns only
    /// whether the up-front reservation succeeded.
    /// </summary>
    public bool TryAddPoints(Geometry2 source, BoundedWork samples, UIntVector order)
    {
        uint position;
        uint index;
        uint total;
        Sample sample;
        uint added;
        double[] coordinates;
        uint count = source.GetCount();
        total = count + this.Points.GetCount();
        bool reserved = this.Points.Reserve(total) && this.Labels.Reserve(total, 1u) && this.Values.Reserve(total, 1u);    
        sample = new Sample();
        uint dimension = Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM);
        if (reserved)
        {
            position = order.GetBaseOffset();
            for (added = 0u; added < count; added++)
            {
                index = order.GetValueAt(position);
                if (index < samples.GetLength())
                {
                    index = order.GetValueAt(position);
                    samples.CopyValueTo(index, sample);
                }
                else
                    sample = new Sample(0d);
                index = order.GetValueAt(position);
                // A new array is made per point because LocatePoint hands it to Points.Add.
                coordinates = new double[(int)dimension];
                VectorKernels.CopyStrided(source.ToOffset(index), source, 0u, coordinates, Convert.ToUInt32(coordinates.Length));
                LocatePoint(coordinates, sample);
                position++;
            }
        }
        return reserved;
    }
    public virtual void ClearLabel(uint point)
    {
        // Leaves the point in Points; only its node link is dropped.
        this.Labels.SetAt(point, System.UInt32.MaxValue);
    }
    /// <summary>
    /// Reads the entries first..last of nodes as point indices and unlinks each from its node;
    /// MaxValue entries are empty corners and are skipped. TryReassign passes an Adjacency row
    /// range here to detach a node's corners before overwriting the row.
    /// </summary>
    public void ClearLabels(uint first, uint last, PixelGrid nodes)
    {
        for (; first != last; first++)
        {
            if (nodes.GetValueAt(first) != System.UInt32.MaxValue)
                this.Labels.SetAt(nodes.GetValueAt(first), System.UInt32.MaxValue);
        }
    }
    /// <summary>
    /// Unlinks, frees and zeroes the point; Labels and Values keep their length, so the freed index
    /// can be reused in place by a later LocatePoint.
    /// </summary>
    public virtual void RemovePoint(uint point)
    {
        this.ClearLabel(point);
        this.Points.Remove(point);
        this.Values.SetValue(point, (double)new Sample(0d));
    }
    public virtual void RemovePoints(uint first, uint last, UIntVector points)
    {
        for (; first != last; first++)
        {
            this.RemovePoint(points.GetValueAt(first));
        }
    }
    /// <summary>
    /// Adds a copy of the point's coordinates and sample as a new point and returns the new index
    /// or MaxValue; the original point stays as it was.
    /// </summary>
    public uint ReinsertPoint(uint point)
    {
        double[] coordinates = ArrayOps.ExtractSeries(this.Points.ToOffset(point), this.Points, Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM));
        Sample sample = new Sample();
        this.Values.CopyValueTo(point, sample);
        return this.LocatePoint(coordinates, sample);
    }
    public double[] GetPointVector(uint point)
    {
        return ArrayOps.ExtractSeries(this.Points.ToOffset(point), this.Points, Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM));
    }
    /// <summary>
    /// Copies Dimensions (three) coordinates of the point into target starting at target index 0.
    /// </summary>
    public void CopyPointTo(uint point, double[] target)
    {
        ArrayFiller.CopyRange(this.Points.ToOffset(point), this.Points.ToOffset(point) + Convert.ToUInt32(DomainGraph.GeometrySizes.Dimensions), this.Points, 0u, target);
    }
    /// <summary>
    /// Writes Dimensions (three) coordinates from the start of source over the point's stored
    /// coordinates.
    /// </summary>
    public void CopyPointFrom(uint point, double[] source)
    {
        ArrayFiller.CopyRange(0u, Convert.ToUInt32(DomainGraph.GeometrySizes.Dimensions), source, this.Points.ToOffset(point), this.Points);
    }
    public void GetValue(uint point, Sample sample)
    {
        this.Values.CopyValueTo(point, sample);
    }
    public void SetValue(uint point, Sample sample)
    {
        this.Values.SetValue(point, (double)sample);
    }
    public bool IsLabeled(uint point)
    {
        // An index past the end of Labels counts as unlabeled instead of being read.
        return point < this.Labels.GetLength() && !(this.Labels.GetValueAt(point) == System.UInt32.MaxValue);
    }
    public bool HasValueFlag(uint point, bool flag)
    {
        // True for a labeled point whose IsPositiveAt result equals flag, so flag false selects
        // labeled points for which IsPositiveAt is false.
        return this.IsLabeled(point) && this.Values.IsPositiveAt(point) == flag;
    }
    /// <summary>
    /// Appends labeled points in increasing index order without clearing result first.
    /// </summary>
    public void CollectLabeled(UIntVector result)
    {
        uint count = this.Points.GetCount();
        for (uint point = 0u; point < count; point++)
        {
            if (this.IsLabeled(point))
                result.Append(point);
        }
    }
    /// <summary>
    /// Appends matching points in increasing index order without clearing result first.
    /// </summary>
    public void CollectMatching(bool flag, uint count, ref UIntVector result)
    {
        uint pointCount = this.Points.GetCount();
        for (uint point = 0u; point < pointCount; point++)
        {
            if (this.HasValueFlag(point, flag))
            {
                result.Append(point);
            }
        }
    }
    /// <summary>
    /// Compacts the matching points of [first, last) to the front of that range in their original
    /// order and returns the new end; entries between that end and last keep their old values.
    /// Example: [4, 9, 2] with only 9 matching writes 9 at first and returns first + 1.
    /// </summary>
    public uint FilterByValue(uint first, uint last, UIntVector points, bool flag)
    {
        uint kept = first;
        while (first < last)
        {
            uint point = points.GetValueAt(first);
            first++;
            if (this.HasValueFlag(point, flag))
            {
                points.SetAt(kept, point);
                kept++;
            }
        }
        return kept;
    }
    /// <summary>
    /// Keeps, in order, only the points whose label names an active node, then shrinks the vector
    /// to them.
    /// </summary>
    public void PruneUnlabeled(UIntVector points)
    {
        uint kept;
        uint position;
        uint point;
        uint node;
        uint end = points.GetEndOffset();
        kept = points.GetBaseOffset();
        position = kept;
        while (position < end)
        {
            point = points.GetValueAt(position);
            position++;
            node = this.Labels.GetValueAt(point);
            if (node != System.UInt32.MaxValue && this.IsActiveNode(node))
            {
                points.SetAt(kept, point);
                kept++;
            }
        }
        // kept counts from the base offset, so subtracting it gives the number of points kept.
        points.Resize(kept - points.GetBaseOffset());
    }
    /// <summary>
    /// For each active node (tag above ExcludedTag and not -1, the IsActiveNode test), writes the
    /// node into the labels of its corner points. Later nodes overwrite earlier ones, so a point
    /// ends up labeled with the highest-indexed active node that contains it.
    /// </summary>
    public static void CollectNeighborLabels(BitStore adjacency, IIntVector tags, UIntVector labels)
    {
        uint tagPosition = tags.GetBaseOffset();
        uint offset = adjacency.GetBaseOffset();
        uint node;
        uint corner;
        uint nodeCount = adjacency.GetHeight();
        uint stride = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        for (node = 0u; node < nodeCount; node++)
        {
            if (tags.GetAt(tagPosition) > DomainGraph.ExcludedTag() && tags.GetAt(tagPosition) != -1)
            {
                uint cornerCount = TetraElement.NbrBoundariesFromHere(offset);
                for (corner = 0u; corner < cornerCount; corner++)
                {
                    labels.SetAt(adjacency.GetValueAt(offset + corner), node);
                }
            }
            // The tag position moves by one and the adjacency offset by a full row of NBR_NODES
            // per node, keeping both on the same node.
            tagPosition++;
            offset += stride;
        }
    }
    public void CollectNeighborLabels()
    {
        DomainGraph.CollectNeighborLabels(this.Adjacency, this.Tags, this.Labels);
    }
    /// <summary>
    /// Resets every point to unlabeled, sized to the point count, then labels the corners of every
    /// node whose tag is not ExcludedTag, including nodes tagged -1.
    /// </summary>
    public void RebuildLabels()
    {
        uint offset;
        uint node;
        uint corner;
        uint tagPosition = this.Tags.GetBaseOffset();
        offset = this.Adjacency.GetBaseOffset();
        uint nodeCount = this.Adjacency.GetHeight();
        uint pointCount = this.Points.GetCount();
        uint stride = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        this.Labels.Clear();
        this.Labels.ResizeFill(pointCount, System.UInt32.MaxValue);
        for (node = 0u; node < nodeCount; node++)
        {
            if (this.Tags.GetAt(tagPosition) != DomainGraph.ExcludedTag())
            {
                uint cornerCount = TetraElement.NbrBoundariesFromHere(offset);
                for (corner = 0u; corner < cornerCount; corner++)
                {
                    this.Labels.SetAt(this.Adjacency.GetValueAt(offset + corner), node);
                }
            }
            tagPosition++;
            offset += stride;
        }
        // A second pass over active nodes only, so where an active and an inactive node share a
        // point, the active one wins.
        this.CollectNeighborLabels();
    }
    /// <summary>
    /// Writes node as the label of each of its corner points, so those points lead a search back to
    /// this node; TryReassign and TryInsertNodes call it for every node they write.
    /// </summary>
    public void UnlinkPoint(uint node)
    {
        uint offset = this.GetAdjacencyStart(node);
        uint cornerCount = TetraElement.NbrBoundariesFromHere(offset);
        for (uint corner = 0u; corner < cornerCount; corner++)
        {
            this.Labels.SetAt(this.Adjacency.GetValueAt(offset), node);
            offset++;
        }
    }
    public void UnlinkPoints(uint first, uint last, UIntVector nodes)
    {
        for (; first != last; first++)
        {
            uint node = nodes.GetValueAt(first);
            this.UnlinkPoint(node);
        }
    }
    public uint GetAdjacencyCount()
    {
        return this.Adjacency.GetHeight();
    }
    public uint GetAdjacencyCapacity()
    {
        return this.Adjacency.GetLogicalCount();
    }
    /// <summary>
    /// Copies NBR_NODES corner indices from rows at source into the node's existing row, stores its
    /// score and stamps the node with the current Marks counter.
    /// </summary>
    public void SetAdjacencyRow(uint source, PixelGrid rows, uint node, double score)
    {
        VectorKernels.CopyStrided(source, rows, this.Adjacency.RowOffset(node), this.Adjacency, Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES));
        this.Scores.SetAt(node, score);
        this.Marks.SetOrAppend(node);
    }
    /// <summary>
    /// Allocates a corner row and a neighbour row whose four slots all say no neighbour, then sets
    /// tag and score, reusing a freed index in place or appending. Any failure releases what was
    /// already allocated and returns UInt32.MaxValue, so Adjacency, AdjacencyOrder, Tags and Scores
    /// stay the same height.
    /// </summary>
    public uint AddNode(uint offset, uint[] rows, int tag, double score)
    {
        uint[] corners = ArrayHelpers.CopyUintArrayFrom(offset, rows);
        uint node = this.Adjacency.Allocate(corners);
        if (node != System.UInt32.MaxValue)
        {
            uint[] neighbors = new uint[] { System.UInt32.MaxValue, System.UInt32.MaxValue, System.UInt32.MaxValue, System.UInt32.MaxValue };
            ArrayHelpers.FillUintArray(neighbors, System.UInt32.MaxValue);
            // If the neighbour row cannot be allocated, the corner row just taken is released
            // again.
            if (this.AdjacencyOrder.Allocate(neighbors) == System.UInt32.MaxValue)
            {
                this.Adjacency.Occupy(node);
                node = System.UInt32.MaxValue;
            }
        }
        if (node != System.UInt32.MaxValue)
        {
            uint tagCount = this.Tags.GetLength();
            if (node < tagCount)
            {
                this.Tags.SetAt(node, tag);
                this.Scores.SetAt(node, score);
            }
            else
            {
                // Scores is appended only after Tags succeeded; on either failure both return to
                // their old length and both rows are released.
                if (!this.Tags.TryAppend(tag) || !this.Scores.Add(score))
                {
                    this.Tags.Resize(tagCount);
                    this.Scores.Resize(tagCount);
                    this.Adjacency.Occupy(node);
                    this.AdjacencyOrder.Occupy(node);
                    node = System.UInt32.MaxValue;
                }
                else
                    if (this.Counter.CountMarked() <= node)
                        this.Counter.HasMarkedBefore(node + 1u - this.Counter.CountMarked());
            }
        }
        // Marks is stamped only for a node that was actually created.
        if (node != System.UInt32.MaxValue)
            this.Marks.SetOrAppend(node);
        return node;
    }
    /// <summary>
    /// Same as the array overload, with the four corners read from rows at offset.
    /// </summary>
    public uint AddNode(uint offset, PixelGrid rows, int tag, double score)
    {
        uint[] corners = ArrayHelpers.ReadUintArray(offset, rows, 4u);
        uint node = this.Adjacency.Allocate(corners);
        if (node != System.UInt32.MaxValue)
        {
            uint[] neighbors = new uint[] { System.UInt32.MaxValue, System.UInt32.MaxValue, System.UInt32.MaxValue, System.UInt32.MaxValue };
            ArrayHelpers.FillUintArray(neighbors, System.UInt32.MaxValue);
            if (this.AdjacencyOrder.Allocate(neighbors) == System.UInt32.MaxValue)
            {
                this.Adjacency.Occupy(node);
                node = System.UInt32.MaxValue;
            }
        }
        if (node != System.UInt32.MaxValue)
        {
            uint tagCount = this.Tags.GetLength();
            if (node < tagCount)
            {
                this.Tags.SetAt(node, tag);
                this.Scores.SetAt(node, score);
            }
            else
            {
                if (!this.Tags.TryAppend(tag) || !this.Scores.Add(score))
                {
                    this.Tags.Resize(tagCount);
                    this.Scores.Resize(tagCount);
                    this.Adjacency.Occupy(node);
                    this.AdjacencyOrder.Occupy(node);
                    node = System.UInt32.MaxValue;
                }
                else
                    if (this.Counter.CountMarked() <= node)
                        this.Counter.HasMarkedBefore(node + 1u - this.Counter.CountMarked());
            }
        }
        if (node != System.UInt32.MaxValue)
            this.Marks.SetOrAppend(node);
        return node;
    }
    /// <summary>
    /// Adds every row of rows as a node with the given tag and score 0, first growing capacity to
    /// the larger of the need and double the current capacity. Example: 100 rows, capacity 128 and
    /// 40 new rows need 140, so 256 is reserved. Returns only whether the reservation succeeded.
    /// </summary>
    public bool EnsureCapacity(PixelGrid rows, int tag)
    {
        uint capacity;
        uint row;
        bool reserved;
        uint rowCount = rows.GetHeight();
        uint required = this.Adjacency.GetRowCount() + rowCount;
        reserved = true;
        // No rows means nothing to add or reserve.
        if (rows.IsEmpty())
            return true;
        if (required > this.Adjacency.GetLogicalCount())
        {
            capacity = Math.Max(required, 2u * this.Adjacency.GetLogicalCount());
            reserved = this.Adjacency.Reserve(capacity) && this.AdjacencyOrder.Reserve(capacity) && this.Tags.EnsureCapacity(capacity, 1u) && this.Scores.Reserve(capacity, 1u) && this.Counter.IsMarked(capacity) && this.Marks.Reserve(capacity, 1u);
        }
        if (reserved)
        {
            for (row = 0u; row < rowCount; row++)
            {
                this.AddNode(rows.RowOffset(row), rows, tag, 0d);
            }
        }
        return reserved;
    }
    /// <summary>
    /// Releases both rows, tags the node ExcludedTag so TryGetNode, IsActiveNode and RebuildLabels
    /// skip it, and sets its mark to MaxValue for CompactMarks. Corner labels and links from other
    /// nodes to it are left as they are; TryReassign clears labels and RemoveDeadNodes clears back
    /// links before calling here.
    /// </summary>
    public void RemoveNode(uint node)
    {
        this.Adjacency.Occupy(node);
        this.AdjacencyOrder.Occupy(node);
        this.Tags.SetAt(node, DomainGraph.ExcludedTag());
        this.Marks.SetAt(node, System.UInt32.MaxValue);
    }
    public void RemoveNodes(uint first, uint last, UIntVector nodes)
    {
        for (; first != last; first++)
        {
            uint node = nodes.GetValueAt(first);
            this.RemoveNode(node);
        }
    }
    /// <summary>
    /// Drops all nodes while keeping the points, whose labels become MaxValue because no node
    /// remains to name.
    /// </summary>
    public void ResetStructures()
    {
        this.Adjacency.Reset();
        this.AdjacencyOrder.Reset();
        this.Scores.Reset();
        this.Tags.Reset();
        this.Marks.Reset();
        this.Labels.Fill(System.UInt32.MaxValue);
    }
    /// <summary>
    /// Keeps, in order, only nodes whose mark is not MaxValue, that is nodes not removed since they
    /// were stamped, and shrinks the vector to them.
    /// </summary>
    public void CompactMarks(UIntVector nodes)
    {
        uint end = nodes.GetEndOffset();
        uint kept, position;
        kept = position = nodes.GetBaseOffset();
        while (position < end)
        {
            uint node = nodes.GetValueAt(position);
            position++;
            if (this.Marks.GetValueAt(node) != System.UInt32.MaxValue)
            {
                nodes.SetAt(kept, node);
                kept++;
            }
        }
        nodes.Resize(kept - nodes.GetBaseOffset());
    }
    public uint GetNodeCount()
    {
        return this.Adjacency.GetRowCount();
    }
    /// <summary>
    /// Reports whether node is a stored row whose tag is not ExcludedTag and, only then, writes its
    /// corner and neighbour row offsets. tag receives the node's tag whether or not the node is
    /// found, and TouchRow is called in both cases.
    /// </summary>
    public bool TryGetNode(uint node, ref uint cornerOffset, ref uint neighborOffset, ref int tag)
    {
        bool found = false;
        tag = this.Tags[node];
        if (node < this.Adjacency.GetHeight() && tag != DomainGraph.ExcludedTag())
        {
            found = true;
            cornerOffset = this.Adjacency.RowOffset(node);
            neighborOffset = this.AdjacencyOrder.RowOffset(node);
        }
        this.Adjacency.TouchRow(node);
        return found;
    }
    public bool TryGetNode(uint node, ref uint cornerOffset, ref uint neighborOffset)
    {
        int tag = 0;
        return this.TryGetNode(node, ref cornerOffset, ref neighborOffset, ref tag);
    }
    public bool TryGetNode(uint node, ref uint cornerOffset)
    {
        int tag = 0;
        uint neighborOffset = 0u;
        return this.TryGetNode(node, ref cornerOffset, ref neighborOffset, ref tag);
    }
    /// <summary>
    /// tag is passed by value into a local that the four-argument overload overwrites, so its value
    /// does not affect the result.
    /// </summary>
    public bool TryGetNode(uint node, int tag)
    {
        uint cornerOffset = 0u;
        uint neighborOffset = 0u;
        return this.TryGetNode(node, ref cornerOffset, ref neighborOffset, ref tag);
    }
    public bool TryGetNode(uint node)
    {
        return this.TryGetNode(node, 0);
    }
    public uint GetAdjacencyStart(uint node)
    {
        return this.Adjacency.RowOffset(node);
    }
    public void GetNodeRange(uint node, ref uint cornerOffset, ref uint neighborOffset)
    {
        cornerOffset = this.Adjacency.RowOffset(node);
        neighborOffset = this.AdjacencyOrder.RowOffset(node);
    }
    /// <summary>
    /// Copies the NBR_NODES corner point indices of node into target from position start.
    /// </summary>
    public uint CopyNeighbors(uint node, uint start, uint[] target)
    {
        return ArrayFiller.CopyRange(this.Adjacency.RowOffset(node), this.Adjacency.RowOffset(node) + Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES), this.Adjacency, start, target);
    }
    public uint CopyNeighbors(UIntVector nodes, uint start, UIntVector target)
    {
        return MeshHelpers.RemapIndices(this.Adjacency, nodes, start, target);
    }
    public uint CopyNeighbors(UIntVector nodes, uint start, MeshUtilities2.IndexCollector collector)
    {
        return MeshHelpers.CollectFaceIndices(this.Adjacency, nodes, start, collector);
    }
    public uint CopyNeighbors(MeshUtilities2.IndexCollector collector)
    {
        UIntVector nodes = new UIntVector(this.Adjacency.GetRowCapacity());
        return MeshHelpers.CollectFaceIndices(this.Adjacency, nodes, 0u, collector);
    }
    /// <summary>
    /// Returns a new element holding a copy of the node's corner point indices, for callers such as
    /// ComputeNodeScore and TryReassign.
    /// </summary>
    public TetraElement GetNeighborSet(uint node)
    {
        TetraElement element = new TetraElement();
        this.CopyNeighbors(node, 0u, element.GetIndices());
        return element;
    }
    /// <summary>
    /// TryReassign uses the same MultiplyIndexed call to gather the corner rows of the listed nodes
    /// into a grid.
    /// </summary>
    public bool CheckCompatible(UIntVector nodes, PixelGrid target)
    {
        return MatrixKernels.MultiplyIndexed(this.Adjacency, nodes, target);
    }
    /// <summary>
    /// Returns the node across face slot of node, or MaxValue when that face has no neighbour.
    /// </summary>
    public uint FindNeighborSlot(uint node, uint slot)
    {
        return this.AdjacencyOrder.ElementIndex(slot, node);
    }
    public void SetNeighborSlot(uint node, uint slot, uint neighbor)
    {
        this.AdjacencyOrder.SetElement(slot, node, neighbor);
    }
    /// <summary>
    /// Counts every tag other than ExcludedTag, so nodes tagged -1 are counted here although
    /// IsActiveNode rejects them.
    /// </summary>
    public uint CountActiveNodes()
    {
        return ArrayFiller.CountNotEqual(this.Tags.GetBaseOffset(), this.Tags.GetEnd(), this.Tags, DomainGraph.ExcludedTag());
    }
    public bool IsActiveNode(uint node)
    {
        if (node < this.Tags.GetLength() && this.Tags.GetAt(node) > DomainGraph.ExcludedTag() && this.Tags.GetAt(node) != -1)
            return true;
        return false;
    }
    public double ComputeEnergy()
    {
        return MeshHelpers.SumSelectedValues(this.Points, this.Adjacency, new TagView(this.Tags));
    }
    public int GetTag(uint node)
    {
        return this.Tags[node];
    }
    /// <summary>
    /// Retags every node except removed ones, so a node removed with ExcludedTag stays removed.
    /// </summary>
    public void SetAllTags(int tag)
    {
        uint nodeCount = this.Adjacency.GetHeight();
        uint tagPosition = this.Tags.GetBaseOffset();
        for (uint node = 0u; node < nodeCount; node++)
        {
            if (this.Tags.GetAt(tagPosition) != DomainGraph.ExcludedTag())
                this.Tags.SetAt(tagPosition, tag);
            tagPosition++;
        }
    }
    /// <summary>
    /// Assigns tags pairwise: the i-th listed node gets the i-th entry of tags, so tags must be at
    /// least as long as nodes.
    /// </summary>
    public void CopyTags(UIntVector nodes, IIntVector tags)
    {
        uint count = nodes.GetLength();
        if (count == 0u)
            return;
        uint nodePosition = nodes.GetBaseOffset();
        uint tagPosition = tags.GetBaseOffset();
        for (uint index = 0u; index < count; index++)
        {
            this.Tags.SetAt(nodes.GetValueAt(nodePosition), tags.GetAt(tagPosition));
            nodePosition++;
            tagPosition++;
        }
    }
    public void SetTags(UIntVector nodes, int tag)
    {
        uint count = nodes.GetLength();
        if (count == 0u)
            return;
        uint nodePosition = nodes.GetBaseOffset();
        for (uint index = 0u; index < count; index++)
        {
            this.Tags.SetAt(nodes.GetValueAt(nodePosition), tag);
            nodePosition++;
        }
    }
    /// <summary>
    /// Skips nodes while they are inactive and returns true when the scan reaches last, so the
    /// result is true for an empty range or one with no active node and false as soon as one active
    /// node is found.
    /// </summary>
    public bool IsConnected(uint first, uint last, UIntVector nodes)
    {
        if (first == last)
            return true;
        for (uint node = nodes.GetValueAt(first); first != last && !this.IsActiveNode(node); first++, node = nodes.GetValueAt(first));
        return first == last;                
    }
    /// <summary>
    /// Stops at the first node whose tag differs from tag; an empty range gives true.
    /// </summary>
    public bool AllTagsEqual(uint first, UIntVector nodes, uint last, int tag)
    {
        bool equal = true;
        for (; equal && first != last; first++)
        {
            equal = this.Tags.GetAt(nodes.GetValueAt(first)) == tag;
        }
        return equal;
    }    
    public bool HaveSameTag(uint first, uint second)
    {
        return this.Tags.GetAt(first) == this.Tags.GetAt(second);
    }
    /// <summary>
    /// Compares every later node with the first node's tag; an empty or one-node range gives true.
    /// </summary>
    public bool AllTagsEqual(uint first, uint last, UIntVector nodes)
    {
        bool equal = true;
        if (last != first)
        {
            int tag = this.Tags.GetAt(nodes.GetValueAt(first));
            first++;
            equal = this.AllTagsEqual(first, nodes, last, tag);
        }
        return equal;
    }
    public bool IsNodeFlagged(uint node)
    {
        return this.ForwardIndex.IsSet(node);
    }
    public bool IsNodeFlagged(Triangle4 face)
    {
        return this.ForwardIndex.ContainsElement(face);
    }
    public bool IsNodeFlagged(Segment2 edge)
    {
        return this.ForwardIndex.ContainsEdge(edge);
    }
    public uint CountFlagged(PixelGrid nodes, bool flag)
    {
        return this.ForwardIndex.CountContained(nodes, flag);
    }
    /// <summary>
    /// Counts the entries of [first, last) whose node is flagged in ForwardIndex, reading through
    /// the indexer when the grid has a nonzero base and through GetValueAt otherwise.
    /// </summary>
    public uint CountFlaggedRange(uint first, PixelGrid nodes, uint last)
    {
        uint count = 0u;
        for (; first != last; first++)
        {
            uint node;
            if (nodes.GetBase() != 0u)
                node = nodes[first];
            else
                node = nodes.GetValueAt(first);
            if (this.IsNodeFlagged(node))
                count++;
        }
        return count;
    }
    /// <summary>
    /// True when every node in [first, last) is flagged; the bounds test keeps the read of the next
    /// node inside the array after the last element.
    /// </summary>
    public bool AllFlagged(uint first, uint last, uint[] nodes)
    {
        uint node = nodes[(int)first];
        while (first != last && this.IsNodeFlagged(node))
        {
            first++;
            if (first < nodes.LongLength)
                node = nodes[(int)first];
        }
        return first == last;
    }
    public bool AllFlagged(uint first, uint last, PixelGrid nodes)
    {
        uint node = nodes.GetValueAt(first);
        while (first != last && this.IsNodeFlagged(node))
        {
            first++;
            if (first < nodes.GetLength())
                node = nodes.GetValueAt(first);
        }
        return first == last;
    }
    public IDoubleVector GetScores()
    {
        return this.Scores;
    }
    public double GetScore(uint node)
    {
        return this.Scores.GetAt(node);
    }
    public double ComputeNodeScore(uint node)
    {
        return this.GetNeighborSet(node).Volume(this.Points);
    }
    /// <summary>
    /// The minimum starts at 1, so an empty range, or one whose scores are all above 1, gives 1.
    /// Scores are read at the vector's start index plus the node id.
    /// </summary>
    public double MinScore(uint first, uint last, UIntVector nodes)
    {
        uint basePosition = this.Scores.GetStartIndex();
        double minimum = 1d;
        while (first != last)
        {
            uint node = nodes.GetValueAt(first);
            first++;
            minimum = Math.Min(minimum, this.Scores.GetAt(basePosition + node));
        }
        return minimum;
    }
    /// <summary>
    /// Scores each row of rows as a tetrahedron and stops as soon as the running minimum falls
    /// below threshold. The result is that minimum, capped at 1.
    /// </summary>
    public double MinEvaluation(PixelGrid rows, double threshold)
    {
        double minimum;
        uint offset;
        uint row;
        uint rowCount = rows.GetHeight();
        uint pitch = rows.GetPitch();
        offset = rows.GetOffset();
        minimum = 1d;
        for (row = 0u; row < rowCount && minimum >= threshold; row++)
        {
            double quality = this.Evaluator.Evaluate(this.Points, this.Values, new TetraElement(offset, rows));
            minimum = Math.Min(minimum, quality);
            // Rows are stepped by the grid pitch, not by a fixed width.
            offset += pitch;
        }
        return minimum;
    }
    /// <summary>
    /// Evaluates the node's stored row without writing Scores; UpdateScore is the variant that
    /// stores the result.
    /// </summary>
    public double Evaluate(uint node)
    {
        TetraElement element = new TetraElement(this.Adjacency.RowOffset(node), this.Adjacency);
        return this.Evaluator.Evaluate(this.Points, this.Values, element);
    }
    public double Evaluate(TetraElement element)
    {
        return this.Evaluator.Evaluate(this.Points, this.Values, element);
    }
    /// <summary>
    /// Clears scores, then appends each row's quality and stops after the first one at or below
    /// threshold, which is still appended. True only if all rows scored above it. Example:
    /// threshold 0.1 with qualities 0.5, 0.05, 0.9 leaves [0.5, 0.05] and returns false.
    /// </summary>
    public bool FillScoresUntil(PixelGrid rows, IDoubleVector scores, double threshold)
    {
        uint row;
        uint offset;
        uint rowCount = rows.GetHeight();
        double quality;
        uint pitch = rows.GetPitch();
        offset = rows.GetOffset();
        scores.Clear();
        for (row = 0u; row < rowCount; row++)
        {
            quality = this.Evaluator.Evaluate(this.Points, this.Values, new TetraElement(offset, rows));
            scores.Add(quality);
            if (quality <= threshold)
                break;
            offset += pitch;
        }
        return row == rowCount;
    }
    /// <summary>
    /// Same contract as the grid overload, reading each listed node's row from Adjacency.
    /// </summary>
    public bool FillScoresUntil(UIntVector nodes, IDoubleVector scores, double threshold)
    {
        uint count = nodes.GetLength();
        uint position = nodes.GetBaseOffset();
        uint offset = 0u;
        scores.Clear();
        uint index;
        for(index = 0u; index < count; index++)
        {
            offset = this.GetAdjacencyStart(nodes.GetValueAt(position));
            double quality = this.Evaluator.Evaluate(this.Points, this.Values, new TetraElement(offset, this.Adjacency));
            scores.Add(quality);
            if (quality <= threshold)
                break;
            position++;
        }
        return index == count;
    }
    /// <summary>
    /// Assigns scores pairwise to the listed nodes, reading scores from its start index.
    /// </summary>
    public void CopyScores(UIntVector nodes, IDoubleVector scores)
    {
        uint count = nodes.GetLength();
        uint nodePosition = nodes.GetBaseOffset();
        uint scorePosition = scores.GetStartIndex();
        for (uint index = 0u; index < count; index++)
        {
            this.Scores.SetAt(nodes.GetValueAt(nodePosition), scores.GetAt(scorePosition));
            nodePosition++;
            scorePosition++;
        }
    }
    /// <summary>
    /// Rebuilds Scores with one entry per node row, zero for nodes it does not evaluate, and
    /// returns the lowest quality capped at 1. Only nodes found by TryGetNode are scored, and with
    /// activeOnly only active ones.
    /// </summary>
    public double ComputeMinScore(bool activeOnly)
    {
        uint node;
        double minimum;
        uint position;
        double quality;
        uint nodeCount = this.Adjacency.GetHeight();
        uint offset = 0u;
        minimum = 1d;
        this.Scores.Clear();
        if (!this.Scores.ResizeFill(nodeCount, 0d))
            return 0d;
        position = this.Scores.GetStart();
        for (node = 0u; node < nodeCount; node++)
        {
            this.Scores.SetAt(position, 0d);
            if (this.TryGetNode(node, ref offset))
            {
                if (!activeOnly || this.IsActiveNode(node))
                {
                    quality = this.Evaluator.Evaluate(this.Points, this.Values, new TetraElement(offset, this.Adjacency));
                    this.Scores.SetAt(position, quality);
                    if (quality < minimum)
                    {
                        minimum = quality;
                    }
                    else
                        if (!ArrayFiller.IsFinite(quality))
                        {
                            minimum = 0d;
                            break;
                        }
                }
            }
            position++;
        }
        return minimum;
    }
    /// <summary>
    /// Re-evaluates the node's row, stores the quality in Scores and returns it.
    /// </summary>
    public double UpdateScore(uint node)
    {
        uint offset = this.GetAdjacencyStart(node);
        double quality = this.Evaluator.Evaluate(this.Points, this.Values, new TetraElement(offset, this.Adjacency));
        this.Scores.SetAt(node, quality);
        return quality;
    }
    /// <summary>
    /// Rescores each listed node in Scores and returns the lowest new quality, capped at 1; an
    /// empty range gives 1.
    /// </summary>
    public double ComputeMinScore(uint first, uint last, UIntVector nodes)
    {
        double minimum = 1d;
        for (; first != last; first++)
        {
            double quality = this.UpdateScore(nodes.GetValueAt(first));
            minimum = Math.Min(minimum, quality);
        }
        return minimum;
    }
    /// <summary>
    /// Finds the lowest and highest stored score among nodes the filter accepts, skipping
    /// Double.MinValue entries; returns (0, 0) when no node qualifies.
    /// </summary>
    public System.Tuple<double, double> GetScoreRange(ElementFilter filter)
    {
        System.Tuple<double, double> range;
        double score;
        uint node, position;
        bool found;
        uint nodeCount = this.Adjacency.GetHeight();
        position = this.Scores.GetStartIndex();
        // Starting at (MaxValue, MinValue) lets the first accepted score set both ends.
        range = new System.Tuple<double, double>(System.Double.MaxValue, System.Double.MinValue);
        found = false;
        for (node = 0u; node < nodeCount; node++)
        {
            score = this.Scores.GetAt(position);
            if (filter.Accepts(node) && score != System.Double.MinValue)
            {
                if (score < range.Item1)
                    range = new System.Tuple<double, double>(score, range.Item2);
                if (score > range.Item2)
                    range = new System.Tuple<double, double>(range.Item1, score);
                found = true;
            }
            position++;
        }
        if (!found)
            range = new System.Tuple<double, double>(0d, 0d);
        return new System.Tuple<double, double>(range.Item1, range.Item2);
    }
    /// <summary>
    /// Uses a TagView over Tags as the filter for the full score range.
    /// </summary>
    public System.Tuple<double, double> GetScoreRange()
    {
        return new System.Tuple<double, double>(this.GetScoreRange(new TagView(this.Tags)).Item1, this.GetScoreRange(new TagView(this.Tags)).Item2);
    }
    public double GetMinScore()
    {
        return this.GetScoreRange().Item1;
    }
    public TriangleEdgeOptimizer CreateWalker(bool flag)
    {
        return new TriangleEdgeOptimizer(this.Adjacency, this.AdjacencyOrder, flag, new TagView(this.Tags));
    }
    /// <summary>
    /// Copies the coordinates of points from firstPoint onward into catalog.NodeData and assigns
    /// the graph's value, corner, neighbour, score, label and tag vectors to the catalog. Returns
    /// the result of the coordinate copy.
    /// </summary>
    public bool SaveState(Configuration.ErrorCatalog catalog, uint firstPoint)
    {
        uint pointCount = this.Points.GetCount();
        catalog.NodeData.Reshape(Convert.ToUInt32(DomainGraph.GeometrySizes.Dimensions), firstPoint);
        bool saved = catalog.NodeData.ReshapeFrom(new Geometry2(this.Points, 0u, firstPoint, Convert.ToUInt32(DomainGraph.GeometrySizes.Dimensions), pointCount - firstPoint));
        catalog.gwz = this.Values;
        catalog.gxa = this.Adjacency;
        catalog.AdjacencyOrder = this.AdjacencyOrder;
        catalog.Scores = this.Scores;
        catalog.Labels = this.Labels;
        catalog.gxf = this.Tags;
        return saved;
    }
    public bool CheckpointState(Configuration.ErrorCatalog catalog, uint firstPoint)
    {
        // Saves first, so the counts below are taken from the catalog's copied data.
        bool saved = this.SaveState(catalog, firstPoint);
        this.ForwardIndex.FillTotals(catalog);
        // 4294967295.0 equals UInt32.MaxValue, so this is the point count minus unlabeled points.
        // Example: 10 points with 3 unlabeled gives 7.
        catalog.LabeledPointCount = catalog.NodeData.GetCount() - ArrayFiller.CountEqual(catalog.Labels.GetBaseOffset(), catalog.Labels.GetEndOffset(), catalog.Labels, 4294967295.0);
        catalog.PointCount = catalog.NodeData.GetCount();
        catalog.NodeCount = catalog.gxa.GetHeight();
        if (!catalog.gxf.IsEmpty())
        {
            // The tag count is the highest tag plus one; removed and pending nodes carry negative tags.
            int maxTag = catalog.gxf.GetAt(0u);
            for (uint tagPosition = 1u; tagPosition < catalog.gxf.GetLength(); tagPosition++)
                maxTag = Math.Max(maxTag, catalog.gxf.GetAt(tagPosition));
            // Example: tags [2, -1, 0] give a tag count of 3. With no tags, TagCount keeps its
            // previous value.
            catalog.TagCount = maxTag + 1;
        }
        // The score sink is emptied before all current scores are added, so it reflects this
        // checkpoint only.
        catalog.ScoreSink.ClearBins();
        catalog.ScoreSink.AddRange(catalog.Scores);
        return saved;
    }
    /// <summary>
    /// Defragments Points, which fills mapping with each old point's new index or MaxValue for
    /// dropped points. Only when the count shrank are the corner indices in Adjacency remapped, the
    /// labels moved to their new indices and truncated, and Values reordered. The label copy runs
    /// upward in the same vector, so each target must be at or below its source index; mapping [0,
    /// MaxValue, 1] moves label 2 into slot 1.
    /// </summary>
    public void RegisterNewNodes(UIntVector mapping)
    {
        uint pointCount = this.Points.GetCount();
        if (this.Points.Defragment(mapping) < pointCount)
        {
            MeshUtilities2.Remap(this.Adjacency, mapping);
            for (uint point = 0u; point < mapping.GetLength(); point++)
            {
                uint target = mapping.GetValueAt(point);
                if (target != System.UInt32.MaxValue)
                    this.Labels.SetAt(target, this.Labels.GetValueAt(point));
            }
            this.Labels.Resize(this.Points.GetCount());
            if (!this.Values.IsEmpty())
                this.Values.AssignFromSelection(mapping, this.Points.GetCount());
        }
    }
    /// <summary>
    /// Compacts node rows through mapping (old node to new index, or MaxValue for dropped), and
    /// only when rows were dropped does it also compact the neighbour rows and rename node ids in
    /// AdjacencyOrder and Labels. Tags, Marks and Scores are then moved and truncated to the new
    /// height. Each move copies upward within the same vector, so targets must be at or below their
    /// sources.
    /// </summary>
    public void RemapNodes(UIntVector mapping)
    {
        uint nodeCount = this.Adjacency.GetHeight();
        if (this.Adjacency.CompactInto(mapping) < nodeCount)
        {
            this.AdjacencyOrder.CompactInto(mapping);
            MeshUtilities2.Remap(this.AdjacencyOrder, mapping);
            MeshUtilities2.Remap(this.Labels, mapping);
            uint node = 0u;
            uint target;
            while (node < mapping.GetLength())
            {
                target = mapping.GetValueAt(node);
                if (target != System.UInt32.MaxValue)
                    this.Tags.SetAt(target, this.Tags.GetAt(node));
                node++;
            }
            node = 0u;
            while (node < mapping.GetLength())
            {
                target = mapping.GetValueAt(node);
                if (target != System.UInt32.MaxValue)
                    this.Marks.SetAt(target, this.Marks.GetValueAt(node));
                node++;
            }
            node = 0u;
            while (node < mapping.GetLength())
            {
                target = mapping.GetValueAt(node);
                if (target != System.UInt32.MaxValue)
                    this.Scores.SetAt(target, this.Scores.GetAt(node));
                node++;
            }
            this.Tags.Resize(this.Adjacency.GetHeight());
            this.Marks.Resize(this.Adjacency.GetHeight());
            this.Scores.Resize(this.Adjacency.GetHeight());
        }
    }
    /// <summary>
    /// The mapping is built and dropped here, for callers that only need the compaction.
    /// </summary>
    public void RemapNodes()
    {
        UIntVector mapping = new UIntVector();
        this.RemapNodes(mapping);
    }
    public bool TryEvaluateEdge(Segment2 edge, double[] midpoint, Sample sample)
    {
        // Passes the edge's two points and factor 0.5 to Values, which writes the coordinates into
        // midpoint and the value into sample and reports success.
        return this.Values.ApplyTransform(this.Points, edge.NodeAt(0u), edge.NodeAt(1u), 0.5, midpoint, sample);
    }
    public void ComputeEdgeVector(Segment2 edge, double[] result)
    {
        // Passes scale 0.5, the second endpoint before the first, and Dimensions (three)
        // components, writing into result from index 0.
        VectorKernels.ScaledDiffBlock(0.5, this.Points.ToOffset(edge.NodeAt(1u)), this.Points, this.Points.ToOffset(edge.NodeAt(0u)), this.Points, 0u, result, Convert.ToUInt32(DomainGraph.GeometrySizes.Dimensions));
    }
    public bool ValidateMatching()
    {
        BitStore adjacency = this.Adjacency;
        // order is AdjacencyOrder itself, so PathSearch works on the live neighbour store; only a
        // non-negative status makes AdjacencyOrder attach to the result.
        PixelGrid order = this.AdjacencyOrder;        
        int status = PathSearch.PrepareAndRun(adjacency, order, 2, 5u);
        if (status >= 0)
            this.AdjacencyOrder.AttachTo(order, this.AdjacencyOrder.GetElementSize());
        return status >= 0;
    }
    /// <summary>
    /// Replaces oldNodes by the rows of newRows and returns the new node ids in result. First it
    /// finds the outside neighbours across the old nodes' faces and runs Solver over the new rows
    /// plus those neighbours' rows to link faces. Only if the links are unique does it write: old
    /// slots are reused first, extra rows become new nodes with the first old node's tag, surplus
    /// old nodes are removed, and both sides' links go into AdjacencyOrder. Every false return
    /// happens before any node is changed.
    /// </summary>
    public bool TryReassign(UIntVector oldNodes, PixelGrid newRows, IDoubleVector scores, UIntVector result)
    {
        uint index;
        UIntVector pairs;
        PixelGrid links, rows;
        uint position, node, neighbor, linkPosition, faceCount, newCount;        
        uint oldCount = oldNodes.GetLength();
        newCount = newRows.GetHeight();
        uint rowOffset, slot;
        bool ok;
        uint cornerOffset, cornerCount, pairCount, kept, rowCount;
        // Number of old node slots reused: 3 old and 5 new rows overwrite 3 and add 2, while 5 old
        // and 3 new overwrite 3 and remove 2.
        uint reusedCount = Math.Min(oldCount, newCount);
        pairs = this.ScratchB;
        rows = this.LeftBuffer;
        links = this.RightBuffer;
        IndexVisitorBase visitor;        
        uint lastNeighbor;
        ValuePusher pusher = new ValuePusher(pairs);
        ConnectivityWriter writer = new ConnectivityWriter(links, this.Solver);
        visitor = new IndexVisitorBase();
        faceCount = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        cornerCount = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        uint linkWidth = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        result.Clear();        
        // Nothing to replace and nothing to add counts as success.
        if (oldCount + newCount == 0u)
            return true;
        int tag = this.GetTag(oldNodes.First());
        rows.Clear();
        links.Clear();
        // Both buffers need room for one row per old and per new node before the solver runs.
        if (!rows.CanExpandInPlace(Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES), oldCount + newCount, 1u) || !links.CanExpandInPlace(faceCount, oldCount + newCount, 1u))
            return false;
        if(!result.Reserve(newCount + oldCount, 1u))
            return false;
        // Gathers the corner rows of the old nodes, which the solver then uses to find their
        // faces.
        MatrixKernels.MultiplyIndexed(this.Adjacency, oldNodes, rows);
        pairs.Clear();
        this.Solver.Load(rows, Math.Max(oldCount, newCount) * faceCount);
        this.Solver.Prepare(oldCount, 0u);
        // The pusher appends each face the solver reports to pairs as position * faceCount + face,
        // with position an index into oldNodes.
        ok = PathSearch.ReduceConnections(this.Solver, visitor, pusher, 2);
        pairCount = pairs.GetLength();
        rows.Clear();
        if (!ok)
        {
            pairs.Clear();
            return false;
        }
        rows.IsContainedIn(newRows);        
        // Re-encodes each old face from the far side as neighbour * faceCount + the neighbour's
        // slot that points back, dropping faces with no neighbour. With faceCount 4, code 9 is
        // oldNodes[2], face 1.
        for (index = 0u, position = kept = pairs.GetBaseOffset(); index < pairCount; index++)
        {
            node = pairs.GetValueAt(position) / faceCount;
            uint face = pairs.GetValueAt(position) % faceCount;
            node = oldNodes.GetValueAt(node);
            neighbor = this.FindNeighborSlot(node, face);
            if (neighbor != System.UInt32.MaxValue)
            {
                uint backSlot = this.FindSlot(neighbor, node);
                pairs.SetAt(kept, (neighbor * faceCount) + backSlot);
                kept++;
            }
            position++;
        }
        pairs.Resize(kept - pairs.GetBaseOffset());
        pairCount = pairs.GetLength();
        // Sorting groups all faces of the same neighbour together, so each neighbour is handled
        // once below.
        ArrayFiller.Sort(pairs.GetBaseOffset(), pairs.GetEndOffset(), pairs);        
        for(index = 0u, position = pairs.GetBaseOffset(), lastNeighbor = System.UInt32.MaxValue; index < pairCount; index++)
        {
            neighbor = pairs.GetValueAt(position) / faceCount;
            // Each distinct neighbour is appended to result once and its corner row is added to
            // rows.
            if (neighbor != lastNeighbor)
            {
                lastNeighbor = neighbor;
                result.Append(neighbor);
                rows.MatchesMask(this.GetNeighborSet(neighbor).GetIndices(), 1u);
            }
            // Adding (height - 1 - neighbour) * faceCount turns neighbour * faceCount + slot into
            // (height - 1) * faceCount + slot, the code of that face in the neighbour's row just
            // added. Unsigned wraparound in the subtraction still gives this sum.
            pairs.SetAt(position, pairs.GetValueAt(position) + ((rows.GetHeight() - 1u - neighbor) * faceCount));
            position++;
        }        
        rowCount = rows.GetHeight();
        // One link row per grid row, every slot starting as no neighbour.
        links.ResizeAndFill(faceCount, rowCount, System.UInt32.MaxValue);
        this.Solver.ClearSelection();
        this.Solver.Prepare(newCount, 0u);
        // Marks every outside face as open, so the solver can pair it with a face of the new rows.
        for (index = 0u, position = pairs.GetBaseOffset(); index < pairCount; index++)
        {
            this.Solver.Select(pairs.GetValueAt(position));
            position++;
        }        
        ok = PathSearch.ReduceConnections(this.Solver, writer, visitor, 2);
        // A row that names the same neighbour in two slots would break the face links, so it fails
        // the whole call.
        if (ok)
            ok = DomainGraph.HasUniqueNeighbors(links);
        if (!ok)
        {
            pairs.Clear();
            rows.Clear();
            links.Clear();
            return false;
        }
        // result already holds the outside neighbours; reused old nodes are appended after them.
        // Each reused node's old corners are unlinked before its row is overwritten.
        for (index = 0u, rowOffset = rows.GetBaseOffset(); index < reusedCount; index++)
        {
            node = oldNodes.GetValueAt(index);
            result.Append(node);
            cornerOffset = this.Adjacency.RowOffset(node);
            this.ClearLabels(cornerOffset, cornerOffset + cornerCount, this.Adjacency);            
            this.SetAdjacencyRow(rowOffset, rows, node, scores.GetAt(index));
            rowOffset += cornerCount;
        }
        index = reusedCount;
        while (index < newCount)
        {
            node = this.AddNode(rowOffset, rows, tag, scores.GetAt(index));
            result.Append(node);
            rowOffset += cornerCount;
            index++;
        }
        // Surplus old nodes lose their corner labels and are removed.
        for (; index < oldCount; index++)
        {
            node = oldNodes.GetValueAt(index);
            cornerOffset = this.Adjacency.RowOffset(node);
            this.ClearLabels(cornerOffset, cornerOffset + cornerCount, this.Adjacency);            
            this.RemoveNode(node);
        }        
        // Rotation moves the node ids after the neighbours to the front, so result position i
        // names the node written from grid row i: new nodes first, then outside neighbours.
        ArrayFiller.Rotate(result.GetBaseOffset(), result.GetBaseOffset() + rowCount - newCount, result.GetEndOffset(), result);        
        // Link entries are row indices into the grid and are turned into node ids through result.
        for (index = 0u, linkPosition = links.GetBaseOffset(); index < rowCount * linkWidth; index++)
        {
            if (links.GetValueAt(linkPosition) != uint.MaxValue)
                links.SetAt(linkPosition, result.GetValueAt(links.GetValueAt(linkPosition)));
            linkPosition++;
        }
        // New nodes take their whole link row.
        for (index = 0u, linkPosition = links.GetBaseOffset(); index < newCount; index++)
        {
            neighbor = result.GetValueAt(index);
            VectorKernels.CopyStrided(linkPosition, links, this.AdjacencyOrder.RowOffset(neighbor), this.AdjacencyOrder, faceCount);
            linkPosition += faceCount;
        }
        // Outside neighbours only take the slots the solver filled; their other links keep their
        // current values.
        for (; index < rowCount; index++)
        {
            neighbor = result.GetValueAt(index);
            for (slot = 0u; slot < faceCount; slot++)
            {
                if (links.GetValueAt(linkPosition + slot) != System.UInt32.MaxValue)
                    this.SetNeighborSlot(neighbor, slot, links.GetValueAt(linkPosition + slot));
            }
            linkPosition += faceCount;
        }
        // Keeps just the new node ids and makes them the labels of their corners.
        result.Resize(newCount);
        this.UnlinkPoints(result.GetBaseOffset(), result.GetEndOffset(), result);        
        pairs.Clear();
        rows.Clear();
        links.Clear();
        return true;
    }
    /// <summary>
    /// Builds one new node per entry of faces, each entry a face code node * 4 + face, from apex
    /// followed by that face's three corners. The codes are overwritten in place with the outside
    /// neighbour's code from its side, or MaxValue. Solver links the new nodes to each other. Old
    /// slots are then reused, extra nodes added and surplus nodes removed, and each new node is
    /// linked both ways to the node across its base face. Returns false before any node changes if
    /// buffers or the solver fail.
    /// </summary>
    public bool TryInsertNodes(UIntVector oldNodes, UIntVector faces, uint apex, IDoubleVector scores, UIntVector result)
    {
        uint index;
        PixelGrid links;
        uint rowOffset, newCount;
        PixelGrid rows;
        uint position, width, linkPosition, node, neighbor, oldPosition, reusedCount;
        uint oldCount = oldNodes.GetLength();
        newCount = faces.GetLength();
        reusedCount = Math.Min(oldCount, newCount);
        rows = this.LeftBuffer;
        links = this.RightBuffer;
        uint rowWidth, slot, face;
        ConnectivityWriter writer = new ConnectivityWriter(links, this.Solver);
        IndexVisitorBase visitor = new IndexVisitorBase();
        width = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        rowWidth = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        result.Clear();
        if (oldCount + newCount == 0u)
            return true;
        int tag = this.GetTag(oldNodes.First());
        rows.Clear();
        links.Clear();
        // Each new row has room for NBR_NODES entries, and every link starts as no neighbour.
        if (!rows.Resize(rowWidth, newCount) || !links.ResizeAndFill(width, newCount, uint.MaxValue))
            return false;        
        if (!result.Reserve(newCount, 1u))
            return false;
        rowOffset = rows.GetBaseOffset();
        for (index = 0u, position = faces.GetBaseOffset(); index < newCount; index++)
        {
            // With a width of 4, code 30 decodes to node 7, face 2.
            node = faces.GetValueAt(position) / width;
            face = faces.GetValueAt(position) % width;
            uint cornerOffset = this.GetAdjacencyStart(node);            
            rows.SetAt(rowOffset, apex);
            rowOffset++;
            // Writes the face's corner indices after apex and returns the offset just past them,
            // the start of the next row.
            rowOffset = TetraElement.NodeIndicesFromNodeIndices(face, cornerOffset, this.Adjacency, rowOffset, rows);
            neighbor = this.FindNeighborSlot(node, face);
            if (neighbor != uint.MaxValue)
            {
                slot = this.FindSlot(neighbor, node);
                neighbor = ((neighbor * width) + slot);
            }            
            // From here each faces entry is the far side's code neighbour * width + back slot, or
            // MaxValue for a face with no neighbour.
            faces.SetAt(position, neighbor);
            position++;
        }        
        this.Solver.Load(rows, newCount * (width - 1u));
        this.Solver.Prepare(newCount, 1u);
        if (!PathSearch.ReduceConnections(this.Solver, writer, visitor, 2))
        {
            rows.Clear();
            links.Clear();
            return false;
        }        
        oldPosition = oldNodes.GetBaseOffset();
        rowOffset = rows.GetBaseOffset();
        for (index = 0u; index < reusedCount; index++)
        {
            node = oldNodes.GetValueAt(oldPosition);
            result.Append(node);
            this.SetAdjacencyRow(rowOffset, rows, node, scores.GetAt(index));            
            oldPosition++;
            rowOffset += rowWidth;
        }
        index = reusedCount;
        while (index < newCount)
        {            
            node = this.AddNode(rowOffset, rows, tag, scores[index]);
            result.Append(node);
            index++;
            rowOffset += rowWidth;
        }
        // Old nodes beyond the number of new rows are removed.
        if (reusedCount < oldCount)
            this.RemoveNodes(oldNodes.GetBaseOffset() + reusedCount, oldNodes.GetEndOffset(), oldNodes);
        linkPosition = links.GetBaseOffset();
        // Solver links name rows of the grid and are turned into node ids through result.
        for(index = 0u; index < newCount * width; index++)
        {
            if (links.GetValueAt(linkPosition) != System.UInt32.MaxValue)
                links.SetAt(linkPosition, result.GetValueAt(links.GetValueAt(linkPosition)));
            linkPosition++;
        }
        oldPosition = result.GetBaseOffset();
        position = faces.GetOffset();
        linkPosition = links.GetBaseOffset();
        for (index = 0u; index < newCount; index++)
        {
            // Where a base face had an outside neighbour, that neighbour's slot is pointed at the
            // new node, and the neighbour goes into slot 0 of the new node's link row.
            if (faces.GetValueAt(position) != System.UInt32.MaxValue)
            {
                neighbor = faces.GetValueAt(position) / width;
                slot = faces.GetValueAt(position) % width;
                this.SetNeighborSlot(neighbor, slot, result.GetValueAt(oldPosition));
                links.SetAt(linkPosition, neighbor);
            }
            // The finished link row, including slot 0, is copied into AdjacencyOrder for the new
            // node.
            VectorKernels.CopyStrided(linkPosition, links, this.AdjacencyOrder.RowOffset(result.GetValueAt(oldPosition)), this.AdjacencyOrder, width);
            oldPosition++;
            position++;
            linkPosition += width;
        }
        // Makes the new nodes the labels of their corner points.
        this.UnlinkPoints(result.GetBaseOffset(), result.GetEndOffset(), result);        
        rows.Clear();
        links.Clear();
        return true;
    }
    /// <summary>
    /// Refills nodes with the ids of ForwardIndex's primary elements followed by its primary pairs;
    /// the result is always 1.
    /// </summary>
    public int SaveBoundaries(PixelGrid nodes)
    {
        nodes.Clear();
        MeshHelpers.AppendNodeIds(this.GetForwardIndex().GetPrimaryElements(), nodes);
        MeshHelpers.AppendNodeIds(this.GetForwardIndex().GetPrimaryPairs(), nodes);
        return 1;
    }
    public BloomFilterSet GetRegions()
    {
        return this.Regions;
    }
    /// <summary>
    /// Adds each distinct listed point that has no node label and for which IsPositiveAt is true,
    /// and returns how many the region set grew by. An empty list returns 0 before Regions is
    /// touched.
    /// </summary>
    public uint AddRegions(UIntVector points)
    {
        uint before = this.Regions.GetCount2();
        UIntVector sorted = new UIntVector();
        if (points.IsEmpty())
            return 0u;
        this.Regions.ContainsItem(before + points.GetLength());
        sorted.TryCopyFrom(points);
        // Sorting and then Unique removes repeated points before they are offered to Regions.
        ArrayFiller.Sort(sorted.GetBaseOffset(), sorted.GetEndOffset(), sorted);        
        sorted.Resize(ArrayFiller.Unique(sorted.GetBaseOffset(), sorted.GetEndOffset(), sorted) - sorted.GetBaseOffset());
        for(uint position = sorted.GetBaseOffset(); position != sorted.GetEndOffset(); position++)
        {
            uint point = sorted.GetValueAt(position);
            if (this.Labels.GetValueAt(point) == uint.MaxValue && this.Values.IsPositiveAt(point))
                this.Regions.TryAdd(point);
        }
        return this.Regions.GetCount2() - before;
    }
    public uint CountLabeledNodes()
    {
        // Number of points that have a node label; 4294967295.0 equals UInt32.MaxValue.
        return this.Labels.GetLength() - ArrayFiller.CountEqual(this.Labels.GetBaseOffset(), this.Labels.GetEndOffset(), this.Labels, 4294967295.0);
    }
    /// <summary>
    /// MaxValue as limit means no limit; otherwise the limit minus the labeled count, floored at 0.
    /// Example: limit 100 with 30 labeled gives 70, and with 120 labeled gives 0.
    /// </summary>
    public uint GetRemainingCapacity(uint limit)
    {
        if (limit >= System.UInt32.MaxValue)
            return System.UInt32.MaxValue;
        uint labeled = this.CountLabeledNodes();
        return limit - Math.Min(labeled, limit);
    }
    /// <summary>
    /// Collects into nodes the nodes around point, starting from start or, when start is MaxValue,
    /// from the point's label. An unlabeled point with no start leaves nodes unchanged and complete
    /// false. nodes is not cleared first.
    /// </summary>
    public void ComputeNeighborhood(uint point, UIntVector nodes, ref bool complete, uint start)
    {
        complete = false;
        this.ScratchA.Clear();
        if (start == System.UInt32.MaxValue)
            start = this.Labels.GetValueAt(point);
        if (start != System.UInt32.MaxValue)
            PathSearch.CollectNeighbors(point, start, this.Adjacency, this.AdjacencyOrder, nodes, ref complete, this.ScratchA, this.Counter);
    }
    /// <summary>
    /// Variant that empties nodes before the search.
    /// </summary>
    public void ComputeNeighborhood2(uint point, UIntVector nodes, ref bool complete, uint start)
    {
        nodes.Clear();
        this.ComputeNeighborhood(point, nodes, ref complete, start);
    }
    /// <summary>
    /// When both endpoints carry the same label, that node is returned without a search; otherwise
    /// PathSearch.SelectNodes looks from the first endpoint's label for a node containing both and
    /// writes it into label.
    /// </summary>
    public uint GetEdgeLabel(Segment2 edge)
    {
        uint first = edge.NodeAt(0u);
        uint second = edge.NodeAt(1u);
        uint label = this.Labels.GetValueAt(first);        
        if (!AlwaysEnabled.IsEnabled() || this.Labels.GetValueAt(second) != label)
        {
            PathSearch.SelectNodes(first, second, ref label, this.Adjacency, this.AdjacencyOrder, this.ScratchA, this.Counter, this.Buffer);
        }
        return label;
    }
    /// <summary>
    /// Collects nodes around the edge, and faces when wanted, starting from start or, when start is
    /// MaxValue, from the first endpoint's label. Neither output is cleared here.
    /// </summary>
    public void ComputeEdge(Segment2 edge, UIntVector nodes, UIntVector faces, ref bool complete, uint start)
    {        
        uint first = edge.NodeAt(0u);
        uint second = edge.NodeAt(1u);
        if(start == System.UInt32.MaxValue)
            start = this.Labels.GetValueAt(first);
        PathSearch.ProcessSelection(first, second, start, this.Adjacency, this.AdjacencyOrder, nodes, faces, ref complete, this.ScratchA, this.Counter, this.Buffer);
    }
    /// <summary>
    /// Clears nodes and discards the face output.
    /// </summary>
    public void ComputeEdge(Segment2 edge, UIntVector nodes, ref bool complete, uint start)
    {
        nodes.Clear();
        UIntVector faces = new UIntVector();
        this.ComputeEdge(edge, nodes, faces, ref complete, start);
    }
    public void ComputeEdge2(Segment2 edge, UIntVector nodes, UIntVector faces, ref bool complete, uint start)
    {        
        nodes.Clear();
        faces.Clear();
        this.ComputeEdge(edge, nodes, faces, ref complete, start);
    }
    /// <summary>
    /// Collects the nodes around the face's edge 0 and keeps, in order, only those whose corner row
    /// contains the whole face.
    /// </summary>
    public void FilterPoints(Triangle4 face, UIntVector nodes)
    {
        uint position, kept;
        Segment2 edge = new Segment2();
        uint limit, offset;
        bool complete = false;
        limit = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        face.SetEdge(0u, edge);
        this.ComputeEdge(edge, nodes, ref complete, System.UInt32.MaxValue);        
        for (position = kept = nodes.GetBaseOffset(); position != nodes.GetEndOffset(); position++)
        {
            offset = this.Adjacency.RowOffset(nodes.GetValueAt(position));
            if (TetraElement.FindFace(face, offset, this.Adjacency) < limit)
            {
                if (kept < position)
                    nodes.SetAt(kept, nodes.GetValueAt(position));
                kept++;
            }
        }
        nodes.Resize(kept - nodes.GetBaseOffset());
    }
    public uint FindSpanningPair(Triangle4 face, UIntVector nodes)
    {
        uint front = 0u;
        uint back = 0u;
        this.FindSpanningPair(face, ref front, ref back, nodes);
        return front;
    }
    /// <summary>
    /// Sorts the nodes that share face into front and back: the first node's faces are compared
    /// with face, and orientation 1 makes it front, while -1 makes it back and the second candidate
    /// front. Both stay MaxValue if no node shares the face or no corner face matches.
    /// </summary>
    public void FindSpanningPair(Triangle4 face, ref uint front, ref uint back, UIntVector nodes)
    {
        UIntVector candidates = nodes;
        uint corner;
        int orientation;
        uint first;
        Triangle4 side = new Triangle4();
        orientation = 0;
        uint cornerCount = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        front = System.UInt32.MaxValue;
        back = System.UInt32.MaxValue;
        this.FilterPoints(face, candidates);
        if (candidates.IsEmpty())
            return;
        first = candidates.GetValueAt(0u);
        uint offset = this.Adjacency.RowOffset(first);
        for(corner = 0u; corner < cornerCount; corner++)
        {
            TetraElement.NodeIndicesFromNodeIndices(corner, offset, this.Adjacency, 0u, side.GetIndices());
            orientation = Triangle4.TriangleOrientation.CompareOrientation(face.GetIndices(), side.GetIndices());
            if (orientation == 1)
            {
                front = first;
                back = candidates.GetValueAt(1u);
                return;
            }
            else
                if (orientation == -1)
            {
                front = candidates.GetValueAt(1u);
                back = first;
                return;
            }
        }
    }
    /// <summary>
    /// Removes every node carrying PendingTag, first clearing the link back to it from each active
    /// neighbour. Labels are rebuilt only if something was removed, so points are not left naming a
    /// removed node. Returns the number removed.
    /// </summary>
    public uint RemoveDeadNodes()
    {
        uint node, neighbor, removed, corner, tagBase;
        uint nodeCount = this.Adjacency.GetHeight();
        tagBase = this.Tags.GetBaseOffset();
        removed = 0u;
        uint cornerCount = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        for (node = 0u; node < nodeCount; node++)
        {
            if (this.Tags.GetAt(tagBase + node) == DomainGraph.PendingTag())
            {
                for (corner = 0u; corner < cornerCount; corner++)
                {
                    // Only active neighbours have their back link cleared.
                    neighbor = this.FindNeighborSlot(node, corner);
                    if (neighbor != System.UInt32.MaxValue && this.Tags.GetAt(tagBase + neighbor) > DomainGraph.ExcludedTag() && this.Tags.GetAt(tagBase + neighbor) != -1)
                    {
                        uint backSlot = this.FindSlot(neighbor, node);
                        this.AdjacencyOrder.SetElement(backSlot, neighbor, System.UInt32.MaxValue);
                    }
                }
                this.RemoveNode(node);
                removed++;
            }
        }
        if (removed > 0u)
            this.RebuildLabels();
        return removed;
    }
    /// <summary>
    /// Returns the slot of node's link row that holds neighbor, or NBR_BOUNDARIES when the row does
    /// not contain it. Past the end of AdjacencyOrder the value is read as MaxValue.
    /// </summary>
    public uint FindSlot(uint node, uint neighbor)
    {
        uint position = this.AdjacencyOrder.RowOffset(node);
        uint slot = 0u;
        uint limit = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        uint current = this.AdjacencyOrder.GetValueAt(position);
        while (slot < limit && current != neighbor)
        {
            slot++;
            position++;
            if (position >= this.AdjacencyOrder.GetLength())
                current = System.UInt32.MaxValue;
            else
                current = this.AdjacencyOrder.GetValueAt(position);
        }
        return slot;
    }
    /// <summary>
    /// True when no neighbour appears in two slots of the node's link row; repeated MaxValue
    /// entries, meaning no neighbour, are allowed.
    /// </summary>
    public bool HasUniqueNeighbors(uint node)
    {
        uint corner, other;
        bool unique;
        uint offset = this.AdjacencyOrder.RowOffset(node);
        unique = true;
        uint cornerCount = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        for (corner = 0u; corner < cornerCount; corner++)
        {
            uint neighbor = this.AdjacencyOrder.GetValueAt(offset + corner);
            if (neighbor != uint.MaxValue)
            {
                for (other = corner + 1u; other < cornerCount; other++)
                {
                    unique &= !(this.AdjacencyOrder.GetValueAt(offset + other) == neighbor);
                }
            }
        }
        return unique;
    }
    /// <summary>
    /// Applies the same test to every row of links and stops after the first row with a repeat; an
    /// empty grid passes.
    /// </summary>
    public static bool HasUniqueNeighbors(PixelGrid links)
    {
        bool unique;
        uint corner, other, row;
        uint offset = links.GetBaseOffset();
        uint cornerCount, neighbor;
        uint rowCount = links.GetHeight();
        unique = true;
        cornerCount = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        if (links.IsEmpty())
            return unique;
        for (row = 0u; unique && row < rowCount; row++)
        {
            for (corner = 0u; corner < cornerCount; corner++)
            {
                neighbor = links.GetValueAt(offset + corner);
                if (neighbor != System.UInt32.MaxValue)
                {
                    for (other = corner + 1u; other < cornerCount; other++)
                    {
                        unique &= !(links.GetValueAt(offset + other) == neighbor);
                    }
                }
            }
            offset += cornerCount;
        }
        return unique;
    }
    /// <summary>
    /// True only if every listed node passes; stops at the first that fails.
    /// </summary>
    public bool HasUniqueNeighbors(uint first, uint last, UIntVector nodes)
    {
        for (; first != last; first++)
        {
            uint node = nodes.GetValueAt(first);
            if (!this.HasUniqueNeighbors(node))
                return false;
        }
        return true;
    }
    /// <summary>
    /// Endpoints outside Labels give false without a search; otherwise true when a node containing
    /// both endpoints was found.
    /// </summary>
    public bool TryGetEdgeLabel(Segment2 edge, ref uint label)
    {
        uint first = edge.NodeAt(0u);
        uint second = edge.NodeAt(1u);
        label = System.UInt32.MaxValue;
        if(first < this.Labels.GetLength() && second < this.Labels.GetLength())
            label = this.GetEdgeLabel(edge);
        return !(label == System.UInt32.MaxValue);
    }
    public bool TryGetEdgeLabel(Segment2 edge)
    {
        uint label = 0u;
        return this.TryGetEdgeLabel(edge, ref label);
    }
    /// <summary>
    /// Looks for a node containing every corner of face: one corner uses its label, two use the
    /// edge label, and more take candidates around the first two corners and keep the first whose
    /// row contains the rest. False if any corner is beyond Labels.
    /// </summary>
    public bool TryFindCommonNode(Triangle4 face, ref uint node, UIntVector nodes)
    {
        uint corner;
        uint cornerCount = face.CountSides();
        UIntVector candidates = nodes;        
        uint position, candidate, limit, offset;
        bool complete = false;
        limit = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        node = System.UInt32.MaxValue;
        for (corner = 0u; corner < cornerCount; corner++)
        {
            if (face.NodeAt(corner) >= this.Labels.GetLength())
                return false;
        }
        if (cornerCount == 1u)
        {
            node = this.Labels.GetValueAt(face.NodeAt(0u));
        }
        else
            if (cornerCount == 2u)
            {
                this.TryGetEdgeLabel(new Segment2(face.NodeAt(0u), face.NodeAt(1u)), ref node);
            }
            else
            {
                if (face.NodeAt(0u) != face.NodeAt(1u))
                    this.ComputeEdge(new Segment2(face.NodeAt(0u), face.NodeAt(1u)), candidates, ref complete, System.UInt32.MaxValue);
                else
                    this.ComputeNeighborhood2(face.NodeAt(0u), candidates, ref complete, System.UInt32.MaxValue);                
                for (position = candidates.GetBaseOffset(); position != candidates.GetEndOffset() && node == System.UInt32.MaxValue; position++)
                {
                    candidate = candidates.GetValueAt(position);
                    offset = this.GetAdjacencyStart(candidate);
                    // Corners 0 and 1 are already in every candidate, so the check starts at
                    // corner 2.
                    for (corner = 2u; corner < cornerCount; corner++)
                    {
                        if (TetraElement.WhichN(face.NodeAt(corner), offset, this.Adjacency) >= limit)
                            break;
                    }
                    if (corner == cornerCount)
                        node = candidate;
                }
            }
        return !(node == System.UInt32.MaxValue);
    }
    /// <summary>
    /// Collects the nodes around the edge into nodes without clearing it first, and is true when at
    /// least one of them is active.
    /// </summary>
    public bool HasEdgeCandidates(Segment2 edge, UIntVector nodes)
    {
        bool complete = false;
        this.ComputeEdge(edge, nodes, ref complete, System.UInt32.MaxValue);
        return !this.IsConnected(nodes.GetBaseOffset(), nodes.GetEndOffset(), nodes);
    }
    /// <summary>
    /// True when at least one node containing the face is active.
    /// </summary>
    public bool HasCandidates(Triangle4 face, UIntVector nodes)
    {
        this.FilterPoints(face, nodes);
        return !this.IsConnected(nodes.GetBaseOffset(), nodes.GetEndOffset(), nodes);
    }
    /// <summary>
    /// Builds a grouped index from set slots to the nodes at or after firstNode whose corners fall
    /// in those slots: a counting pass, running sums, then a fill pass. With two slots counted 2
    /// and 1 and inclusive running sums, offsets go [0,0,2,1,0], [0,0,2,3,3], and after filling
    /// [0,2,3,3,3], so slot s owns nodes[offsets[s]] up to nodes[offsets[s+1]].
    /// </summary>
    public void BuildReverseIndex(ScratchSet set, uint firstNode, UIntVector offsets, UIntVector nodes)
    {        
        UIntVector counts;
        uint node, slotIndex, offset, position, countCorner, count, fillCorner;
        uint nodeCount = this.Adjacency.GetHeight();
        offset = 0u;
        counts = new UIntVector();
        uint cornerCount = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        offsets.Clear();
        nodes.Clear();
        offsets.ResizeFill(set.GetLength() + 3u, 0u);
        // Counts are kept two entries in, so after the running sums the entry one in is the start
        // position of each slot.
        counts = offsets.Slice(2u, offsets.GetLength() - 2u);
        for(node = firstNode; node < nodeCount; node++)
        {
            if (this.TryGetNode(node, ref offset))
            {
                for (countCorner = 0u; countCorner < cornerCount; countCorner++)
                {
                    slotIndex = set.Lookup(this.Adjacency.GetValueAt(offset));
                    if (slotIndex != uint.MaxValue)
                    {
                        count = counts.GetValueAt(slotIndex);
                        count++;
                        counts.SetAt(slotIndex, count);
                    }
                    offset++;
                }
            }
        }        
        MeshElementUtils.PartialSums(counts.GetBaseOffset(), counts.GetEndOffset(), counts, counts.GetBaseOffset(), counts);
        nodes.Resize(counts.Last());
        // Shifted one entry down, the same storage serves as each slot's write cursor; after
        // filling, each cursor stops where the next slot begins.
        counts = offsets.Slice(1u, offsets.GetLength() - 1u);
        for (node = firstNode; node < nodeCount; node++)
        {
            if (this.TryGetNode(node, ref offset))
            {
                for (fillCorner = 0u; fillCorner < cornerCount; fillCorner++)
                {
                    slotIndex = set.Lookup(this.Adjacency.GetValueAt(offset));
                    if (slotIndex != uint.MaxValue)
                    {
                        position = counts.GetValueAt(slotIndex);
                        nodes.SetAt(position, node);
                        position++;
                        counts.SetAt(slotIndex, position);
                    }
                    offset++;
                }
            }
        }        
        offsets.ShrinkRows(2u);
    }
    public double GetEdgeLength(Segment2 edge)
    {        
        return edge.Measure(this.Points);
    }
    public double GetEdgeWeight(Segment2 edge)
    {
        return edge.Norm(this.Points);
    }
    public double GetEdgeCost(Segment2 edge, bool flag)
    {
        // Passes the edge's two point indices and flag to Values.ComputeCorrelation together with
        // Points.
        return this.Values.ComputeCorrelation(this.Points, edge.NodeAt(0u), edge.NodeAt(1u), flag);
    }
    public double GetEdgeCost(uint first, uint second, bool flag)
    {
        return this.Values.ComputeCorrelation(this.Points, first, second, flag);
    }
    /// <summary>
    /// Clears sink, then visits each edge the walker produces over active-tag nodes and adds its
    /// cost computed with flag false.
    /// </summary>
    public void FillDistances(ResultSink sink)
    {
        TriangleEdgeOptimizer walker = new TriangleEdgeOptimizer(this.Adjacency, this.AdjacencyOrder, true, new TagView(this.Tags));
        // A MaxValue edge and state 0 are the start values the walker's first TryGetNext call
        // receives.
        Segment2 edge = new Segment2(System.UInt32.MaxValue, System.UInt32.MaxValue);
        int state = 0;
        sink.ClearBins();
        while (walker.TryGetNext(ref edge, ref state))
        {
            double cost = this.GetEdgeCost(edge, false);
            sink.Add(cost);
        }
    }
    public void ComputeBounds(PixelGrid nodes, bool flag, ref double minimum, ref double maximum, ref double average)
    {
        // ComputeStatistics takes average before maximum, the reverse of this method's parameter
        // order.
        this.Values.ComputeStatistics(this.Points, nodes, ref minimum, ref average, ref maximum, flag);
    }
    /// <summary>
    /// Checks that both stores have the same height and that each link of a found node leads to a
    /// found node that links back, sharing a face whose orientation from the two sides compares as
    /// -1. Returns false at the first failure.
    /// </summary>
    public bool ValidateOrdering()
    {
        uint node, corner, neighborPosition;
        Triangle4 ownFace, otherFace;
        uint neighbor, cornerCount, backSlot;
        uint offset = 0u, neighborOffset = 0u;
        neighborPosition = 0u;
        uint nodeCount = this.Adjacency.GetHeight();
        ownFace = new Triangle4(System.UInt32.MaxValue);
        otherFace = new Triangle4(System.UInt32.MaxValue);
        cornerCount = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        uint faceSize = Convert.ToUInt32(Triangle4.TriangleSizes.NBR_BOUNDARIES);
        if (this.Adjacency.GetHeight() != this.AdjacencyOrder.GetHeight())
            return false;
        for (node = 0u; node < nodeCount; node++)
        {
            if (this.TryGetNode(node, ref offset, ref neighborPosition))
            {
                for (corner = 0u; corner < cornerCount; corner++)
                {
                    neighbor = this.AdjacencyOrder.GetValueAt(neighborPosition);                    
                    if (neighbor != uint.MaxValue)
                    {
                        if (!this.TryGetNode(neighbor, ref neighborOffset))
                        {
                            return false;
                        }
                        backSlot = this.FindSlot(neighbor, node);
                        if (backSlot >= cornerCount)
                            return false;
                        // When the triangle holds more than three indices, both are reset to
                        // MaxValue first so positions the face copy leaves unwritten hold no
                        // earlier index.
                        if (faceSize > 3u)
                        {
                            ArrayHelpers.FillUintArray(ownFace.GetIndices(), System.UInt32.MaxValue);
                            ArrayHelpers.FillUintArray(otherFace.GetIndices(), System.UInt32.MaxValue);
                        }
                        TetraElement.NodeIndicesFromNodeIndices(corner, offset, this.Adjacency, 0u, ownFace.GetIndices());
                        TetraElement.NodeIndicesFromNodeIndices(backSlot, neighborOffset, this.Adjacency, 0u, otherFace.GetIndices());
                        if (Triangle4.TriangleOrientation.CompareOrientation(ownFace.GetIndices(), otherFace.GetIndices()) != -1)
                            return false;
                    }
                    neighborPosition++;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// True only when every per-point array matches the point count and every per-node array
    /// matches the node row count.
    /// </summary>
    public bool IsConsistent()
    {
        return this.Points.GetCount() == this.Labels.GetLength() && this.Points.GetCount() == this.Values.GetLength() && this.Adjacency.GetHeight() == this.AdjacencyOrder.GetHeight() && this.Adjacency.GetHeight() == this.Scores.GetLength() && this.Adjacency.GetHeight() == this.Tags.GetLength();
    }
    /// <summary>
    /// Measures each node row that TryGetNode finds and stops at the first measure that is not
    /// positive.
    /// </summary>
    public bool AllPositive()
    {
        uint node;
        bool positive;
        double volume;
        uint offset = 0u;
        uint nodeCount = this.Adjacency.GetHeight();
        volume = 1d;
        positive = true;
        for (node = 0u; node < nodeCount; node++)
        {
            if (this.TryGetNode(node, ref offset))
            {
                volume = TetraElement.Measure(this.Points, offset, this.Adjacency);
            }
            positive = (volume > 0);
            if (!positive)
                break;
        }
        return positive;
    }
    /// <summary>
    /// Each accepted node's stored score must be above 1e-12 and match a fresh evaluation to within
    /// 1e-12 times itself; a stored 0.5 allows a difference below 5e-13.
    /// </summary>
    public bool AllScoresMatch()
    {
        uint node;
        bool match;
        double stored;
        TagView view = new TagView(this.Tags);
        uint offset = 0u;
        uint nodeCount = this.Adjacency.GetHeight();
        match = true;
        for (node = 0u; node < nodeCount; node++)
        {
            if (this.TryGetNode(node, ref offset))
            {
                if (view.Accepts(node))
                {
                    stored = this.Scores.GetAt(node);
                    double quality = this.Evaluator.Evaluate(this.Points, this.Values, new TetraElement(offset, this.Adjacency));
                    match = (stored > 1e-12) && (Math.Abs(quality - stored) < 1e-12 * stored);
                    if (!match)
                        break;
                }
            }
        }
        return match;
    }
    /// <summary>
    /// Every face of an active node that has no neighbour must be flagged in ForwardIndex; the
    /// check stops at the first such face that is not.
    /// </summary>
    public bool AllReachable()
    {
        uint node, corner;
        bool reachable;
        Triangle4 face;
        uint offset = 0u;
        uint neighborOffset = 0u;
        uint nodeCount = this.Adjacency.GetHeight();
        face = new Triangle4();
        reachable = true;
        for (node = 0u; reachable && node < nodeCount; node++)
        {
            if (this.TryGetNode(node, ref offset, ref neighborOffset))
            {
                if (this.IsActiveNode(node))
                {                    
                    uint cornerCount = new TetraElement().NFromHere(offset);
                    for (corner = 0u; corner < cornerCount; corner++)
                    {
                        if(this.AdjacencyOrder.GetValueAt(neighborOffset + corner) == uint.MaxValue)
                        {
                            // The face is reset to MaxValue before its corners are copied in, so
                            // no index from the previous face remains.
                            ArrayHelpers.FillUintArray(face.GetIndices(), uint.MaxValue);
                            TetraElement.NodeIndicesFromNodeIndices(corner, offset, this.Adjacency, 0u, face.GetIndices());
                            reachable = this.IsNodeFlagged(face);
                            if (!reachable)
                                break;
                        }
                    }
                }
            }
        }
        return reachable;
    }           
    /// <summary>
    /// Labels must match the point count; every labeled point's node must be found and contain the
    /// point; and every corner of a found node must be empty (MaxValue) or a labeled point.
    /// </summary>
    public bool ValidateTopology()
    {
        bool valid;
        uint point, node;
        uint offset = 0u;
        uint corner, cornerCount;
        uint pointCount = this.Points.GetCount();
        uint nodeCount = this.Adjacency.GetHeight();
        valid = this.Points.GetCount() == this.Labels.GetLength();
        cornerCount = Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);
        if (!valid)
            return false;
        for (point = 0u; point < pointCount; point++)
        {
            node = this.Labels.GetValueAt(point);
            if (node != uint.MaxValue)
            {
                valid = this.TryGetNode(node, ref offset) && TetraElement.WhichN(point, offset, this.Adjacency) < cornerCount;
            }
            if (!valid)
                break;
        }
        for (node = 0u; valid && node < nodeCount; node++)
        {
            if (this.TryGetNode(node, ref offset))
            {
                for (corner = 0u; valid && corner < cornerCount; corner++)
                {
                    point = this.Adjacency.GetValueAt(offset);
                    valid = (point == uint.MaxValue || this.Labels.GetValueAt(point) != uint.MaxValue);
                    offset++;
                }
                if (!valid)
                    break;
            }
        }
        return valid;
    }
    /// <summary>
    /// For every labeled point not listed in excluded, the neighbourhood search must finish, give
    /// at least four nodes, and match the count of distinct corner points, the point itself
    /// included, to the node count. In 3D that is 2P - 6 by Euler's formula for a closed star: 13
    /// points give 20 nodes. Otherwise it is P - 1, so 7 points give 6 nodes.
    /// </summary>
    public bool CheckSimplices(UIntVector excluded)
    {
        UIntVector neighborPoints;
        bool valid;
        uint point;
        UIntVector neighborhood;
        uint target, nodeCount, dimension, pointCount;
        uint totalPoints = this.Points.GetCount();
        valid = true;
        bool complete = false;
        neighborPoints = new UIntVector();
        neighborhood = new UIntVector();
        dimension = Convert.ToUInt32(DomainGraph.GeometrySizes.Dimensions);
        for (point = 0u; point < totalPoints; point++)
        {
            if (this.Labels.GetValueAt(point) != uint.MaxValue)
            {
                target = point;
                // Find returning the end offset means the point is not in excluded.
                if (ArrayFiller.Find(excluded, (int)excluded.GetBaseOffset(), (int)excluded.GetEndOffset(), target) == (long)excluded.GetEndOffset())
                {
                    this.ComputeNeighborhood2(point, neighborhood, ref complete, System.UInt32.MaxValue);
                    valid = complete;
                    if (!valid)
                        break;
                    nodeCount = neighborhood.GetLength();
                    valid = (nodeCount >= (dimension + 1u));
                    if (!valid)
                        break;
                    neighborPoints.Clear();                    
                    this.CopyNeighbors(neighborhood, neighborPoints.GetBaseOffset(), neighborPoints);                    
                    ArrayFiller.Sort(neighborPoints.GetBaseOffset(), neighborPoints.GetEndOffset(), neighborPoints);                    
                    neighborPoints.Resize(ArrayFiller.Unique(neighborPoints.GetBaseOffset(), neighborPoints.GetEndOffset(), neighborPoints) - neighborPoints.GetBaseOffset());
                    pointCount = neighborPoints.GetLength();
                    if (dimension == 3u)
                        valid &= (nodeCount == ((2u * pointCount) - 6u));
                    else
                        valid &= (nodeCount == pointCount - 1u);
                    if (!valid)
                        break;
                }
            }
        }
        return valid;
    }
    public void ReservedHook(bool flag)
    {

    }
    /// <summary>
    /// Vector of per-node stamps with one current value that new stamps use.
    /// </summary>
    internal sealed class CounterList : UIntVector
    {
        private uint current;
        public CounterList()
        {
            this.current = 0u;
        }
        /// <summary>
        /// An index equal to the length is appended; any other index is overwritten in place.
        /// </summary>
        public void SetOrAppend(uint index, uint value)
        {
            if (index == this.GetLength())
            {
                this.Append(value);
                return;
            }
            this.SetAt(index, value);
        }
        public void SetOrAppend(uint index)
        {
            this.SetOrAppend(index, this.current);
        }
        /// <summary>
        /// Sets the current value and writes it into every entry.
        /// </summary>
        public void SetCounter(uint value)
        {
            this.current = value;
            this.WriteCounter();
        }
        public void WriteCounter()
        {
            VectorMath.Fill(this.current, this);
        }
        /// <summary>
        /// Increments before returning, so the first call after construction returns 1.
        /// </summary>
        public uint NextIndex()
        {
            return ++this.current;
        }
        public void SetIndex(uint value)
        {
            this.current = value;
        }
        public uint GetIndex()
        {
            return this.current;
        }
    }
    /// <summary>
    /// Dimensions is the number of coordinates copied per point; NBR_NODES is both the corner count
    /// and the row stride of Adjacency and AdjacencyOrder.
    /// </summary>
    public enum GeometrySizes
    {
        Dimensions = 3,
        NBR_NODES = 4,
        NBR_BOUNDARIES = 4,
    }
}
