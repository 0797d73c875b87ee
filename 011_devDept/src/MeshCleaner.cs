/*
 * Removes tetrahedral elements from a mesh model and emits the triangle faces that separate
 * removed elements from kept ones. Repair drives the work. BuildBoundary fills boundaryEdges,
 * BoundaryVertices, FixedVertices and faceCounts. A breadth-first sweep from the model's frontier
 * deactivates elements, and ShrinkPass, TrimPass and RemoveVertexFans then repeat until nothing
 * changes. A List<bool> of active flags is passed between the methods. Each deactivation lowers
 * faceCounts, which IsRemovable reads to refuse a removal. FlushResults merges the faces in Output
 * into the forward index, and Reset clears the shared sets.
 */
using System;
using System.Collections.Generic;

internal sealed class MeshCleaner
{
    public MeshBuilder2 Model;

    private AdvanceResult progress;

    /// <summary>
    /// Point coordinates used by ComputeDihedralAngle for face areas and unit gradients.
    /// </summary>
    private Context2 points;

    /// <summary>
    /// Element rows: RowOffset(e) gives the start of element e's node row, which ExclusiveNodes
    /// reads to build the triangle on each face.
    /// </summary>
    public BitStore Topology;

    /// <summary>
    /// ElementIndex(f, e) gives the element across face f of element e, or uint.MaxValue when there
    /// is none.
    /// </summary>
    private BitStore neighbors;

    /// <summary>
    /// Maps a frontier node to the element index Repair starts its sweep from.
    /// </summary>
    private UIntVector labels;

    /// <summary>
    /// One entry per primary face of the forward index, starting at 2 and lowered by
    /// DeactivateVertex; a count of 1 or less makes IsRemovable refuse. It is created in
    /// BuildBoundary, so that method must run before Reset, IsRemovable or DeactivateVertex.
    /// </summary>
    private Dictionary<Triangle4, uint> faceCounts;

    /// <summary>
    /// Key comparer for faceCounts; BuildBoundary raises its EntryCount once per insert and
    /// rebuilds the dictionary whenever Grow returns true.
    /// </summary>
    private Triangle4.TriangleComparer faceComparer = new Triangle4.TriangleComparer(8);

    /// <summary>
    /// Edges of forward-index faces that have no neighbouring facet, filled by BuildBoundary.
    /// </summary>
    private HashSet<Segment2> boundaryEdges = new HashSet<Segment2>(new Segment2.SegmentEqualityComparer(8));

    public HashSet<uint> BoundaryVertices = new HashSet<uint>();

    /// <summary>
    /// Nodes taken from the backward index's elements, pairs and sets; edges touching them are
    /// skipped by ShrinkPass.
    /// </summary>
    public HashSet<uint> FixedVertices = new HashSet<uint>();

    /// <summary>
    /// Faces collected by Repair's final scan, merged into the model by FlushResults.
    /// </summary>
    public ElementSetTracker Output = new ElementSetTracker(new TetraElement(), true);

    public enum Tetrahedron
    {
        NBR_NODES = 4,
        NBR_EDGES = 6,
        NBR_FACES = 4
    }

    public MeshCleaner(MeshBuilder2 a, AdvanceResult b)
    {
        this.Model = a;
        this.progress = b;
        this.points = a.Points;
        this.Topology = a.Adjacency;
        this.neighbors = a.AdjacencyOrder;
        this.labels = a.Labels;
    }

    /// <summary>
    /// Counts the entries of a found in BoundaryVertices, counting a repeated id each time it
    /// appears; Repair tests for 3 on a face and ShrinkPass tests for 2 on an edge.
    /// </summary>
    public uint CountBoundaryVertices(uint[] a)
    {
        uint num = 0u;
        for (uint num2 = 0u; num2 != a.Length; num2++)
        {
            if (BoundaryVertices.Contains(a[num2]))
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Same count against FixedVertices; ShrinkPass rejects an edge when the result is above zero.
    /// </summary>
    public uint CountFixedVertices(uint[] a)
    {
        uint num = 0u;
        for (uint num2 = 0u; num2 != a.Length; num2++)
        {
            if (FixedVertices.Contains(a[num2]))
            {
                num++;
            }
        }
        return num;
    }

    private bool QueryStatus()
    {
        return this.progress.HasError();
    }

    private bool QueryOption()
    {
        return this.progress.CheckInterrupted();
    }

    public void Log(uint a, string b)
    {
        this.progress.Log(a, b);
    }

    private void Log<Arg1, Arg2>(uint a, string b, Arg1 c, Arg2 d)
    {
        this.progress.Log<Arg1, Arg2>(a, b, c, d);
    }

    /// <summary>
    /// a holds triangle rows read by BuildBoundary. Element indices run from 0 to
    /// Topology.GetHeight()-1 and index both flag lists built here.
    /// </summary>
    public void Repair(PixelGrid a)
    {
        uint num = this.Topology.GetHeight();
        uint num5 = 0u;
        uint num6 = 0u;
        uint num3 = 0u;
        Triangle4 val = new Triangle4();
        UIntVector frontier = this.Model.GetFrontier();
        HashSet<uint> val4 = new HashSet<uint>();
        Queue<uint> queue = new Queue<uint>();
        // Visited flags for the sweep, one per element, all false at the start.
        List<bool> val3 = new List<bool>((int)num);
        uint num2 = 0u;
        while (num2 < num)
        {
            val3.Add(false);
            num2++;
        }
        // Active flags, all true at the start; false marks an element as removed, and every later
        // pass reads and writes this list.
        List<bool> val5 = new List<bool>((int)num);
        uint num4 = 0u;
        while (num4 < num)
        {
            val5.Add(true);
            num4++;
        }
        uint num12 = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        // Must run first: GatherNeighbors, IsRemovable and the counts logged below read the sets
        // and faceCounts it fills.
        BuildBoundary(a);
        Log(2u, StringResources.GetString(923156762));
        Log(2u, StringResources.GetString(923156730) + boundaryEdges.Count + StringResources.GetString(923156690));
        Log(2u, StringResources.GetString(923156682) + BoundaryVertices.Count + StringResources.GetString(923156690));
        Log(2u, StringResources.GetString(923156642) + FixedVertices.Count + StringResources.GetString(923156690));
        Log(2u, StringResources.GetString(923156602) + (a.GetHeight() - Model.GetForwardIndex().GetPrimaryElements().Count) + StringResources.GetString(923156690));
        // val4 receives the neighbourhoods of every boundary and fixed vertex. The sweep removes
        // elements in val4 only when one of their nodes is unflagged.
        GatherNeighbors(val4);
        // Seeds the queue with the element label of each frontier node. The same element may be
        // queued more than once; the visited check absorbs that.
        for (uint num7 = 0u; num7 < Convert.ToUInt32(frontier.GetLength()); num7++)
        {
            uint node = frontier.GetValueAt(num7);
            num5 = this.labels.GetValueAt(node);
            queue.Enqueue(num5);
        }
        while (queue.Count > 0)
        {
            num5 = queue.Peek();
            queue.Dequeue();
            if (val3[(int)num5])
                continue;
            val3[(int)num5] = true;
            num6 = this.Topology.RowOffset(num5);
            // Removes the element when any of its four node slots (num6 to num6+4) is unflagged,
            // or when it lies outside val4 and every counted face still has a count above 1. An
            // element with all four nodes flagged that sits in val4 is kept and does not spread
            // the sweep.
            if (!this.Model.AllFlagged(num6, num6 + 4u, (PixelGrid)this.Topology) || !val4.Contains(num5) && IsRemovable(num5))
            {
                for (uint num13 = 0u; num13 < num12; num13++)
                {
                    val = new Triangle4();
                    TetraElement.ExclusiveNodes(num13, num6, this.Topology, 0u, val.GetIndices());
                    // The sweep does not cross a flagged face, a face with all three nodes on the
                    // boundary, or one with all three nodes fixed. The neighbours behind such
                    // faces are reached only through other paths.
                    if (this.Model.IsNodeFlagged(val))
                        continue;
                    if (CountBoundaryVertices(val.GetIndices()) == 3u)
                        continue;
                    if (CountFixedVertices(val.GetIndices()) == 3u)
                        continue;
                    uint num14 = this.neighbors.ElementIndex(num13, num5);
                    if (num14 != uint.MaxValue && !val3[(int)num14])
                    {
                        queue.Enqueue(num14);
                    }
                }
                // Deactivation comes after the neighbours are queued. num3 only counts here and is
                // overwritten by the first ShrinkPass.
                DeactivateVertex(num5, val5);
                num3++;
            }
        }
        // Each pass can only switch elements from active to inactive and returns how many it
        // switched. The loop therefore ends after at most as many productive passes as there are
        // elements.
        do
        {
            num3 = ShrinkPass(val5);
        }
        while (num3 > 0);
        // TrimPass and RemoveVertexFans alternate until a round in which both remove nothing; the
        // same bound on passes applies.
        do
        {
            num3 = TrimPass(val5);
            num3 += RemoveVertexFans(val5);
        }
        while (num3 > 0);
        num5 = 0u;
        // Emits each unflagged face that lies between an inactive element and an active neighbour.
        // Faces with no neighbour are never emitted.
        while (num5 < num)
        {
            if (!val5[(int)num5])
            {
                num6 = this.Topology.RowOffset(num5);
                for (uint num15 = 0u; num15 < num12; num15++)
                {
                    uint num16 = this.neighbors.ElementIndex(num15, num5);
                    if (num16 != uint.MaxValue && val5[(int)num16])
                    {
                        val = new Triangle4();
                        TetraElement.ExclusiveNodes(num15, num6, this.Topology, 0u, val.GetIndices());
                        if (!this.Model.IsNodeFlagged(val))
                        {
                            this.Output.TryAddElement(val, false);
                        }
                    }
                }
            }
            num5++;
        }
        // Reset must follow FlushResults, because it also clears Output.
        FlushResults();
        Reset();
    }

    public void BuildBoundary(PixelGrid a)
    {
        PixelGrid val = new PixelGrid();
        PixelGrid val8 = new PixelGrid();
        uint num3 = 0u;
        Segment2 val3 = default(Segment2);
        Triangle4 val4 = new Triangle4();
        UIntVector val6 = new UIntVector();
        uint num7 = default(uint);
        HashSet<Triangle4> val7 = default(HashSet<Triangle4>);

        uint num = Convert.ToUInt32(Triangle4.TriangleSizes.NBR_BOUNDARIES);
        faceCounts = new Dictionary<Triangle4, uint>(faceComparer);
        boundaryEdges.Clear();
        BoundaryVertices.Clear();
        FixedVertices.Clear();
        faceCounts.Clear();
        uint num1 = 0u;
        // Removes from the forward index each row of a for which TryFindCommonNode fails; val6 is
        // scratch for that call.
        while (num1 < a.GetHeight())
        {
            uint num2 = 0u;
            val4 = new Triangle4(a.RowOffset(num1), a);
            if (!Model.TryFindCommonNode(val4, ref num2, val6))
            {
                Model.GetForwardIndex().RemoveElement(val4);
            }
            num1++;
        }
        val7 = Model.GetForwardIndex().GetPrimaryElements();
        HashSet<Triangle4>.Enumerator enumerator = val7.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Triangle4 current = enumerator.Current;
            // Each remaining face starts at count 2. A face that faceComparer treats as equal to
            // one already stored makes Dictionary.Add throw.
            faceCounts.Add(current, 2u);
            faceComparer.EntryCount++;
            // When Grow reports true, every entry is copied out and re-added to faceCounts. The
            // dictionary keeps faceComparer throughout.
            if (faceComparer.Grow())
            {
                Dictionary<Triangle4, uint> dictionary = new Dictionary<Triangle4, uint>(faceCounts);
                faceCounts.Clear();
                Dictionary<Triangle4, uint>.Enumerator enumerator2 = dictionary.GetEnumerator();
                while (enumerator2.MoveNext())
                {
                    KeyValuePair<Triangle4, uint> current2 = enumerator2.Current;
                    faceCounts.Add(current2.Key, current2.Value);
                }
            }
        }

        MeshHelpers.AppendNodeIds(val7, val);

        // val holds the node ids of the remaining faces; CountSubentities fills val8 with
        // facet-to-facet adjacency per edge.
        MeshUtilities.CountSubentities(val, Cm2ElementType.CM2_FACET3, true, val8);
        uint vv = default(uint);
        num3 = 0u;
        while (num3 < val.GetHeight())
        {
            vv = val.RowOffset(num3);
            num7 = 0u;
            while (num7 < num)
            {
                // An edge with no neighbouring facet is a boundary edge. Its two endpoints go into
                // BoundaryVertices, where the set drops repeats.
                if (val8.ElementIndex(num7, num3) == uint.MaxValue)
                {
                    val3 = new Segment2();
                    Triangle4.CopyEdgeNodes(num7, vv, val, 0u, val3.GetIndices());
                    boundaryEdges.Add(val3);
                    BoundaryVertices.Add(val3.NodeAt(0u));
                    BoundaryVertices.Add(val3.NodeAt(1u));
                }
                num7++;
            }
            num3++;
        }
        // val is reused three times. Its node ids feed FixedVertices from the backward index's
        // primary elements as triangles, then from its primary pairs as segments; ForEachSet then
        // adds the backward index's sets.
        val.Clear();
        MeshHelpers.AppendNodeIds(Model.GetBackwardIndex().GetPrimaryElements(), val);
        MeshHelpers.VisitSolidNodeIndices(val, MeshUtilities2.HashSetAdder.Wrap(FixedVertices), new Triangle4());
        val.Clear();
        MeshHelpers.AppendNodeIds(Model.GetBackwardIndex().GetPrimaryPairs(), val);
        MeshHelpers.VisitEntityNodeIndices(val, MeshUtilities2.HashSetAdder.Wrap(FixedVertices), new Segment2());
        Model.GetBackwardIndex().ForEachSet(MeshUtilities2.HashSetAdder.Wrap(FixedVertices));
    }

    /// <summary>
    /// Clears the state filled by BuildBoundary and Repair; faceCounts must already exist.
    /// </summary>
    public void Reset()
    {
        faceCounts.Clear();
        boundaryEdges.Clear();
        BoundaryVertices.Clear();
        FixedVertices.Clear();
        Output.Reset();
    }

    /// <summary>
    /// Clears a, then adds the ComputeNeighborhood2 result of every boundary vertex and every fixed
    /// vertex. val and flag are reused across calls, and kyy copies val's current range into a.
    /// </summary>
    public void GatherNeighbors(HashSet<uint> a)
    {
        UIntVector val = new UIntVector();
        bool flag = false;
        a.Clear();
        using (HashSet<uint>.Enumerator enumerator = BoundaryVertices.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                uint current = enumerator.Current;
                Model.ComputeNeighborhood2(Convert.ToUInt32(current), val, ref flag, uint.MaxValue);
                MeshUtilities.kyy(val.GetBaseOffset(), val.GetEndOffset(), val, MeshUtilities2.HashSetAdder.Wrap(a));
            }
        }

        using (HashSet<uint>.Enumerator enumerator = FixedVertices.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                uint current = enumerator.Current;
                Model.ComputeNeighborhood2(Convert.ToUInt32(current), val, ref flag, uint.MaxValue);
                MeshUtilities.kyy(val.GetBaseOffset(), val.GetEndOffset(), val, MeshUtilities2.HashSetAdder.Wrap(a));
            }
        }
    }

    /// <summary>
    /// Tries to remove the active shell of each current boundary edge. Edges with a fixed endpoint
    /// or two boundary endpoints are skipped. For example, an edge (3,7) where only node 3 is a
    /// boundary vertex and neither is fixed is tried. Returns the number of elements newly
    /// deactivated.
    /// </summary>
    public uint ShrinkPass(List<bool> a)
    {
        UIntVector val = default(UIntVector);
        uint num = default(uint);
        List<Segment2> list = new List<Segment2>();
        val = new UIntVector();
        UIntVector val2 = new UIntVector();
        Segment2 val3 = new Segment2();
        num = 0u;
        // The edge list is taken once. Later removals in this pass do not change it, but
        // ExtractLocalPatch recomputes each shell against the current flags.
        CollectBoundaryEdges(a, list);
        List<Segment2>.Enumerator enumerator = list.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Segment2 current = enumerator.Current;
            val3 = new Segment2();
            val3 = current;
            if ((CountFixedVertices(val3.GetIndices()) <= 0u) && CountBoundaryVertices(val3.GetIndices()) != 2u)
            {
                // val receives the sorted active shell of the edge, which IsRemovable needs for
                // its binary search; val2 gets the inactive part.
                ExtractLocalPatch(val3, a, val, val2);
                if (IsRemovable(val))
                {
                    num += DeactivateRegion(val, a);
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Tries every boundary edge, including those touching boundary or fixed vertices. A shell is
    /// removed only when ComputeCostDelta reports a strictly lower cost.
    /// </summary>
    public uint TrimPass(List<bool> a)
    {
        UIntVector val = default(UIntVector);
        uint num = default(uint);
        List<Segment2> list = new List<Segment2>();
        val = new UIntVector();
        UIntVector val2 = new UIntVector();
        Segment2 val3 = new Segment2();
        num = 0u;
        CollectBoundaryEdges(a, list);
        List<Segment2>.Enumerator enumerator = list.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Segment2 current = enumerator.Current;
            val3 = new Segment2();
            val3 = current;
            ExtractLocalPatch(val3, a, val, val2);
            if (IsRemovable(val) && ComputeCostDelta(val, a) < 0.0)
            {
                num += DeactivateRegion(val, a);
            }
        }
        return num;
    }

    /// <summary>
    /// For each boundary face and each choice of one excluded edge, unites the active shells of the
    /// face's other unflagged edges. That union is removed if allowed and cheaper. At most one
    /// region is removed per face.
    /// </summary>
    public uint RemoveVertexFans(List<bool> a)
    {
        UIntVector val = default(UIntVector);
        uint num = default(uint);
        UIntVector val2 = default(UIntVector);
        Segment2 val3 = default(Segment2);
        uint num5 = default(uint);
        uint num2 = default(uint);
        List<Triangle4> list = new List<Triangle4>();
        val = new UIntVector();
        val2 = new UIntVector();
        UIntVector val4 = new UIntVector();
        Triangle4 val5 = new Triangle4();
        val3 = new Segment2();
        num = 0u;
        uint num6 = Convert.ToUInt32(Triangle4.TriangleSizes.NBR_BOUNDARIES);
        CollectBoundaryFaces(a, list);
        List<Triangle4>.Enumerator enumerator = list.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Triangle4 current = enumerator.Current;
            val5 = new Triangle4();
            val5 = current;
            for (num5 = 0u; num5 < 3u; num5++)
            {
                val.Clear();
                num2 = 0u;
                while (num2 < num6)
                {
                    val3 = new Segment2();
                    val5.SetEdge(num2, val3);
                    if (num2 != num5 && !Model.IsNodeFlagged(val3))
                    {
                        ExtractLocalPatch(val3, a, val2, val4);
                        // Shells of neighbouring edges overlap, so the union is sorted and
                        // deduplicated before use. IsRemovable and ComputeCostDelta both
                        // binary-search it.
                        ArrayFiller.CopyRange(val2.GetBaseOffset(), val2.GetEndOffset(), val2, val.GetBaseOffset(), val);
                    }
                    num2++;
                }
                ArrayFiller.Sort(val.GetBaseOffset(), val.GetEndOffset(), val);
                val.Resize(ArrayFiller.Unique(val.GetBaseOffset(), val.GetEndOffset(), val) - val.GetBaseOffset());
                if (IsRemovable(val) && ComputeCostDelta(val, a) < 0.0)
                {
                    num += DeactivateRegion(val, a);
                    break;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// a must be sorted. Fails when any counted face of a region element has its neighbour inside
    /// the region, or has a count of 1 or less. Example: for region {4,9}, if 4 and 9 share a
    /// counted face, the result is false. The loop stops at the first failure.
    /// </summary>
    public bool IsRemovable(UIntVector a)
    {
        bool flag = default(bool);
        uint num = default(uint);
        Triangle4 val = default(Triangle4);
        uint num2 = default(uint);
        uint num3 = 0u;
        val = new Triangle4();
        flag = true;
        uint num4 = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        for (num2 = a.GetBaseOffset(); flag && num2 != a.GetEndOffset(); num2++)
        {
            uint num5 = a.GetValueAt(num2);
            num3 = Topology.RowOffset(num5);
            for (num = 0u; flag && num < num4; num++)
            {
                val = new Triangle4();
                TetraElement.ExclusiveNodes(num, num3, Topology, 0u, val.GetIndices());
                if (faceCounts.ContainsKey(val))
                {
                    if (ArrayFiller.BinarySearch(a.GetBaseOffset(), a.GetEndOffset(), a, neighbors.ElementIndex(num, num5)))
                    {
                        flag = false;
                        continue;
                    }
                    uint count = 0u;
                    faceCounts.TryGetValue(val, out count);
                    flag = count > 1u;
                }
            }
        }
        return flag;
    }

    /// <summary>
    /// A single element is removable when every counted face that has a neighbour still has a count
    /// above 1. Faces with no neighbour are ignored.
    /// </summary>
    public bool IsRemovable(uint a)
    {
        uint num = default(uint);
        Triangle4 val = default(Triangle4);
        bool flag = default(bool);
        uint num2 = Topology.RowOffset(a);
        val = new Triangle4();
        flag = true;
        uint num3 = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        for (num = 0u; flag && num < num3; num++)
        {
            if (neighbors.ElementIndex(num, a) != uint.MaxValue)
            {
                val = new Triangle4();
                TetraElement.ExclusiveNodes(num, num2, Topology, 0u, val.GetIndices());
                if (faceCounts.ContainsKey(val))
                {
                    uint count = 0u;
                    faceCounts.TryGetValue(val, out count);
                    flag = count > 1u;
                }
            }
        }
        return flag;
    }

    /// <summary>
    /// a must be sorted. Returns the cost with the region removed minus the cost with it kept, so a
    /// negative result means removal lowers the cost.
    /// </summary>
    public double ComputeCostDelta(UIntVector a, List<bool> b)
    {
        Segment2 val = default(Segment2);
        uint num = default(uint);
        List<Segment2> list = new List<Segment2>();
        uint num2 = default(uint);
        double num3 = default(double);
        uint num4 = default(uint);
        uint num5 = 0u;
        num2 = 0u;
        Triangle4 val2 = new Triangle4();
        val = new Segment2();
        num3 = 0.0;
        double num6 = 0.0;
        double num7 = 0.0;
        uint num8 = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        uint num9 = Convert.ToUInt32(Triangle4.TriangleSizes.NBR_BOUNDARIES);
        // Gathers the edges of each region face whose neighbour lies outside the region. Faces
        // with no neighbour are included, because uint.MaxValue is never found in a.
        for (num4 = a.GetBaseOffset(); num4 != a.GetEndOffset(); num4++)
        {
            uint num10 = a.GetValueAt(num4);
            num5 = Topology.RowOffset(num10);
            for (num = 0u; num < num8; num++)
            {
                neighbors.ElementIndex(num, num10);
                if (!ArrayFiller.BinarySearch(a.GetBaseOffset(), a.GetEndOffset(), a, neighbors.ElementIndex(num, num10)))
                {
                    val2 = new Triangle4();
                    TetraElement.ExclusiveNodes(num, num5, Topology, 0u, val2.GetIndices());
                    for (num2 = 0u; num2 < num9; num2++)
                    {
                        val = new Segment2();
                        val2.SetEdge(num2, val);
                        list.Add(val);
                    }
                }
            }
        }
        // No edges gives 0, which TrimPass and RemoveVertexFans treat as no gain.
        if (list.Count == 0)
        {
            return 0.0;
        }
        // Each edge is counted once, whatever number of faces it came from.
        SortEdges(list);
        num = 0u;
        while (num < list.Count)
        {
            // The cost of an edge is area × (0.2 + 0.8 × angle), so the weight ranges from 0.2 to
            // 1.0. For example, angle 0.5 and area 2 give 2 × 0.6 = 1.2. It is computed first with
            // nothing excluded, then with the region excluded.
            ComputeDihedralAngle(list[(int)num], b, new UIntVector(), ref num6, ref num7);
            num3 -= num7 * (0.19999999999999996 + 0.8 * num6);
            ComputeDihedralAngle(list[(int)num], b, a, ref num6, ref num7);
            num3 += num7 * (0.19999999999999996 + 0.8 * num6);
            num++;
        }
        return num3;
    }

    /// <summary>
    /// Sets e to the area of the unflagged faces between the active and inactive elements around
    /// edge a, treating elements in c as inactive. Sets d to the angle between the two such faces,
    /// scaled to [0,1], or to 1 when there are not exactly two.
    /// </summary>
    public void ComputeDihedralAngle(Segment2 a, List<bool> b, UIntVector c, ref double d, ref double e)
    {
        // Multiplying Math.Acos's result in [0, π] by 1/π scales the angle to [0, 1].
        double num = 0.31830988618379069;
        uint num2 = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        UIntVector val = new UIntVector();
        UIntVector val2 = new UIntVector();
        uint num3 = default(uint);
        Triangle4 val3 = new Triangle4();
        List<Triangle4> list = new List<Triangle4>();
        double[] array = new double[3];
        double[] array2 = new double[3];
        double num4 = default(double);
        uint num5 = default(uint);
        uint num6 = default(uint);
        uint num7 = default(uint);

        d = (e = 0.0);
        ExtractLocalPatch(a, b, val, val2);
        // The elements of val in front of the split point num3 are copied into val2. The rest are
        // rotated to the front and val is cut to them.
        num3 = MeshUtilities2.MergeSorted(val.GetBaseOffset(), val.GetEndOffset(), val, c.GetBaseOffset(), c.GetEndOffset(), c);
        ArrayFiller.CopyRange(val.GetBaseOffset(), num3, val, val2.GetBaseOffset(), val2);
        ArrayFiller.Rotate(val.GetBaseOffset(), num3, val.GetEndOffset(), val);
        val.Resize(val.GetEndOffset() - num3);
        // With no active or no inactive elements there is no interface, so d and e stay 0.
        if (val.IsEmpty() || val2.IsEmpty())
        {
            return;
        }
        ArrayFiller.Sort(val2.GetBaseOffset(), val2.GetEndOffset(), val2);
        val2.Resize(ArrayFiller.Unique(val2.GetBaseOffset(), val2.GetEndOffset(), val2) - val2.GetBaseOffset());
        num3 = val.GetBaseOffset();
        while (num3 != val.GetEndOffset())
        {
            num7 = val.GetValueAt(num3);
            num5 = Topology.RowOffset(num7);
            num6 = 0u;
            while (num6 < num2)
            {
                // Keeps faces whose neighbour is outside the active set but inside the inactive
                // set. val2 was sorted and deduplicated above for this search.
                if (!ArrayFiller.BinarySearch(val.GetBaseOffset(), val.GetEndOffset(), val, neighbors.ElementIndex(num6, num7))
                    && ArrayFiller.BinarySearch(val2.GetBaseOffset(), val2.GetEndOffset(), val2, neighbors.ElementIndex(num6, num7)))
                {
                    val3 = new Triangle4();
                    TetraElement.ExclusiveNodes(num6, num5, Topology, 0u, val3.GetIndices());
                    list.Add(val3);
                    // Flagged faces count toward the two-face test but add no area.
                    if (!Model.IsNodeFlagged(val3))
                    {
                        e += val3.ComputeArea((Geometry2)points);
                    }
                }
                num6++;
            }
            num3++;
        }
        if (list.Count == 2)
        {
            list[0].ComputeUnitGradient((Geometry2)points, ref array);
            list[1].ComputeUnitGradient((Geometry2)points, ref array2);
            num4 = VectorKernels.DotAll(array, array2);
            // Rounding can push the dot product slightly outside [-1,1], where Math.Acos returns
            // NaN. For example, dot 1 gives d = 0 and dot -1 gives d = 1.
            if (num4 > 1.0)
            {
                num4 = 1.0;
            }
            if (num4 < -1.0)
            {
                num4 = -1.0;
            }
            d = Math.Acos(num4) * num;
            return;
        }
        d = 1.0;
    }

    /// <summary>
    /// a is an element index into Topology and neighbors. Returns false without touching faceCounts
    /// when a is already inactive, so an element never lowers its faces twice.
    /// </summary>
    public bool DeactivateVertex(uint a, List<bool> b)
    {
        uint num = Topology.RowOffset(a);
        uint num2 = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        if (!b[(int)a])
        {
            return false;
        }
        uint num3 = default(uint);
        for (num3 = 0u; num3 < num2; num3++)
        {
            Triangle4 val = new Triangle4();
            TetraElement.ExclusiveNodes(num3, num, Topology, 0u, val.GetIndices());
            if (faceCounts.ContainsKey(val))
            {
                uint att = 0u;
                faceCounts.TryGetValue(val, out att);
                faceCounts[val] = att - 1;
            }
        }
        b[(int)a] = false;
        return true;
    }

    /// <summary>
    /// Returns the number of elements in a that were still active; elements already inactive are
    /// skipped.
    /// </summary>
    public uint DeactivateRegion(UIntVector a, List<bool> b)
    {
        uint num = 0u;
        uint num2 = default(uint);
        for (num2 = a.GetBaseOffset(); num2 != a.GetEndOffset(); num2++)
        {
            uint num3 = a.GetValueAt(num2);
            if (DeactivateVertex(num3, b))
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Output is reset after merging so a later flush does not merge the same faces again.
    /// </summary>
    public void FlushResults()
    {
        Model.GetForwardIndex().MergeFrom(Output);
        Output.Reset();
    }

    /// <summary>
    /// c receives the elements around edge a. They are compacted in place to the active ones, and
    /// the inactive ones go into d. For example, c=[5,2,8] with 2 inactive gives c=[5,8] and d=[2].
    /// Both lists are sorted.
    /// </summary>
    public void ExtractLocalPatch(Segment2 a, List<bool> b, UIntVector c, UIntVector d)
    {
        uint num = 0u;
        uint num2 = 0u;
        bool flag = false;
        d.Clear();
        Model.ComputeEdge(a, c, ref flag, uint.MaxValue);
        num = (num2 = c.GetBaseOffset());
        while (num != c.GetEndOffset())
        {
            uint num3 = c.GetValueAt(num);
            if (b[(int)num3])
            {
                c.SetAt(num2, num3);
                num2++;
            }
            else
            {
                d.Append(num3);
            }
            num++;
        }
        c.Resize(num2 - c.GetBaseOffset());
        ArrayFiller.Sort(c.GetBaseOffset(), c.GetEndOffset(), c);
        ArrayFiller.Sort(d.GetBaseOffset(), d.GetEndOffset(), d);
    }

    /// <summary>
    /// Lists every unflagged face that has an inactive element on one side and an active neighbour
    /// on the other. Each face is visited only from its inactive side, so it is listed once.
    /// </summary>
    public void CollectBoundaryFaces(List<bool> a, List<Triangle4> b)
    {
        uint num = Topology.GetHeight();
        uint num2 = 0u;
        uint num6 = 0u;
        Triangle4 val = default(Triangle4);
        uint num3 = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
        b.Clear();
        uint num4 = 0u;
        while (num4 < num)
        {
            if (!a[(int)num4])
            {
                num2 = Topology.RowOffset(num4);
                uint num5 = 0u;
                while (num5 < num3)
                {
                    num6 = neighbors.ElementIndex(num5, num4);
                    if (num6 != uint.MaxValue && a[(int)num6])
                    {
                        val = new Triangle4();
                        TetraElement.ExclusiveNodes(num5, num2, Topology, 0u, val.GetIndices());
                        if (!Model.IsNodeFlagged(val))
                        {
                            b.Add(val);
                        }
                    }
                    num5++;
                }
            }
            num4++;
        }
    }

    /// <summary>
    /// Edges shared by several boundary faces are added more than once, and SortEdges reduces them
    /// to one each.
    /// </summary>
    public void CollectBoundaryEdges(List<bool> a, List<Segment2> b)
    {
        uint num = 0u;
        Segment2 val = default(Segment2);
        uint num2 = Convert.ToUInt32(Triangle4.TriangleSizes.NBR_BOUNDARIES);
        b.Clear();
        List<Triangle4> list = new List<Triangle4>();
        CollectBoundaryFaces(a, list);
        List<Triangle4>.Enumerator enumerator = list.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Triangle4 current = enumerator.Current;
            num = 0u;
            while (num < num2)
            {
                val = new Segment2();
                current.SetEdge(num, val);
                if (!Model.IsNodeFlagged(val))
                {
                    b.Add(val);
                }
                num++;
            }
        }
        SortEdges(b);
    }

    /// <summary>
    /// Orders each edge's nodes smallest first, sorts the pairs and drops repeats. For example,
    /// (7,3) and (3,7) both become (3,7) and only one is kept.
    /// </summary>
    public void SortEdges(List<Segment2> a)
    {
        uint num = Convert.ToUInt32(a.Count);
        uint num2 = 0u;
        uint num4 = 0u;
        Segment2 val = default(Segment2);
        List<Tuple<uint, uint>> list = new List<Tuple<uint, uint>>();
        list.Capacity = (int)num;
        while (num2 < num)
        {
            val = a[(int)num2];
            if (val.NodeAt(0u) < val.NodeAt(1u))
            {
                list.Add(new Tuple<uint, uint>(val.NodeAt(0u), val.NodeAt(1u)));
            }
            else
            {
                list.Add(new Tuple<uint, uint>(val.NodeAt(1u), val.NodeAt(0u)));
            }
            num2++;
        }
        list.Sort(new UintPairComparer());
        // RemoveDuplicatePairs returns the new length, and the list is shrunk to it before the
        // segments are rebuilt.
        ListResizeExtensions.Resize(list, Convert.ToInt32(MeshUtilities.RemoveDuplicatePairs(0u, (uint)list.Count, list)), new Tuple<uint, uint>(0u, 0u));
        a.Clear();
        num = Convert.ToUInt32(list.Count);
        num4 = 0u;
        num2 = 0u;
        while (num2 < num)
        {
            a.Add(new Segment2(Convert.ToUInt32(list[(int)num4].Item1), Convert.ToUInt32(list[(int)num4].Item2)));
            num2++;
            num4++;
        }
    }
}
