/*
 * Grows a tetrahedral mesh one step at a time. New points are chosen near a front of faces that
 * separate elements flagged false in ActiveFlags from elements flagged true. Advance calls
 * ComputeFront, which does four things: it sets flags for elements marked since the last step,
 * builds sparse adjacency for those elements, clears flags on elements shared by close neighbour
 * pairs, and collects and sorts the front faces. If the front is non-empty, InsertNodes proposes
 * points on its faces, thins and filters them, and locates them in the graph. Otherwise
 * ProcessCandidates splits the stored long edges. All scratch buffers and counters persist between
 * Advance calls until Reset.
 */
using System;
using System.Collections.Generic;

internal sealed class MeshReconstructor {
    /// <summary>
    /// When true, each seed element in ComputeFront adds its long edges to Candidates.
    /// </summary>
    protected bool SplitEnabled;
    /// <summary>
    /// When true, InsertNodes merges nearby proposed points through BuildSeeds before filtering.
    /// </summary>
    protected bool PruneEnabled;
    /// <summary>
    /// Reset sets this to true. After each CollectBoundary pass it holds whether that pass found
    /// any flagged face. Once a pass finds none, later passes skip the flagged-face test until
    /// Reset.
    /// </summary>
    protected bool NeedsBoundaryCheck;
    /// <summary>
    /// Serves as three thresholds: the distance for the Curvature test in ExcludeNearby, the
    /// minimum edge length kept by CollectCandidates, and the minimum length accepted by
    /// ProcessCandidates.
    /// </summary>
    protected double MaxDistance;
    /// <summary>
    /// Both Reset and the options constructor keep this at half of MaxDistance. It is the merge
    /// radius in BuildSeeds and the filter radius in ProcessCandidates.
    /// </summary>
    protected double HalfDistance;
    protected double MinQuality;
    /// <summary>
    /// Relaxation in ComputeFront runs only while this is below double.MaxValue.
    /// </summary>
    protected double EnergyLimit;
    /// <summary>
    /// Passed by value into each step's selection, so SelectNodes lowers only a local copy. Zero
    /// makes Advance do nothing and return false.
    /// </summary>
    protected uint TargetCount;
    /// <summary>
    /// Counts successful Advance calls. While it is zero, ComputeFront reserves its buffers and
    /// restarts the marks counter.
    /// </summary>
    protected uint StepCount;
    /// <summary>
    /// The marks index read at the end of the last successful Advance. ComputeFront treats any node
    /// whose mark exceeds it as changed.
    /// </summary>
    protected uint LastStamp;
    protected MeshSettings Settings;
    protected Optimizer Projector;
    protected Criteria Propagator;
    protected Sample Offset = new Sample();
    /// <summary>
    /// Holds one flag per adjacency entry of the solver. ComputeFront trims or extends it to the
    /// current count on every call, and new entries start as true.
    /// </summary>
    protected List<bool> ActiveFlags = new List<bool>();
    /// <summary>
    /// Each entry encodes a face as element * NBR_BOUNDARIES + slot.
    /// </summary>
    protected UIntVector FrontNodes = new UIntVector();
    /// <summary>
    /// NeighborIndex and NeighborOffsets form one row-start and value pair built from Selection.
    /// Row r's values run from NeighborIndex[r] to NeighborIndex[r + 1], offset by the base of
    /// NeighborOffsets.
    /// </summary>
    protected UIntVector NeighborIndex = new UIntVector();
    protected UIntVector NeighborOffsets = new UIntVector();
    /// <summary>
    /// NeighborList holds the row starts and NeighborWeights the column rows of the adjacency that
    /// BuildAdjacency derives from Selection.
    /// </summary>
    protected UIntVector NeighborList = new UIntVector();
    protected UIntVector NeighborWeights = new UIntVector();
    protected UIntVector ChangedNodes = new UIntVector();
    protected UIntVector SeedNodes = new UIntVector();
    /// <summary>
    /// RemapIndices fills NodeMap and ElementIndex. ExcludeNearby reads NodeMap as row to solver
    /// node, and RelaxNodes reads ElementIndex as node to row.
    /// </summary>
    protected UIntVector NodeMap = new UIntVector();
    protected UIntVector ElementIndex = new UIntVector();
    /// <summary>
    /// Scratch space with one entry per adjacency row. It is filled and cleared inside each
    /// RelaxNodes call.
    /// </summary>
    protected UIntVector RelaxedNodes = new UIntVector();
    protected PixelGrid Selection = new PixelGrid();
    /// <summary>
    /// Maps each edge to its path length. The SegmentComparer makes an edge reached from two
    /// elements occupy a single key. Entries remain until Reset.
    /// </summary>
    protected SortedDictionary<Segment2, double> Candidates = new SortedDictionary<Segment2, double>(new Segment2.SegmentComparer());
    protected HashSet<uint> DirtyNodes = new HashSet<uint>();
    /// <summary>
    /// Reset reseeds this with 1 and hands it back to Propagator, so the shuffle in BuildSeeds
    /// repeats the same order after each reset.
    /// </summary>
    protected BoundedRandom Labeler = new BoundedRandom(1u);
    /// <summary>
    /// Scratch list of (largest face vertex, encoded face) pairs used by SortNodePairs.
    /// </summary>
    protected List<Tuple<uint, uint>> SortedPairs = new List<Tuple<uint, uint>>();

    /// <summary>
    /// Sets the split and prune switches and an unlimited target, wires Propagator to a Labeler
    /// seeded with 1, and then lets Reset apply the numeric defaults.
    /// </summary>
    public MeshReconstructor(TetraElement element, Optimizer projector, SpectralSearch search, DimensionTag dimension, MeshSettings settings) {
        SplitEnabled = true;
        PruneEnabled = true;
        TargetCount = uint.MaxValue;
        Labeler = new BoundedRandom(1u);
        Propagator = new Criteria(Labeler, (uint)TetraElement.TetraTopology.NBR_BOUNDARIES);
        Settings = settings;
        Projector = projector;
        Reset();
    }

    /// <summary>
    /// Reset runs before the option values are written, so these values override its defaults.
    /// </summary>
    public MeshReconstructor(Configuration.MeshOptions options, TetraElement element, Optimizer projector, SpectralSearch search, DimensionTag dimension, MeshSettings settings) {
        SplitEnabled = true;
        PruneEnabled = true;
        TargetCount = uint.MaxValue;
        Labeler = new BoundedRandom(1u);
        Propagator = new Criteria(Labeler, (uint)TetraElement.TetraTopology.NBR_BOUNDARIES);
        Settings = settings;
        Projector = projector;
        Reset();
        MaxDistance = options.gwh;
        // With gwh equal to 2, MaxDistance becomes 2 and HalfDistance becomes 1.
        HalfDistance = 0.5 * MaxDistance;
        MinQuality = options.gwg;
        Offset = new Sample(options.gwe);
        EnergyLimit = options.gwf;
        // When Offset.wju() returns false, EnergyLimit is lifted to double.MaxValue, which turns
        // off relaxation in ComputeFront.
        if (!Offset.wju()) {
            EnergyLimit = double.MaxValue;
        }
        TargetCount = options.gwc;
    }

    /// <summary>
    /// Restores the numeric defaults and empties every buffer, the candidate map and the dirty set.
    /// StepCount returns to zero, so the next ComputeFront reserves buffers again and resets the
    /// marks counter.
    /// </summary>
    public void Reset() {
        NeedsBoundaryCheck = true;
        MaxDistance = 1.4142135623730951;
        // HalfDistance is set to half of the MaxDistance default on the line above, matching the
        // relation the options constructor keeps.
        HalfDistance = 0.7071067811865476;
        MinQuality = 0.6;
        Offset.wjs(0d);
        EnergyLimit = double.MaxValue;
        StepCount = 0u;
        LastStamp = 0u;
        ActiveFlags.Clear();
        FrontNodes.Clear();
        NeighborIndex.Clear();
        NeighborOffsets.Clear();
        NeighborList.Clear();
        NeighborWeights.Clear();
        ChangedNodes.Clear();
        SeedNodes.Clear();
        RelaxedNodes.Clear();
        NodeMap.Clear();
        ElementIndex.Clear();
        Selection.Clear();
        Candidates.Clear();
        DirtyNodes.Clear();
        Labeler.Seed2(1u);
        Propagator.lvw(Labeler);
    }

    public void SetFlags(bool split, bool prune) {
        SplitEnabled = split;
        PruneEnabled = prune;
    }

    /// <summary>
    /// Replaces DirtyNodes with the values in nodes, and the set drops duplicates. RelaxNodes later
    /// narrows the set to nodes in the current selection.
    /// </summary>
    public void CollectDirtyNodes(UIntVector nodes) {
        DirtyNodes.Clear();
        MeshUtilities.kyy(nodes.GetBaseOffset(), nodes.GetEndOffset(), nodes, MeshUtilities2.HashSetAdder.Wrap(DirtyNodes));
    }

    public void SetTargetCount(uint count) {
        TargetCount = count;
    }

    public uint GetTargetCount() {
        return TargetCount;
    }

    /// <summary>
    /// Runs one growth step. inserted carries the nodes placed in the previous step into
    /// ComputeFront's relaxation and returns the nodes placed now. The return value is true while
    /// the front is non-empty.
    /// </summary>
    public bool Advance(PathSolver solver, UIntVector inserted, AdvanceResult result) {
        if (TargetCount == 0u) {
            inserted.Clear();
            return false;
        }
        // On failure, StepCount and LastStamp stay unchanged, so the next call sees the same
        // marked nodes again.
        if (ComputeFront(solver, inserted, FrontNodes) < 0) {
            inserted.Clear();
            return false;
        }
        // inserted is emptied only after ComputeFront has used the previous nodes for relaxation.
        inserted.Clear();
        if (!FrontNodes.IsEmpty()) {
            InsertNodes(solver, FrontNodes, TargetCount, HalfDistance, inserted);
        } else if (Candidates.Count > 0) {
            // The per-edge count uses integer division. A target of 100 over 8 candidates gives 12
            // points per edge, while 10 over 6 gives 1, and ProcessCandidates then returns without
            // inserting.
            ProcessCandidates(solver, Candidates, MaxDistance, HalfDistance, TargetCount / (uint)Candidates.Count, TargetCount, inserted);
        }
        StepCount++;
        // The current index is saved before the marks move to the next index. This way, only nodes
        // marked after this point count as changed next time.
        LastStamp = solver.GetMarks().GetIndex();
        solver.GetMarks().NextIndex();
        return !FrontNodes.IsEmpty();
    }

    /// <summary>
    /// Rebuilds the front in the order the steps depend on: resize the flags, find changed and seed
    /// elements, build the local adjacency, exclude close pairs, reactivate seeds, collect and sort
    /// the front faces, and optionally relax. It returns the first negative status, or the
    /// relaxation result.
    /// </summary>
    protected int ComputeFront(PathSolver solver, UIntVector inserted, UIntVector front) {
        uint node;
        int status;
        uint slot, count;
        int index;
        uint seedIndex;
        DomainGraph.CounterList marks = solver.GetMarks();
        count = solver.GetAdjacencyCount();
        status = 0;
        front.Clear();
        uint boundaries = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;
        if (StepCount == 0u) {
            FrontNodes.Reserve(solver.GetAdjacencyCount(), 1u);
            ChangedNodes.Reserve(solver.GetAdjacencyCount(), 1u);
            ActiveFlags.Capacity = Convert.ToInt32(solver.GetAdjacencyCapacity());
            ElementIndex.Reserve(solver.GetPointCapacity(), 1u);
            LastStamp = 0u;
            marks.SetCounter(1u);
        }
        uint neighbor;
        // Taken before the resize, so the seed scan below covers only elements that already had a
        // flag. Entries added now start as true and are never seeds.
        uint existing = Convert.ToUInt32(Math.Min((long)ActiveFlags.Count, (long)count));
        for (index = ActiveFlags.Count - 1; index >= count; index--) {
            ActiveFlags.RemoveAt(index);
        }
        for (index = ActiveFlags.Count; index < count; index++) {
            ActiveFlags.Add(true);
        }
        ChangedNodes.Clear();
        // An element counts as changed when its mark is newer than LastStamp and its tag is above
        // DomainGraph.ExcludedTag() and not -1. Each changed element is set to true.
        for (node = 0u; node < count; node++) {
            if (marks[node] > LastStamp && solver.GetTag(node) > DomainGraph.ExcludedTag() && solver.GetTag(node) != -1) {
                ChangedNodes.__n607235384b93e35e0e296f46(node);
                ActiveFlags[Convert.ToInt32(node)] = true;
            }
        }
        SeedNodes.Clear();
        // A seed is an element still false that has at least one neighbour set to true. The inner
        // loop breaks on the first such neighbour, so slot < boundaries afterwards means it found
        // one.
        for (node = 0u; node < existing; node++) {
            if (!ActiveFlags[Convert.ToInt32(node)] && solver.TryGetNode(node)) {
                for (slot = 0u; slot < boundaries; slot++) {
                    neighbor = solver.FindNeighborSlot(node, slot);
                    if (neighbor != uint.MaxValue && ActiveFlags[Convert.ToInt32(neighbor)]) {
                        break;
                    }
                }
                if (slot < boundaries) {
                    SeedNodes.__n607235384b93e35e0e296f46(node);
                }
            }
        }
        Selection.Clear();
        // The following steps run one after another, and each runs only while status is
        // non-negative. The first negative value is returned before any flag is cleared.
        if (!solver.CheckCompatible(ChangedNodes, Selection)) {
            status = -199;
        }
        if (status >= 0) {
            status = SparseGraphAlgorithms.RemapIndices(Selection.ToBase(), NodeMap, ElementIndex, false);
        }
        if (status >= 0) {
            status = SparseGraphAlgorithms.BuildGraphStructure(Selection, NeighborIndex, NeighborOffsets, true);
        }
        if (status >= 0) {
            status = SparseGraphAlgorithms.BuildAdjacency(Selection, NeighborIndex, NeighborOffsets, NeighborList, NeighborWeights);
        }
        if (status < 0) {
            return status;
        }
        // Seeds are set back to true only after ExcludeNearby has run, so the exclusion cannot
        // leave a seed false.
        ExcludeNearby(solver, ChangedNodes, NodeMap, NeighborIndex, NeighborOffsets, NeighborList, NeighborWeights, MaxDistance, ActiveFlags);
        for (seedIndex = 0u; seedIndex < SeedNodes.GetLength(); seedIndex++) {
            node = SeedNodes[seedIndex];
            ActiveFlags[Convert.ToInt32(node)] = true;
            if (SplitEnabled) {
                CollectCandidates(solver, solver.GetNeighborSet(node), MaxDistance, Candidates);
            }
        }
        CollectBoundary(solver, ActiveFlags, front);
        status = SortNodePairs(solver, front);
        if (status < 0) {
            return status;
        }
        // Relaxation needs a non-empty front, nodes from the previous step, a finite EnergyLimit
        // and Offset.wju() returning true.
        if (!front.IsEmpty() && !inserted.IsEmpty() && EnergyLimit < double.MaxValue && Offset.wju()) {
            status = RelaxNodes(solver, NeighborList, NeighborWeights, NodeMap, ElementIndex, inserted, Offset, EnergyLimit);
            if (solver.GetValues().wyw()) {
                // Neighbourhoods of dirty nodes are appended to ChangedNodes, which can then hold
                // repeats. Sorting followed by Unique, which returns the new end, shrinks the list
                // to distinct nodes before scoring.
                if (DirtyNodes.Count != 0) {
                    bool changed = false;
                    foreach (uint dirtyNode in DirtyNodes) {
                        solver.ComputeNeighborhood(dirtyNode, ChangedNodes, ref changed, uint.MaxValue);
                    }
                    ArrayFiller.Sort(ChangedNodes.GetBaseOffset(), ChangedNodes.GetEndOffset(), ChangedNodes);
                    ChangedNodes.Resize(ArrayFiller.Unique(ChangedNodes.GetBaseOffset(), ChangedNodes.GetEndOffset(), ChangedNodes) - ChangedNodes.GetBaseOffset());
                }
                solver.ComputeMinScore(ChangedNodes.GetBaseOffset(), ChangedNodes.GetEndOffset(), ChangedNodes);
            }
        }
        return status;
    }

    /// <summary>
    /// Visits each adjacency pair (row, column) with column &gt;= row, so each unordered pair is
    /// checked once and a row is also paired with itself. A pair with a failing curvature.gtv test
    /// and an unflagged segment has the common entries of its two rows found by a merge walk. Each
    /// shared value indexes changed, and the element found there is set to false.
    /// </summary>
    protected void ExcludeNearby(PathSolver solver, UIntVector changed, UIntVector nodeMap, UIntVector neighborIndex, UIntVector neighborOffsets, UIntVector neighborList, UIntVector neighborWeights, double distance, List<bool> flags) {
        uint row, left, right, entry, column, node, other, leftValue;
        double[] nodePoint, otherPoint;
        Sample nodeValue, otherValue;
        uint rightValue;
        BoundedSearcher path = solver.GetActivePath();
        Curvature curvature = new Curvature(distance);
        nodePoint = new double[3];
        otherPoint = new double[3];
        nodeValue = new Sample();
        otherValue = new Sample();
        for (row = 0u; row < nodeMap.GetLength(); row++) {
            node = nodeMap.GetValueAt(row);
            solver.CopyPointTo(node, nodePoint);
            solver.GetValue(node, nodeValue);
            // Row r's columns run from NeighborList[r] to NeighborList[r + 1], counted from the
            // base of NeighborWeights.
            entry = neighborWeights.GetBaseOffset() + neighborList.GetValueAt(row);
            uint entryEnd = neighborWeights.GetBaseOffset() + neighborList.GetValueAt(row + 1u);
            while (entry < entryEnd) {
                column = neighborWeights.GetValueAt(entry);
                entry++;
                if (column >= row) {
                    other = nodeMap.GetValueAt(column);
                    solver.CopyPointTo(other, otherPoint);
                    solver.GetValue(other, otherValue);
                    if (!curvature.gtv(path, nodePoint, otherPoint, nodeValue, otherValue) && !solver.IsNodeFlagged(new Segment2(node, other))) {
                        left = neighborOffsets.GetBaseOffset() + neighborIndex.GetValueAt(row);
                        uint leftEnd = neighborOffsets.GetBaseOffset() + neighborIndex.GetValueAt(row + 1u);
                        right = neighborOffsets.GetBaseOffset() + neighborIndex.GetValueAt(column);
                        uint rightEnd = neighborOffsets.GetBaseOffset() + neighborIndex.GetValueAt(column + 1u);
                        // The merge walk relies on each row's values being in ascending order. For
                        // rows {2, 5, 9} and {5, 7, 9}, it matches 5 and then 9.
                        while (left < leftEnd && right < rightEnd) {
                            rightValue = neighborOffsets.GetValueAt(right);
                            leftValue = neighborOffsets.GetValueAt(left);
                            if (leftValue < rightValue) {
                                left++;
                            } else if (rightValue < leftValue) {
                                right++;
                            } else {
                                uint shared = changed.GetValueAt(leftValue);
                                flags[(int)shared] = false;
                                left++;
                                right++;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists faces of elements set to false whose neighbour across the face is set to true. While
    /// NeedsBoundaryCheck is set, a face is also listed when the graph flags it. A neighbour that
    /// TryGetNode rejects contributes no face.
    /// </summary>
    protected void CollectBoundary(DomainGraph graph, List<bool> flags, UIntVector boundary) {
        uint node, slot;
        bool onBoundary;
        uint adjacencyIndex;
        Triangle4 face;
        bool flaggedFound;
        uint boundaries, neighbor;
        uint count = graph.GetAdjacencyCount();
        face = new Triangle4();
        uint element = 0u;
        uint neighborElement = 0u;
        adjacencyIndex = 0u;
        flaggedFound = false;
        boundaries = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;
        boundary.Clear();
        for (node = 0u; node < count; node++) {
            if (!flags[(int)node] && graph.TryGetNode(node, ref element, ref adjacencyIndex)) {
                slot = 0u;
                // adjacencyIndex advances together with slot, which relies on AdjacencyOrder
                // holding NBR_BOUNDARIES consecutive neighbours per element, starting at the index
                // TryGetNode returns.
                while (slot < boundaries) {
                    neighbor = graph.AdjacencyOrder.GetValueAt(adjacencyIndex);
                    if (graph.TryGetNode(neighbor, ref neighborElement)) {
                        onBoundary = flags[(int)neighbor];
                        if (!onBoundary && NeedsBoundaryCheck) {
                            TetraElement.ntx(slot, element, graph.Adjacency, 0u, face.ipc());
                            onBoundary = graph.IsNodeFlagged(face);
                            if (onBoundary) {
                                flaggedFound = true;
                            }
                        }
                        if (onBoundary) {
                            // The face is encoded as node * NBR_BOUNDARIES + slot. With B
                            // boundaries per element, element 7 slot 2 becomes 7B + 2, and
                            // dividing by B and taking the remainder recovers both parts.
                            boundary.__n607235384b93e35e0e296f46(node * boundaries + slot);
                        }
                    }
                    slot++;
                    adjacencyIndex++;
                }
            }
        }
        NeedsBoundaryCheck = flaggedFound;
    }

    /// <summary>
    /// Orders the front by the largest vertex index of each face. It pairs every encoded face with
    /// that key, sorts with UintPairComparer and writes the encoded faces back in place. It returns
    /// 0 on every path.
    /// </summary>
    protected int SortNodePairs(DomainGraph graph, UIntVector boundary) {
        uint position, entry, index;
        uint count = boundary.GetLength();
        position = boundary.GetBaseOffset();
        Triangle4 face = new Triangle4();
        uint boundaries = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;
        SortedPairs.Clear();
        SortedPairs.Capacity = (int)count;
        index = 0u;
        while (index < count) {
            entry = boundary.GetValueAt(position);
            uint node = entry / boundaries;
            uint slot = entry % boundaries;
            graph.GetNeighborSet(node).ntz(slot, face);
            uint key = VectorMath.Max(face.ipc());
            entry = boundary.GetValueAt(position);
            SortedPairs.Add(new Tuple<uint, uint>(key, entry));
            index++;
            position++;
        }
        SortedPairs.Sort(new UintPairComparer());
        ArrayFiller.CopySecondItems(0u, (uint)SortedPairs.Count, SortedPairs, boundary.GetBaseOffset(), boundary);
        return 0;
    }

    /// <summary>
    /// Applies offset through values.wzb to the previous step's nodes and to the dirty nodes in the
    /// selection. It marks their adjacency rows with 0 in RelaxedNodes, leaves every other row at
    /// uint.MaxValue, and lets GreedySelect work under limit. The result is GreedySelect's status.
    /// </summary>
    protected int RelaxNodes(PathSolver solver, UIntVector neighborList, UIntVector neighborWeights, UIntVector nodeMap, UIntVector elementIndex, UIntVector inserted, Sample offset, double limit) {
        uint position;
        UIntVector dirty;
        uint node;
        BoundedWork values;
        uint element;
        Context2 points = solver.GetPoints();
        values = solver.GetValues();
        GreedySelector selector = new GreedySelector(new DimensionAdapter(new DimensionTag((uint)Sizes.Dimension)), values);
        dirty = new UIntVector();
        if (DirtyNodes.Count != 0) {
            // dirty keeps the nodes of nodeMap that are in DirtyNodes, in nodeMap order.
            // DirtyNodes is then replaced by this subset, so dirty nodes outside the selection are
            // dropped.
            for (position = nodeMap.GetBaseOffset(); position != nodeMap.GetEndOffset(); position++) {
                if (DirtyNodes.Contains(nodeMap.GetValueAt(position))) {
                    dirty.__n607235384b93e35e0e296f46(nodeMap.GetValueAt(position));
                }
            }
            DirtyNodes.Clear();
            MeshUtilities.kyy(dirty.GetBaseOffset(), dirty.GetEndOffset(), dirty, MeshUtilities2.HashSetAdder.Wrap(DirtyNodes));
        }
        values.wzb(inserted, (double)offset);
        values.wzb(dirty, (double)offset);
        RelaxedNodes.Clear();
        // A row-start array has one more entry than there are rows, so the length minus one gives
        // the row count.
        RelaxedNodes.ResizeFill(neighborList.GetLength() - 1u, uint.MaxValue);
        for (position = inserted.GetBaseOffset(); position != inserted.GetEndOffset(); position++) {
            node = inserted.GetValueAt(position);
            // Only nodes for which IsLabeled returns true mark their row, and other nodes leave it
            // at uint.MaxValue.
            if (solver.IsLabeled(node)) {
                element = elementIndex.GetValueAt(node);
                RelaxedNodes.SetAt(element, 0u);
            }
        }
        for (position = dirty.GetBaseOffset(); position != dirty.GetEndOffset(); position++) {
            node = dirty.GetValueAt(position);
            if (solver.IsLabeled(node)) {
                element = elementIndex.GetValueAt(node);
                RelaxedNodes.SetAt(element, 0u);
            }
        }
        int result = selector.GreedySelect(points, neighborList, neighborWeights, nodeMap, RelaxedNodes, 0, limit, values);
        RelaxedNodes.Clear();
        return result;
    }

    /// <summary>
    /// Adds each edge of element to candidates when the edge is unflagged, not already stored, and
    /// its path distance between endpoints exceeds minimum. An edge already present keeps its first
    /// length.
    /// </summary>
    protected void CollectCandidates(PathSolver solver, TetraElement element, double minimum, SortedDictionary<Segment2, double> candidates) {
        Segment2 edge;
        Context2 points = solver.GetPoints();
        uint index;
        BoundedWork values = solver.GetValues();
        uint first, second;
        Sample firstValue, secondValue;
        double distance;
        BoundedSearcher path = solver.GetActivePath();
        uint edgeCount = TetraElement.ntq();
        edge = new Segment2();
        firstValue = new Sample();
        secondValue = new Sample();
        distance = 0d;
        for (index = 0u; index < edgeCount; index++) {
            // ntv fills edge in place, and the same object becomes a dictionary key. A fresh
            // instance per edge therefore keeps keys stored earlier from changing.
            edge = new Segment2();
            element.ntv(index, edge);
            first = edge.NodeAt(0u);
            second = edge.NodeAt(1u);
            if (!solver.IsNodeFlagged(edge) && !candidates.ContainsKey(edge)) {
                values.wyz(first, firstValue);
                values.wyz(second, secondValue);
                // When TryEvaluate fails, the edge is skipped regardless of the distance value.
                if (path.TryEvaluate(ArrayOps.zzd(points.rif(first), (IDoubleVector)points, 3u), uint.MaxValue, firstValue, ArrayOps.zzd(points.rif(second), (IDoubleVector)points, 3u), uint.MaxValue, secondValue, ref distance) && distance > minimum) {
                    candidates[edge] = distance;
                }
            }
        }
    }

    /// <summary>
    /// Runs the pipeline for a non-empty front: propose points on front faces, optionally merge
    /// close proposals, filter them against each other and the existing mesh, and then locate up to
    /// count of them as new nodes.
    /// </summary>
    protected void InsertNodes(PathSolver solver, UIntVector front, uint count, double distance, UIntVector inserted) {
        Geometry2 points = new Geometry2();
        BoundedWork values = new BoundedWork();
        inserted.Clear();
        if (count == 0u || front.IsEmpty()) {
            return;
        }
        GenerateCandidates(solver, front, points, values);
        if (PruneEnabled) {
            BuildSeeds(solver, points, values, distance);
        }
        // This filter radius is fixed, independent of HalfDistance. Scheme 2 applies both the
        // mutual and the mesh checks in FilterNodes.
        FilterNodes(solver, points, values, 0.7071067811865476, 2);
        SelectNodes(solver, points, values, ref count, inserted);
    }

    /// <summary>
    /// For each encoded front face, Projector.Optimize proposes NBR_NEW_NODES points. A point is
    /// kept only if the tree locates an element for it that is set to false in ActiveFlags and has
    /// the same tag as the face's element.
    /// </summary>
    protected void GenerateCandidates(PathSolver solver, UIntVector front, Geometry2 points, BoundedWork values) {
        uint position, candidate, newNodes, dimension;
        Matrix2 coordinates;
        double[] point;
        uint element, located;
        Triangle4 face;
        uint boundaries;
        Sample[] samples;
        Sample sample;
        uint accepted, capacity;
        Context2 context = solver.GetPoints();
        BoundedWork solverValues = solver.GetValues();
        BoundedSearcher path = solver.GetActivePath();
        SelectionIndex tree = solver.GetTree();
        uint end = front.GetEndOffset();
        face = new Triangle4();
        newNodes = (uint)Sizes.NBR_NEW_NODES;
        boundaries = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;
        dimension = (uint)Sizes.Dimension;
        coordinates = new Matrix2(0d, dimension, newNodes);
        samples = new Sample[(int)newNodes];
        point = new double[(int)dimension];
        sample = new Sample();
        accepted = 0u;
        capacity = newNodes * front.GetLength();
        points.__n3375b946e7ca7a186fa9e75c();
        values.__n3375b946e7ca7a186fa9e75c();
        points.rio(dimension, capacity, 1u);
        values.jik(capacity, 1u);
        for (position = front.GetBaseOffset(); position < end; position++) {
            element = front.GetValueAt(position) / boundaries;
            uint slot = front.GetValueAt(position) % boundaries;
            solver.GetNeighborSet(element).ntz(slot, face);
            // A face is skipped only when Optimize returns zero or less. A NaN result fails that
            // comparison, so the face is still processed.
            if (!(Projector.Optimize(face, context, solverValues, coordinates, samples, path, Settings, MinQuality) <= 0d)) {
                for (candidate = 0u; candidate < newNodes; candidate++) {
                    point = ArrayOps.zzd(coordinates.uxz(candidate), coordinates, dimension);
                    sample = samples[(int)candidate];
                    located = element;
                    // The search starts from the face's element and leaves located at
                    // uint.MaxValue when no element is found.
                    tree.TryPickDefault(point, ref located, 1e-12, false, Propagator);
                    if (located != uint.MaxValue && !ActiveFlags[Convert.ToInt32(located)] && solver.GetTag(located) == solver.GetTag(element)) {
                        points.rin(point, 1u);
                        values.__n607235384b93e35e0e296f46((double)sample);
                    }
                }
                accepted++;
            }
        }
    }

    /// <summary>
    /// Visits the points in an order shuffled by Labeler and grows a merge group around each point
    /// not yet consumed. Each visited point adds exactly one point to the kept set: the best merged
    /// point, or the point itself. Points consumed by a strong group are skipped later, and the
    /// kept set then replaces points and values.
    /// </summary>
    protected void BuildSeeds(PathSolver solver, Geometry2 points, BoundedWork values, double distance) {
        UIntVector order, neighbors;
        uint count, index, step, position, size;
        uint pointCount = points.GetColumns();
        double[] center, best;
        Sample centerValue, bestValue;
        double bestScore;
        NearestNeighborIndex nearest;
        Geometry2 keptPoints;
        BoundedWork keptValues;
        double score;
        IDoubleVector weights;
        double[] grown;
        Sample grownValue;
        // Weights have the form squared / (squared + e * e), which equals 1 at e = 0 and 0.5 at e
        // = distance. A weight above 0.5 therefore means a path distance below distance.
        double squared = distance * distance;
        DimensionTag dimension = new DimensionTag((uint)Sizes.Dimension);
        SpectralSearch search = new SpectralSearch(distance, 1d, dimension);
        nearest = new NearestNeighborIndex(points, (uint)Sizes.Dimension);
        order = new UIntVector(pointCount);
        neighbors = new UIntVector();
        weights = new IDoubleVector();
        keptPoints = new Geometry2();
        keptValues = new BoundedWork();
        center = new double[3];
        grown = new double[3];
        best = new double[3];
        centerValue = new Sample();
        grownValue = new Sample();
        bestValue = new Sample();
        score = 0d;
        keptPoints.rio((uint)Sizes.Dimension, pointCount, 1u);
        keptValues.jik(pointCount, 1u);
        neighbors.Reserve(64u, 1u);
        weights.jik(64u, 1u);
        ArrayFiller.FillSequential(order, 0u, order.GetLength());
        MeshElementUtils.uti(order, Labeler);
        nearest.IsVisited(order.GetLength());
        count = nearest.InsertPoint(order.GetBaseOffset(), order.GetEndOffset(), order);
        for (index = 0u; index < pointCount; index++) {
            if (order.GetValueAt(index) != uint.MaxValue) {
                VectorKernels.CopyVectorAll(points.rie(index), center);
                values.wyz(index, centerValue);
                search.CollectCandidates(index, values, nearest, neighbors, weights);
                count = neighbors.GetLength();
                position = neighbors.GetBaseOffset();
                step = 0u;
                // Only the prefix of neighbours before the first consumed one is available for
                // growth.
                while (step < count) {
                    if (order.GetValueAt(neighbors.GetValueAt(position)) == uint.MaxValue) {
                        break;
                    }
                    step++;
                    position++;
                }
                uint available = step;
                // Starting at 1 means a group must score above the lone point's score of 1. When
                // no group does, count stays 0 and the point itself is kept.
                bestScore = 1d;
                best = ArrayOps.zzd(0u, center);
                bestValue.wjt(centerValue);
                uint slot = uint.MaxValue;
                count = 0u;
                for (size = 1u; size <= available; size++) {
                    EvaluateGrowth(solver, points, values, squared, center, centerValue, neighbors, size, ref score, ref grown, grownValue, ref slot);
                    if (!(score > bestScore)) {
                        break;
                    }
                    count = size;
                    bestScore = score;
                    best = ArrayOps.zzd(0u, grown);
                    bestValue.wjt(grownValue);
                }
                // bestScore sums size + 1 weights of at most 1 each. With count 2, a score below
                // 1.5 falls back to the lone point, while a score above 0.85 * 3 = 2.55 consumes
                // the point and both neighbours.
                if (bestScore < 0.5 * (count + 1u)) {
                    best = ArrayOps.zzd(0u, center);
                    bestValue.wjt(centerValue);
                } else if (count > 0u && bestScore > 0.85 * (count + 1u)) {
                    order.SetAt(index, uint.MaxValue);
                    position = neighbors.GetBaseOffset();
                    step = 0u;
                    while (step < count) {
                        order.SetAt(neighbors.GetValueAt(position), uint.MaxValue);
                        step++;
                        position++;
                    }
                }
                ArrayMath.TrySetVector(best, keptPoints);
                keptValues.__n607235384b93e35e0e296f46((double)bestValue);
            }
        }
        points.rhz(keptPoints);
        values.jie(keptValues);
    }

    /// <summary>
    /// Builds a merged point from center and the first size neighbours, scaled by 1 / (size + 1),
    /// for example 1/4 for size 3. The score is the weight to center plus the weight to each
    /// neighbour. Any failed search or evaluation, or any weight of 0.5 or less, sets score to 0.
    /// </summary>
    protected void EvaluateGrowth(PathSolver solver, Geometry2 points, BoundedWork values, double squared, double[] center, Sample centerValue, UIntVector neighbors, uint size, ref double score, ref double[] grown, Sample grownValue, ref uint slot) {
        bool valid;
        uint step, position;
        BoundedSearcher path = solver.GetActivePath();
        double distance;
        double[] neighborPoint = new double[3];
        Sample neighborValue = new Sample();
        distance = 0d;
        uint neighbor;
        double weight;
        uint neighborSlot = uint.MaxValue;
        grown = ArrayOps.zzd(0u, center);
        step = 0u;
        position = neighbors.GetBaseOffset();
        while (step < size) {
            VectorKernels.CopyWhole(points.rie(neighbors.GetValueAt(position)), grown);
            step++;
            position++;
        }
        VectorMath.Scale(1d / (size + 1u), grown);
        // slot receives the cell found for grown and is reused in every TryEvaluate below.
        valid = path.TrySearch(grown, ref slot, grownValue);
        score = 0d;
        if (valid) {
            valid = path.TryEvaluate(grown, slot, grownValue, center, uint.MaxValue, centerValue, ref distance);
            score = squared / (squared + distance * distance);
            valid &= score > 0.5;
            step = 0u;
            position = neighbors.GetBaseOffset();
            // The non-short-circuit & still ends the loop as soon as valid turns false, so weights
            // after a failure are not added.
            while (step < size & valid) {
                neighbor = neighbors.GetValueAt(position);
                values.wyz(neighbor, neighborValue);
                VectorKernels.CopyVectorAll(points.rie(neighbor), neighborPoint);
                path.TryLocate(neighborPoint, ref neighborSlot);
                valid = path.TryEvaluate(grown, slot, grownValue, neighborPoint, neighborSlot, neighborValue, ref distance);
                weight = squared / (squared + distance * distance);
                valid &= weight > 0.5;
                step++;
                position++;
                score += weight;
            }
        }
        if (!valid) {
            score = 0d;
        }
    }

    /// <summary>
    /// Splits long edges when the front is empty. Each edge at least minimum long that
    /// TryGetEdgeLabel accepts is stored with its endpoints in ascending order. values.wzg then
    /// gets the edge length and perEdge, and the returned points are pooled, filtered with radius
    /// distance and located up to count.
    /// </summary>
    protected void ProcessCandidates(PathSolver solver, SortedDictionary<Segment2, double> candidates, double minimum, double distance, uint perEdge, uint count, UIntVector inserted) {
        List<Candidate> ordered;
        int index;
        double length;
        uint pointIndex;
        Geometry2 edgePoints, allPoints;
        BoundedWork allValues;
        Segment2 edge;
        uint first, second;
        BoundedWork edgeValues;
        Sample sample;
        uint dimension;
        double[] point;
        Context2 context = solver.GetPoints();
        BoundedWork values = solver.GetValues();
        BoundedSearcher path = solver.GetActivePath();
        edgePoints = new Geometry2();
        allPoints = new Geometry2();
        edgeValues = new BoundedWork();
        allValues = new BoundedWork();
        sample = new Sample();
        ordered = new List<Candidate>();
        length = 0d;
        dimension = (uint)Sizes.Dimension;
        inserted.Clear();
        // perEdge of 1 or less means no split is requested, as when the target is smaller than
        // twice the number of candidates.
        if (candidates.Count == 0 || perEdge <= 1u || count == 0u) {
            return;
        }
        ordered.Capacity = candidates.Count;
        foreach (KeyValuePair<Segment2, double> pair in candidates) {
            edge = pair.Key;
            length = pair.Value;
            first = edge.NodeAt(0u);
            second = edge.NodeAt(1u);
            if (!(length < minimum) && solver.TryGetEdgeLabel(edge)) {
                if (first > second) {
                    ArrayFiller.Swap<uint>(ref first, ref second);
                }
                // The length is stored negated, and the call to wzg below negates it back, so wzg
                // receives the positive length.
                ordered.Add(new Candidate(-length, first, second));
            }
        }
        ordered.Sort();
        allPoints.rio(dimension, (uint)ordered.Count, 1u);
        allValues.jik((uint)ordered.Count, 1u);
        for (index = 0; index != ordered.Count; index++) {
            length = ordered[index].ini;
            first = ordered[index].inj;
            second = ordered[index].ink;
            values.wzg((Geometry2)context, first, second, -length, false, 2u, perEdge, edgePoints, edgeValues);
            // When the active path is not in its initial state, each point's value is recomputed
            // by TrySearch. Points whose search fails keep the value produced by wzg.
            if (!solver.IsActivePathInitial()) {
                for (pointIndex = 0u; pointIndex < edgePoints.GetColumns(); pointIndex++) {
                    point = new double[(int)dimension];
                    ArrayOps.zzb(point, edgePoints.rif(pointIndex));
                    if (path.TrySearch(point, sample)) {
                        edgeValues.wza(pointIndex, (double)sample);
                    }
                }
            }
            allPoints.rim(edgePoints);
            allValues.__n607235384b93e35e0e296f46(edgeValues);
        }
        FilterNodes(solver, allPoints, allValues, distance, 2);
        SelectNodes(solver, allPoints, allValues, ref count, inserted);
    }

    /// <summary>
    /// Compacts points and values in place. Kept entries are moved to the front in order, and both
    /// arrays are then truncated to the kept count. Scheme 0 skips the mutual check, scheme 1 skips
    /// the mesh check, and scheme 2 applies both.
    /// </summary>
    protected void FilterNodes(PathSolver solver, Geometry2 points, BoundedWork values, double distance, int scheme) {
        uint kept;
        bool keep;
        uint index, dimension;
        SpectralSearch search;
        double[] point;
        Sample sample;
        BloomFilterSet filter;
        BoundedWork solverValues = solver.GetValues();
        BoundedSearcher path;
        BloomFilterSet regions;
        uint count = points.GetColumns();
        path = solver.GetActivePath();
        SelectionIndex tree = solver.GetTree();
        regions = solver.GetRegions();
        dimension = (uint)Sizes.Dimension;
        filter = new BloomFilterSet(points, dimension);
        search = new SpectralSearch(distance, 1.5, new DimensionTag(dimension));
        point = new double[(int)dimension];
        sample = new Sample();
        keep = true;
        if (scheme > 0) {
            // With a scheme above zero, each point is tested against points kept earlier, which
            // filter.TryAdd registers. The result therefore depends on point order, and an earlier
            // point wins over a close later one.
            filter.Query(solver.CoordsA, solver.CoordsB);
        }
        for (index = kept = 0u; index < count; index++) {
            VectorKernels.CopyVectorAll(points.rie(index), point);
            values.wyz(index, sample);
            keep = true;
            if (scheme > 0) {
                keep = search.PassesSelectorForScheme(point, sample, values, filter, path);
            }
            if (keep && scheme != 1) {
                keep = search.PassesSelectorForScheme(point, sample, solverValues, tree, path);
                // When regions is not indexed, an extra check runs with parameter 4. The
                // parameters are then restored to 1.5 so the next point is tested as before.
                if (keep && !regions.IsIndexed()) {
                    search.SetParameters(distance, 4d);
                    keep = search.CheckBeyondTolerance(point, sample, solverValues, regions);
                    search.SetParameters(distance, 1.5);
                }
            }
            if (keep) {
                // Copying only when kept < index avoids writing a point onto itself, and nothing
                // moves until the first point is dropped.
                if (kept < index) {
                    VectorKernels.CopyStrided(0u, point, points.rif(kept), points, dimension);
                    values.wza(kept, (double)sample);
                }
                if (scheme > 0) {
                    filter.TryAdd(kept);
                }
                kept++;
            }
        }
        points.rip(dimension, kept);
        values.wyx(kept);
    }

    /// <summary>
    /// Locates at most min(count, points) points in the graph and appends each node found. The
    /// first point that cannot be located stops the loop, so the remaining points are dropped.
    /// </summary>
    protected void SelectNodes(DomainGraph graph, Geometry2 points, BoundedWork values, ref uint count, UIntVector inserted) {
        uint index, dimension;
        double[] point;
        Sample sample;
        uint node;
        uint limit = Math.Min(count, points.GetColumns());
        dimension = (uint)Sizes.Dimension;
        point = new double[(int)dimension];
        sample = new Sample();
        inserted.Clear();
        for (index = 0u; index < limit; index++) {
            point = ArrayOps.zzd(points.rif(index), (IDoubleVector)points, dimension);
            values.wyz(index, sample);
            node = graph.LocatePoint(point, sample);
            if (node == uint.MaxValue) {
                break;
            }
            inserted.__n607235384b93e35e0e296f46(node);
        }
        // uint.MaxValue means unlimited and is left unchanged. Otherwise, a count of 10 with 4
        // nodes inserted leaves 6.
        if (count < uint.MaxValue) {
            count = count - inserted.GetLength();
        }
    }

    /// <summary>
    /// Dimension 3 fixes the size of every point buffer. NBR_NEW_NODES 1 gives one proposal per
    /// front face in GenerateCandidates.
    /// </summary>
    protected enum Sizes : int {
        Dimension = 3,
        NBR_ELFE_NODES = 4,
        NBR_NEW_NODES = 1,
    }
}
