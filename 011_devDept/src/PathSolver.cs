/// <summary>
/// Extends DomainGraph with box-limited spatial search and a frontier-driven growth process. Solve
/// and SolveWithBudget build a seed box mesh of two triangles or five tetrahedra, then push
/// elements through ExpandRange, ExpandNode, CollectCandidates, TryAcceptPath, GrowTree,
/// Verifier.Solve and TryAddPath, retrying failed elements until a round stops making progress.
/// TryBuildPath builds a second index (PotentialTree) and replaces ActivePath with a searcher
/// chained to CurrentPath, which TryLocate then uses. CountComponents and LabelComponents flood
/// outward from the label of the first Frontier entry to tag connected groups. SearchState,
/// Counter, Phase and the Random seeded with 1 are shared by all these steps, so the calls must not
/// interleave.
/// </summary>
internal class PathSolver : DomainGraph
{
	public SolverAdapter Evaluator2;
	/// <summary>
	/// Passed to Verifier.Solve; SolveWithBudget sets it to 0 for sampling and retry passes and 1
	/// for the main pass, then restores the caller's value.
	/// </summary>
	public uint Phase;
	/// <summary>
	/// Lower and upper corners of the current query box, filled by ComputeGradient and
	/// SolveWithBudget and read by the Tree and Regions queries and the seed builders.
	/// </summary>
	public double[] CoordsA;
	public double[] CoordsB;
	/// <summary>
	/// Index over the base graph's Points, Adjacency, AdjacencyOrder and Labels; the removal
	/// overrides mark items here before calling the base, and CanLink also requires the start item
	/// to be in it.
	/// </summary>
	public SelectionIndex Tree;
	/// <summary>
	/// Work buffers shared by GrowTree, Verifier.Solve and TryAddPath; cleared at the end of
	/// SolveWithBudget and RunSamples.
	/// </summary>
	public WorkBuffers SearchState;
	public BoundedRandom Random;
	public Criteria Sampler;
	public Context2 Potential;
	public BitStore Boundaries;
	public BitStore BoundaryMask;
	public BoundedWork Sampling;
	public SelectionIndex PotentialTree;
	/// <summary>
	/// ActivePath starts as the same object as CurrentPath; TryBuildPath replaces it with a
	/// searcher whose last argument is CurrentPath, and IsActivePathInitial tells the two cases
	/// apart by reference.
	/// </summary>
	public BoundedSearcher CurrentPath;
	public BoundedSearcher ActivePath;
	/// <summary>
	/// Points located at the seed box corners; CountComponents and LabelComponents start from the
	/// label of entry 0, so it must not be empty when they run.
	/// </summary>
	public UIntVector Frontier = new UIntVector();
	public MeshSolver Verifier = new MeshSolver();
	/// <summary>
	/// Optional per-node exclusion flags indexed by node number; a null list or an index past its
	/// end counts as not excluded.
	/// </summary>
	public System.Collections.Generic.List<bool> ExcludedNodes = new System.Collections.Generic.List<bool>();
	public UIntVector Scratch = new UIntVector();
	public IIntVector Labels2 = new IIntVector();

	/// <summary>
	/// Builds the solver on a mesh context, using triang as Evaluator2. Tree is built from base
	/// members, which are already set because the base constructor runs first.
	/// </summary>
	public PathSolver(
		DimensionTag meshParameters,
		OverlapRatio shape,
		MeshSettings data,
		BoundedWork topologyComponent,
		MeshReconstructor seg,
		SolverAdapter triang,
		MeshCore.MeshContext callingLayer
	)
		: base(meshParameters, shape, data, topologyComponent, seg, triang, callingLayer)
	{
		// REFERENCE_DIM sizes every coordinate buffer, and NBR_BOUNDARIES sizes the sampler and
		// both bit stores.
		var numSpaceDim = System.Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM);
		var maxSegs = System.Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);

		Evaluator2 = triang;

		Phase = 0;

		CoordsA = new double[numSpaceDim];
		CoordsB = new double[numSpaceDim];

		Tree = new SelectionIndex(Points, Adjacency, AdjacencyOrder, Labels);
		SearchState = new WorkBuffers();

		Verifier = new MeshSolver();
		// The list created by the field initializer is dropped, so IsExcluded reports false until
		// SetExcludedNodes is called.
		ExcludedNodes = null;
		// A fixed seed of 1 makes sampling repeat from run to run; ResetState reseeds with the
		// same value.
		Random = new BoundedRandom(1);
		Sampler = new Criteria(Random, maxSegs);

		Potential = new Context2(numSpaceDim);

		Boundaries = new BitStore(
			System.Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES)
		);
		BoundaryMask = new BitStore(maxSegs);
		Scratch = new UIntVector();
		Labels2 = new IIntVector();

		Sampling = new BoundedWork(meshParameters);
		PotentialTree = new SelectionIndex(Potential, Boundaries, BoundaryMask, Scratch);

		CurrentPath = null;
		ActivePath = null;

		// The initial searcher works over Values and Tree with a view of the base Tags.
		CurrentPath = new BoundedSearcher(Values, Tree, true, new DomainGraph.TagView(Tags), null);
		ActivePath = CurrentPath;
	}

	/// <summary>
	/// Parameterless variant: it keeps the empty ExcludedNodes list and gives Sampler its own
	/// BoundedRandom, which stays separate from Random until ResetState attaches Random to it.
	/// </summary>
	public PathSolver()
	{
		var numSpaceDim = System.Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM);
		var maxSegs = System.Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);

		Evaluator2 = new SolverAdapter();

		Phase = 0;

		CoordsA = new double[numSpaceDim];
		CoordsB = new double[numSpaceDim];

		Tree = new SelectionIndex(Points, Adjacency, AdjacencyOrder, Labels);
		SearchState = new WorkBuffers();

		Verifier = new MeshSolver();
		Random = new BoundedRandom(1);
		Sampler = new Criteria(new BoundedRandom(1), maxSegs);

		Potential = new Context2(numSpaceDim);

		Boundaries = new BitStore(
			System.Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES)
		);
		BoundaryMask = new BitStore(maxSegs);
		Scratch = new UIntVector();
		Labels2 = new IIntVector();

		Sampling = new BoundedWork();
		PotentialTree = new SelectionIndex(Potential, Boundaries, BoundaryMask, Scratch);

		CurrentPath = null;
		ActivePath = null;

		CurrentPath = new BoundedSearcher(Values, Tree, true, new DomainGraph.TagView(Tags), null);
		ActivePath = CurrentPath;
	}

	public UIntVector GetFrontier()
	{
		return Frontier;
	}

	/// <summary>
	/// Clears the derived state first, then the base graph.
	/// </summary>
	public override void ResetAll()
	{
		ResetState();
		base.ResetAll();
	}

	/// <summary>
	/// Brings the search back to its constructed state: Phase 0, an empty frontier, cleared index
	/// marks and buffers, and Random reseeded with 1 and attached to Sampler again. Two runs after
	/// a reset therefore draw the same sequence.
	/// </summary>
	public void ResetState()
	{
		Phase = 0;

		Frontier.Reset();
		Tree.ClearMarks();
		SearchState.Clear();

		Random.Seed2(1);

		Sampler.SetRandom(Random);

		Potential.__ncc8df53a1b150b0b968bba83();

		Boundaries.__ncc8df53a1b150b0b968bba83();
		BoundaryMask.__ncc8df53a1b150b0b968bba83();

		Scratch.Reset();

		Labels2.xic();

		Sampling.__ncc8df53a1b150b0b968bba83();
		PotentialTree.ClearMarks();
	}

	/// <summary>
	/// The Tree lookup runs only when the base check has passed; both checks must succeed.
	/// </summary>
	public override bool CanLink(uint nStart, uint nEnd)
	{
		bool an = base.CanLink(nStart, nEnd);
		if (an)
		{
			an = Tree.ContainsItem(nStart);
		}
		return an;
	}

	/// <summary>
	/// This override and the two removal overrides mark the item in Tree before the base call, so
	/// Tree follows changes to the graph.
	/// </summary>
	public override void ClearLabel(uint iv1)
	{
		Tree.MarkItem(iv1);
		base.ClearLabel(iv1);
	}

	public override void RemovePoint(uint iv1)
	{
		Tree.MarkItem(iv1);
		base.RemovePoint(iv1);
	}

	public override void RemovePoints(uint nS, uint nE, UIntVector mask)
	{
		Tree.MarkRange(nS, nE, mask);
		base.RemovePoints(nS, nE, mask);
	}

	/// <summary>
	/// Walks point indices from start up to Points.GetColumns(). It handles each point whose label
	/// is uint.MaxValue (no owning node) and whose Points.iht check is true, and returns how many
	/// it handled. Example: start 5, 8 columns, and only index 6 qualifying gives 1.
	/// </summary>
	public uint ActivateNodes(uint start)
	{
		var totT = Points.GetColumns();
		uint n = 0;

		for (var i = start; i < totT; i++)
		{
			if (Labels[i] == uint.MaxValue && Points.iht(i) == true)
			{
				__nc9e4ee7d1278283badc1fe88(i);
				n++;
			}
		}

		return n;
	}

	/// <summary>
	/// Gathers neighbour indices into poly, whose capacity is the Adjacency height times
	/// TetraElement.nud(), computes their bounding box into CoordsA and CoordsB, and queries Tree
	/// with that box and list.
	/// </summary>
	public void ComputeGradient()
	{
		var poly = new UIntVector();

		poly.Reserve(
			Adjacency.GetHeight() * (uint)TetraElement.nud(),
			1
		);
		// Counter is reset before CopyNeighbors because the collector receives it.
		Counter.__n194012e62472de45b560ea8c();

		CopyNeighbors(MeshUtilities2.IndexCollector.Create(poly, Counter));

		MeshHelpers.ComputeBounds(Points, poly.GetBaseOffset(), poly.GetEndOffset(), poly, CoordsA, CoordsB);
		Tree.Query(CoordsA, CoordsB, poly);
	}

	public SelectionIndex GetTree()
	{
		return Tree;
	}

	public BoundedSearcher GetActivePath()
	{
		return ActivePath;
	}

	public bool IsActivePathInitial()
	{
		return ReferenceEquals(ActivePath, CurrentPath);
	}

	/// <summary>
	/// Remaps the nodes, then builds the derived searcher from the whole Adjacency with the base
	/// Tags.
	/// </summary>
	public void Initialize()
	{
		RemapNodes();
		PixelGrid v = Adjacency;
		TryBuildPath(v, Tags);
	}

	/// <summary>
	/// Returns false and leaves ActivePath unchanged for a degenerate box, a MinEvaluation at or
	/// below 1e-12, or a negative PathSearch result. On success it reinserts labelled points,
	/// remaps indices, rebuilds Potential, Sampling, Scratch and Labels2, queries PotentialTree
	/// over a box around the original centre, and sets ActivePath to a new searcher.
	/// </summary>
	public bool TryBuildPath(PixelGrid verts, IIntVector tr)
	{
		UIntVector u = new UIntVector();

		var numSpaceDim = System.Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM);

		double[] bboxMin = new double[numSpaceDim];
		double[] bboxMax = new double[numSpaceDim];
		double[] bboxSize = new double[numSpaceDim];
		double[] bboxCenter = new double[numSpaceDim];

		uint i;

		double s;
		double totalHeight;

		BitStore newPS;

		UIntVector sid = new UIntVector();

		PixelGrid newUV = new PixelGrid();

		MeshOperations.UnionInto(u, verts, sid);

		MeshHelpers.ComputeBounds(Points, u.GetBaseOffset(), u.GetEndOffset(), u, bboxMin, bboxMax);

		VectorKernels.DiffAll(bboxMax, bboxMin, bboxSize);

		var result = VectorMath.MinMax(bboxSize);
		double maxBBoxLength = result.Item1;
		s = result.Item2;

		// Rejects the box when the second MinMax value is MaxValue or not finite, or when the
		// first value is zero, as with empty or flat input.
		if (s == double.MaxValue || ArrayFiller.IsFinite(s) == false || maxBBoxLength == 0)
		{
			return false;
		}

		totalHeight = MinEvaluation(verts, 1e-12);

		if (totalHeight <= 1e-12) // Special case: degenerate surface
		{
			return false;
		}

		// PathSearch writes into newUV, which then seeds BoundaryMask; a negative return stops the
		// build before any state changes.
		if (PathSearch.PrepareAndRun(verts, newUV, 2, 5) < 0) // Special case: degenerate surface
		{
			return false;
		}

		BoundaryMask.wny(
			newUV,
			System.Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES)
		);

		newPS = new BitStore(
			System.Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES)
		);

		newPS.wny(verts, newPS.wnz());
		Boundaries.wof(newPS);

		var oldInd2NewInd = new UIntVector();

		// Every point maps to uint.MaxValue unless it is in u. A point in u maps to itself, or to
		// the index ReinsertPoint returns when the point already has a label.
		oldInd2NewInd.ResizeFill(
			Points.GetColumns(),
			uint.MaxValue
		);
		for (i = u.GetBaseOffset(); i != u.GetEndOffset(); i++)
		{
			uint tempOldInd = u.GetValueAt(i);
			uint tempNewInd = u.GetValueAt(i);
			if (Labels.GetValueAt(tempOldInd) != uint.MaxValue)
			{
				tempNewInd = ReinsertPoint(tempOldInd);
			}

			oldInd2NewInd.SetAt(tempOldInd, tempNewInd);
		}

		// These remaps must come after the loop so that Boundaries and u refer to the reinserted
		// indices.
		MeshElementUtils.utn((PixelGrid)Boundaries, oldInd2NewInd);
		MeshElementUtils.utn(u, oldInd2NewInd);

		Labels2.xho(tr);

		Potential.ihr(Points);

		Sampling.jid(Values);

		Scratch.Clear();

		MeshElementUtils.uto(Boundaries, Scratch);
		DomainGraph.CollectNeighborLabels(Boundaries, Labels2, Scratch);

		ArrayOps.zzb(bboxSize, s);

		// The centre is the midpoint of the original box; bboxMin and bboxMax are then rebuilt
		// around it from the scaled size.
		VectorKernels.LerpAll(0.5, bboxMax, bboxMin, bboxCenter);
		VectorKernels.DiffAll(bboxCenter, bboxSize, bboxMin);
		VectorKernels.LerpAll(bboxCenter, bboxSize, bboxMax);

		PotentialTree.Query(bboxMin, bboxMax, u);

		BoundedSearcher newParE = new BoundedSearcher(Sampling, PotentialTree, false, new DomainGraph.TagView(Labels2), CurrentPath);

		ActivePath = newParE;

		return true;
	}

	/// <summary>
	/// Fails at once when no searcher is active. The element reference is passed through to the
	/// searcher, and the overload below starts it at uint.MaxValue.
	/// </summary>
	public bool TryLocate(double[] d, ref uint el, Sample SnP)
	{
		return ActivePath != null && ActivePath.TrySearch(
			d,
			ref el,
			SnP
		);
	}

	public bool TryLocate(double[] d, Sample SnP)
	{
		uint el = uint.MaxValue;
		return TryLocate(d, ref el, SnP);
	}

	/// <summary>
	/// Returns without progress for empty elems. Degenerate boxes or seed scores below 1e-12 are
	/// reported through myprogr and stop the call. Otherwise it queries Tree and Regions over a box
	/// around the midpoint of ptLocal and ptUV, optionally expands sampled points, runs the main
	/// pass, then retries failures.
	/// </summary>
	public void SolveWithBudget(UIntVector elems, double[] ptLocal, double[] ptUV, double offsRho, double offsCirc, AdvanceResult myprogr)
	{
		uint flagCont = Phase;
		var numSpaceDim = System.Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM);
		double[] normalVerts = new double[numSpaceDim];
		double spanDirDelta;
		double[] diffNorm = new double[numSpaceDim];
		uint numNodesExt;
		uint nbrCirc;
		AdvanceResult rproptxt;
		var spanDir = new UIntVector();
		var distSeg = new UIntVector();

		if (elems.IsEmpty())
			return;

		VectorKernels.DiffAll(ptUV, ptLocal, diffNorm);
		var result = VectorMath.MinMax(diffNorm);
		double maxBBoxLength = result.Item1;
		double avgBBoxSize = result.Item2;

		if (
			avgBBoxSize == double.MaxValue ||
			ArrayFiller.IsFinite(avgBBoxSize) == false
		)
		{
			myprogr.rhn(StringResources.GetString(922885961), StringResources.GetString(922885944));
			return;
		}
		if (maxBBoxLength == 0)
		{
			myprogr.rho(
				StringResources.GetString(922885910),
				StringResources.GetString(922885889)
			);
			return;
		}

		// Compute cube bbox size
		ArrayOps.zzb(diffNorm, avgBBoxSize * (0.5 * offsRho));
		// Midpoint of the two corners, for example (0,0,0) and (2,4,6) give (1,2,3).
		VectorKernels.LerpAll(0.5, ptUV, ptLocal, normalVerts);

		VectorKernels.DiffAll(normalVerts, diffNorm, CoordsA);
		VectorKernels.LerpAll(normalVerts, diffNorm, CoordsB);

		// The coordinate count picks the seed mesh: two triangles for length 2, five tetrahedra
		// otherwise. Building the seed also refills Frontier.
		if (CoordsA.Length == 2)
		{
			spanDirDelta = ComputeCurvature2D(CoordsA, CoordsB);
		}
		else
		{
			spanDirDelta = ComputeCurvature3D(CoordsA, CoordsB);
		}

		if (spanDirDelta < 1e-12)
		{
			myprogr.rho(
				StringResources.GetString(922885910),
				StringResources.GetString(922885860)
			);
			return;
		}

		rproptxt = myprogr.rha(1.0, elems.GetLength());

		Tree.Query(CoordsA, CoordsB);
		Regions.Query(CoordsA, CoordsB);

		// Convert.ToUInt32 rounds to the nearest integer with ties to even, so offsCirc 0.3 gives
		// 1 and offsCirc 0.6 gives 2 times the element count.
		numNodesExt = System.Convert.ToUInt32(1.0 + offsCirc) * elems.GetLength();
		CanLink(numNodesExt, System.Convert.ToUInt32(numNodesExt / TetraElement.nud()));

		// Example: 100 elements with offsCirc 0.5 give 50 sampled points. These are expanded in
		// Phase 0 without marking, and those that fail are removed again before the main pass.
		if (offsCirc > 0.0)
		{
			nbrCirc = (uint)(elems.GetLength() * offsCirc);
			SampleDirections(ptLocal, ptUV, nbrCirc, offsRho, distSeg);

			Phase = 0;
			ExpandRange(distSeg.GetBaseOffset(), distSeg.GetEndOffset(), distSeg, false, spanDir, rproptxt);
			RemovePoints(spanDir.GetBaseOffset(), spanDir.GetEndOffset(), spanDir);
			spanDir.Clear();
		}

		Phase = 1;
		// Main pass in Phase 1; elements that fail to expand are collected in spanDir.
		ExpandFrontier(elems, spanDir, rproptxt);

		// Unless rhr() is true, failures are retried in Phase 0. Each round swaps the lists and
		// re-expands the previous failures, and the rounds continue only while the failures
		// shrink. Example: 10 failures go to 4, then 4 again, and the loop stops.
		if (!spanDir.IsEmpty() && !myprogr.rhr())
		{
			Phase = 0;
			do
			{
				ArrayFiller.Swap(ref spanDir, ref distSeg);
				spanDir.Clear();
				ExpandRange(
					distSeg.GetBaseOffset(),
					distSeg.GetEndOffset(),
					distSeg,
					true,
					spanDir,
					rproptxt
				);
			}
			while (spanDir.GetLength() < distSeg.GetLength());
		}

		// Elements still failing after the retries go to BackwardIndex.
		if (!spanDir.IsEmpty())
		{
			BackwardIndex.__n5db3c5d0032e872195a64c2a(
				spanDir
			);
		}

		// Clear pool structures
		SearchState.Clear();

		Phase = flagCont;
		myprogr.rhc(1);
	}

	/// <summary>
	/// Gathers every element from ForwardIndex, writes their bounding box into pLocal and pUV
	/// (overwriting the caller's arrays), and solves over all of them.
	/// </summary>
	public void Solve(double[] pLocal, double[] pUV, double offsRho, double offsCirc, AdvanceResult myprogr)
	{
		var allElems = new UIntVector();

		allElems.Reserve(ForwardIndex.ejw(), 1);
		ForwardIndex.eka(allElems);

		MeshHelpers.ComputeBounds(Points, allElems.GetBaseOffset(), allElems.GetEndOffset(), allElems, pLocal, pUV);
		SolveWithBudget(allElems, pLocal, pUV, offsRho, offsCirc, myprogr);
	}

	/// <summary>
	/// Progress is split 0.33 for producing points and 0.67 for expanding them. Each part is sized
	/// by ac, the difference between GetPoints().ril() and GetPointCount().
	/// </summary>
	public void RunSamples(MeshReconstructor pLoc, AdvanceResult prg)
	{
		UIntVector poly;
		uint ac = GetPoints().ril() - GetPointCount();

		AdvanceResult progrGP = prg.rha(
			0.33,
			ac
		);
		UIntVector elNew;
		AdvanceResult rproptxt_adD = prg.rha(
			0.67,
			ac
		);

		poly = new UIntVector();
		elNew = new UIntVector();

		bool more;
		// Alternates pLoc.Advance, which fills poly, with expanding poly. It ends when Advance
		// returns false or prg.rhr() is true.
		do
		{
			more = pLoc.Advance(this, poly, progrGP);
			progrGP.rhe(poly.GetLength());
			elNew.Clear();

			ExpandFrontier(poly, elNew, rproptxt_adD);
		}
		while (more == true && prg.rhr() == false);

		SearchState.Clear();

		prg.rhc(2);
	}

	/// <summary>
	/// Removes dead nodes, handles unlabelled points from start onward, and clears Frontier. It
	/// then optionally remaps and registers nodes through the same vector m.
	/// </summary>
	public void Update(uint start, bool clInactive, bool remClone)
	{
		var m = new UIntVector();
		RemoveDeadNodes();
		ActivateNodes(start);

		Frontier.Clear();

		if (clInactive == true)
		{
			RemapNodes(m);
		}
		if (remClone == true)
		{
			RegisterNewNodes(m);
		}
	}

	/// <summary>
	/// When there are more than 8 elements, they are first passed to MeshElementUtils.uti with
	/// Random. Smaller lists keep their order.
	/// </summary>
	public void ExpandFrontier(UIntVector elems, UIntVector distSeg, AdvanceResult progr)
	{
		var outLims = 8;

		if (elems.GetLength() > outLims)
		{
			MeshElementUtils.uti(elems, Random);
		}
		ExpandRange(elems.GetBaseOffset(), elems.GetEndOffset(), elems, true, distSeg, progr);
	}

	/// <summary>
	/// The loop checks rhr() once every 10000 elements (when countL is 9999, 19999, and so on) and
	/// breaks early if it is true. Each element ExpandNode rejects is recorded in seg, and progress
	/// advances by one per element processed.
	/// </summary>
	public void ExpandRange(uint nS, uint nE, UIntVector m, bool markInactive, UIntVector seg, AdvanceResult progr)
	{
		uint jumpRep = 10000;
		uint countL = 0;

		while (nS != nE)
		{
			if ((countL++ % jumpRep) == jumpRep - 1 && progr.rhr() == true)
			{
				break;
			}
			uint actEl = m.GetValueAt(nS);
			uint nl = actEl;
			nS++;

			if (ExpandNode(nl, markInactive) == false)
			{
				seg.__n607235384b93e35e0e296f46(actEl);
			}

			progr.rhe(1);
		}
	}

	/// <summary>
	/// Uses ScratchA as the candidate list, so callers must not hold data in it across this call.
	/// </summary>
	public bool ExpandNode(uint nl, bool markInactive)
	{
		var s = CollectCandidates(nl, ScratchA, 1e-12);

		if (s == true && markInactive == true)
		{
			Tree.IsMarked(nl);
		}

		return s;
	}

	/// <summary>
	/// Looks for the Tree item nearest the point of nl, first with tolerance 1e-12 and then with
	/// its square root, 1e-6. It fails if neither search finds one.
	/// </summary>
	public bool CollectCandidates(uint nl, UIntVector inactV, double tol)
	{
		double[] tmpP;
		uint pos;
		uint td;

		uint nptM = System.Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);

		inactV.Clear();
		tmpP = GetPointVector(nl);

		pos = Tree.PickNearest(tmpP, 1e-12, false, Sampler);

		if (pos == uint.MaxValue)
		{
			pos = Tree.PickNearest(tmpP, System.Math.Sqrt(1e-12), false, Sampler);
		}
		if (pos == uint.MaxValue)
		{
			return false;
		}
		// A neighbour of pos becomes a candidate when it exists, is not excluded, and
		// PathSearch.FindNextCandidate returns -1 for it; pos itself is added last if it is not
		// excluded.
		for (td = 0; td < nptM; td++)
		{
			uint prueba = AdjacencyOrder.ElementIndex(td, pos);
			if (prueba != uint.MaxValue && IsExcluded(prueba) == false && PathSearch.FindNextCandidate(Points, tmpP, GetAdjacencyStart(prueba), Adjacency, 1e-12, Buffer, 0) == -1)
			{
				inactV.__n607235384b93e35e0e296f46(AdjacencyOrder.ElementIndex(td, pos));
			}
		}
		if (IsExcluded(pos) == false)
		{
			inactV.__n607235384b93e35e0e296f46(pos);
		}
		return TryAcceptPath(nl, inactV, tol);
	}

	/// <summary>
	/// Fails on an empty list. Otherwise GrowTree fills SearchState and leaves inactV empty,
	/// Verifier.Solve runs with the current Phase, and insertion happens only if the primary set is
	/// non-empty and TryInsertNodes accepts it.
	/// </summary>
	public bool TryAcceptPath(uint nl, UIntVector inactV, double tol)
	{
		if (inactV.IsEmpty())
		{
			return false;
		}

		GrowTree(nl, inactV, SearchState, tol);

		Verifier.Solve(SearchState, Points, Adjacency, AdjacencyOrder, Values, Evaluator, ForwardIndex, Phase, Counter, Random, 1e-12);

		var cond = !SearchState.GetPrimary().IsEmpty();
		if (cond == true)
		{
			cond = TryAddPath(SearchState, inactV);
		}
		return cond;
	}

	/// <summary>
	/// Same as TryAcceptPath, but d2t is cleared and then filled by CheckCompatible from the
	/// primary set before insertion.
	/// </summary>
	public bool TryAcceptPathWithTarget(uint nl, UIntVector inactV, PixelGrid d2t, double tol)
	{
		d2t.Clear();
		GrowTree(nl, inactV, SearchState, tol);
		Verifier.Solve(SearchState, Points, Adjacency, AdjacencyOrder, Values, Evaluator, ForwardIndex, Phase, Counter, Random, 1e-12);

		var cond = !SearchState.GetPrimary().IsEmpty();
		if (cond == true)
		{
			CheckCompatible(SearchState.GetPrimary(), d2t);

			cond = TryAddPath(SearchState, inactV);
		}
		return cond;
	}

	/// <summary>
	/// Depth-first fill over AdjacencyOrder from the candidate list, tagged with Generation nl. A
	/// neighbour joins the primary set and the stack when it exists, is not excluded, passes the
	/// Counter check, and Evaluator2 scores it below 1 + tol. inactV must be non-empty, because the
	/// first pop happens before any test.
	/// </summary>
	public void GrowTree(uint nl, UIntVector inactV, WorkBuffers pData, double tol)
	{
		uint nptM = System.Convert.ToUInt32(DomainGraph.GeometrySizes.NBR_NODES);

		pData.Reset();
		pData.Generation = nl;
		pData.Apply(inactV.GetBaseOffset(), inactV.GetEndOffset(), inactV);

		Counter.__n194012e62472de45b560ea8c();
		Counter.xqf(inactV.GetBaseOffset(), inactV.GetEndOffset(), inactV);
		do
		{
			uint prueba = inactV.Last();

			inactV.RemoveLast();

			for (uint cp = 0; cp < nptM; cp++)
			{
				uint actElem = AdjacencyOrder.ElementIndex(cp, prueba);

				if (actElem != uint.MaxValue && IsExcluded(actElem) == false && Counter.__n7b47851641a6861c10268108(actElem) == false)
				{
					Counter.__n0e5c758ebd0018d269757ac6(actElem);

					if (Evaluator2.Compute(this, actElem, nl, prueba) < 1.0 + tol)
					{
						pData.SetPrimaryValue(actElem);
						inactV.__n607235384b93e35e0e296f46(actElem);
					}
				}
			}
		}
		while (inactV.IsEmpty() == false);
	}

	public bool TryAddPath(WorkBuffers paldat, UIntVector mask)
	{
		return TryInsertNodes(
			paldat.GetPrimary(),
			paldat.GetSecondary(),
			paldat.Generation,
			paldat.GetValues(),
			mask
		);
	}

	/// <summary>
	/// maxLay is 0 when there are no components; otherwise LabelComponents sets it.
	/// </summary>
	public int SplitInto(int numCl, ref int maxLay)
	{
		var nplas = CountComponents();

		maxLay = 0;
		if (nplas > 0)
		{
			LabelComponents(nplas, numCl, ref maxLay);
		}

		return nplas;
	}

	/// <summary>
	/// Does nothing when there are no nodes. Otherwise it sets every tag to 0 and then tags the
	/// neighbourhood of each Frontier entry as pending.
	/// </summary>
	public void RefreshComponents()
	{
		UIntVector comp = new UIntVector();
		var sc = false;

		if (GetNodeCount() == 0)
		{
			return;
		}

		SetAllTags(0);
		for (uint tinPalPer = 0; tinPalPer < Frontier.GetLength(); tinPalPer++)
		{
			var newPal = Frontier.GetValueAt(tinPalPer);

			ComputeNeighborhood2(newPal, comp, ref sc, uint.MaxValue);

			SetTags(comp, DomainGraph.PendingTag());
		}
	}

	/// <summary>
	/// Returns 0 for an empty adjacency. It floods from the label of Frontier[0] using ScratchA as
	/// a stack, tags reached nodes with the current number, and crosses only faces that
	/// IsNodeFlagged rejects. Slots TryGetNode refuses are pre-registered in Counter. Starting from
	/// PendingTag(), the result is the last number plus one.
	/// </summary>
	public int CountComponents()
	{
		uint nbLayerTemp;
		uint nbrU = Adjacency.GetHeight();
		int nbrLayr = DomainGraph.PendingTag();

		uint intLoops;

		Triangle4 enlsCount = new Triangle4();
		uint numBnd = Tags.xhi();
		uint tmaxSegments = System.Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);

		if (nbrU == 0)
		{
			return 0;
		}

		ScratchA.Clear();
		Counter.__n194012e62472de45b560ea8c();

		for (nbLayerTemp = 0; nbLayerTemp < nbrU; nbLayerTemp++)
		{
			if (TryGetNode(nbLayerTemp) == false)
			{
				Counter.__n0e5c758ebd0018d269757ac6(nbLayerTemp);
			}
		}
		nbLayerTemp = Labels.GetValueAt(Frontier.GetValueAt(0));

		ScratchA.__n607235384b93e35e0e296f46(nbLayerTemp);

		do
		{
			while (ScratchA.IsEmpty() == false)
			{
				nbLayerTemp = ScratchA.Last();
				ScratchA.RemoveLast();

				var actLayer = GetAdjacencyStart(nbLayerTemp);

				Tags.xhg(nbLayerTemp, nbrLayr);
				Counter.__n0e5c758ebd0018d269757ac6(nbLayerTemp);

				for (intLoops = 0; intLoops < tmaxSegments; intLoops++)
				{
					var vecinoE = FindNeighborSlot(nbLayerTemp, intLoops);

					if (vecinoE != uint.MaxValue && Counter.__n7b47851641a6861c10268108(vecinoE) == false)
					{
						TetraElement.ntx(intLoops, actLayer, Adjacency, 0, enlsCount.ipc());

						if (IsNodeFlagged(enlsCount) == false)
						{
							ScratchA.__n607235384b93e35e0e296f46(vecinoE);
						}
					}
				}
			}

			// While Tags.xhi() stays the same, the scan resumes where the last component began.
			// The first scan starts at 0; after a seed at 7, numBnd becomes xhi()+7 and the next
			// scan starts at 7.
			nbLayerTemp = numBnd - Tags.xhi();

			while (nbLayerTemp < nbrU && Counter.__n7b47851641a6861c10268108(nbLayerTemp) == true)
			{
				nbLayerTemp++;
			}

			if (nbLayerTemp < nbrU)
			{
				nbrLayr++;
				numBnd = Tags.xhi() + nbLayerTemp;
				ScratchA.__n607235384b93e35e0e296f46(nbLayerTemp);
			}
		}
		while (nbLayerTemp < nbrU);

		return nbrLayr + 1;
	}

	/// <summary>
	/// Breadth-first walk from the label of Frontier[0] over two queues. Neighbours with the same
	/// tag stay on the current queue. Cross-face neighbours choose a queue by the face's layer, and
	/// layer-0 faces are held in distProA until both queues drain. At the end, Tags are rewritten
	/// through vp_adE.
	/// </summary>
	public void LabelComponents(int numCap, int numAct, ref int maxLayr)
	{
		uint cp;
		System.Collections.Generic.Queue<uint>[] numIn;

		uint inMi;
		uint index;

		UIntVector distProA;
		int sm;

		uint intLoops, cnt;
		int jumpRep;
		uint sm4;
		int actL;
		IIntVector vp_adE;

		uint numT = Adjacency.GetHeight();
		bool cond = true;
		var aux4Sm = new Triangle4();

		vp_adE = new IIntVector(
			System.Convert.ToUInt32(numCap),
			DomainGraph.ExcludedTag()
		);
		distProA = new UIntVector();
		uint maxSegs = System.Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);

		numIn = new System.Collections.Generic.Queue<uint>[2];
		for (actL = 0; actL < numIn.Length; actL++)
		{
			numIn[actL] = new System.Collections.Generic.Queue<uint>();
		}

		if (numT == 0 || numCap == 0)
		{
			return;
		}

		cp = Labels.GetValueAt(Frontier.GetValueAt(0));
		numCap = DomainGraph.PendingTag();
		inMi = 0;

		numIn[inMi].Enqueue(cp);

		index = 0;
		maxLayr = 0;

		Counter.__n194012e62472de45b560ea8c();
		while (numIn[inMi].Count > 0)
		{
			cp = numIn[inMi].Peek();
			numIn[inMi].Dequeue();
			if (Counter.__n7b47851641a6861c10268108(cp) == false)
			{
				Counter.__n0e5c758ebd0018d269757ac6(cp);

				sm = Tags.xhp(cp);

				jumpRep = -1;
				if (sm >= 0)
				{
					jumpRep = vp_adE.xhp(
						System.Convert.ToUInt32(sm)
					);
				}

				// The first time an original tag is reached, it gets a new value: the pending tag
				// during the first queue index, afterwards one more than the previous value.
				if (sm != DomainGraph.PendingTag() && jumpRep == DomainGraph.ExcludedTag())
				{
					int temaux;

					if (index != 0)
					{
						temaux = numCap + 1;

						numCap = temaux;
					}
					else
					{
						temaux = DomainGraph.PendingTag();
					}

					int jumpLayer = temaux;

					vp_adE.xhg(System.Convert.ToUInt32(sm), jumpLayer);
				}

				for (intLoops = 0; intLoops < maxSegs; intLoops++)
				{
					var newEl = FindNeighborSlot(cp, intLoops);

					if (newEl != uint.MaxValue && Counter.__n7b47851641a6861c10268108(newEl) == false)
					{
						uint tempIns;

						if (Tags[newEl] == sm)
						{
							tempIns = index;
						}
						else
						{
							var actEl = GetAdjacencyStart(cp);

							TetraElement.ntx(intLoops, actEl, Adjacency, 0, aux4Sm.ipc());

							actL = -ForwardIndex.qft(aux4Sm).Item2;

							// While still in the pending component, a layer-0 face or a layer
							// unlike the first non-zero one clears cond, and that later resets
							// maxLayr to 0.
							if (numCap == DomainGraph.PendingTag())
							{
								if (
									actL == 0 ||
									(maxLayr != 0 && maxLayr != actL)
								)
								{
									cond = false;
								}
							}
							if (actL == 0)
							{
								distProA.__n607235384b93e35e0e296f46(newEl);
								continue;
							}

							if (maxLayr == 0)
							{
								maxLayr = actL;
							}

							tempIns = 0;

							if (numAct == 0 && actL == maxLayr)
							{
								tempIns = 1;
							}

							if (numAct == 1)
							{
								tempIns = 1;
							}

							if (numCap == DomainGraph.PendingTag())
							{
								tempIns = 1;
							}
						}

						numIn[tempIns].Enqueue(newEl);
					}
				}
			}

			// When the current queue empties, the walk switches to the other queue. If that is
			// empty too, the deferred layer-0 elements are moved into queue 1 and the walk
			// continues.
			if (numIn[inMi].Count == 0)
			{
				index = 1 - index;
				inMi = index;
				if (numIn[inMi].Count == 0 && distProA.IsEmpty() == false)
				{
					index = 1;
					inMi = index;
					for (cnt = distProA.GetBaseOffset(); cnt != distProA.GetEndOffset(); cnt++)
					{
						numIn[inMi].Enqueue(distProA.GetValueAt(cnt));
					}

					distProA.Clear();
				}
			}
		}

		if (cond == false)
		{
			maxLayr = 0;
		}

		sm4 = Tags.xhi();
		cp = 0;

		while (cp < numT)
		{
			int lay_adE = Tags.xhp(sm4);

			if (lay_adE > DomainGraph.ExcludedTag() && lay_adE != -1)
			{
				Tags.xhg(sm4, vp_adE.xhp(
					System.Convert.ToUInt32(Tags.xhp(sm4))
				)
				);
			}
			cp++;
			sm4++;
		}
	}

	public bool IsExcluded(uint nP)
	{
		return ExcludedNodes != null && nP < ExcludedNodes.Count && ExcludedNodes[System.Convert.ToInt32(nP)] == true;
	}

	/// <summary>
	/// Stops at the first excluded entry of mask in the range from nS up to nE; an empty range
	/// gives false.
	/// </summary>
	public bool AnyExcluded(uint nS, uint nE, UIntVector mask)
	{
		var esi = false;
		for (uint ayu = nS; esi == false && ayu != nE; esi = IsExcluded(mask.GetValueAt(ayu)), ayu++)
		{
			;
		}

		return esi;
	}

	/// <summary>
	/// Keeps the caller's list itself rather than a copy, so later changes to it take effect here.
	/// </summary>
	public void SetExcludedNodes(System.Collections.Generic.List<bool> locM)
	{
		ExcludedNodes = locM;
	}

	/// <summary>
	/// Locates the corners (lower,lower), (upper,lower), (upper,upper), (lower,upper) into
	/// Frontier. It builds triangles p0-p1-p2 and p0-p2-p3 that share the diagonal p0-p2, and links
	/// each to the other in the slot of the node that is not on the shared edge.
	/// </summary>
	protected double ComputeCurvature2D(double[] lower, double[] upper)
	{
		uint[] nodes = new uint[4];
		double[] corner = new double[3];
		Sample probe = new Sample(0);

		Frontier.Clear();
		VectorKernels.CopyVectorAll(lower, corner);

		uint p0 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p0);

		corner[0] = upper[0];
		uint p1 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p1);

		corner[1] = upper[1];
		uint p2 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p2);

		corner[0] = lower[0];
		uint p3 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p3);

		nodes[0] = p0;
		nodes[1] = p1;
		nodes[2] = p2;
		uint first = AddNode(0, nodes, DomainGraph.PendingTag(), 0);

		nodes[0] = p0;
		nodes[1] = p2;
		nodes[2] = p3;
		uint second = AddNode(0, nodes, DomainGraph.PendingTag(), 0);

		nodes[0] = uint.MaxValue;
		nodes[1] = second;
		nodes[2] = uint.MaxValue;
		AdjacencyOrder.woh(first, nodes);

		nodes[0] = uint.MaxValue;
		nodes[1] = uint.MaxValue;
		nodes[2] = first;
		AdjacencyOrder.woh(second, nodes);

		Labels.SetAt(p0, first);
		Labels.SetAt(p1, first);
		Labels.SetAt(p2, second);
		Labels.SetAt(p3, second);

		return ComputeMinScore(false);
	}

	/// <summary>
	/// Locates the eight box corners into Frontier: p0 to p3 on the lower z face and p4 to p7 above
	/// them. It builds a central tetrahedron on p1, p4, p3 and p6 plus one corner tetrahedron each
	/// for p0, p5, p2 and p7. Slot k of a tetrahedron holds the neighbour across the face without
	/// node k.
	/// </summary>
	protected double ComputeCurvature3D(double[] lower, double[] upper)
	{
		uint[] nodes = new uint[4];
		double[] corner = new double[3];
		Sample probe = new Sample(0);
		uint none = uint.MaxValue;

		Frontier.Clear();
		VectorKernels.CopyVectorAll(lower, corner);

		uint p0 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p0);

		corner[0] = upper[0];
		uint p1 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p1);

		corner[1] = upper[1];
		uint p2 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p2);

		corner[0] = lower[0];
		uint p3 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p3);

		corner[1] = lower[1];
		corner[2] = upper[2];
		uint p4 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p4);

		corner[0] = upper[0];
		uint p5 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p5);

		corner[1] = upper[1];
		uint p6 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p6);

		corner[0] = lower[0];
		uint p7 = LocatePoint(corner, probe);
		Frontier.__n607235384b93e35e0e296f46(p7);

		nodes[0] = p1;
		nodes[1] = p4;
		nodes[2] = p3;
		nodes[3] = p6;
		uint center = AddNode(0, nodes, DomainGraph.PendingTag(), 0);

		nodes[0] = p1;
		nodes[1] = p3;
		nodes[2] = p4;
		nodes[3] = p0;
		uint tetA = AddNode(0, nodes, DomainGraph.PendingTag(), 0);

		nodes[0] = p1;
		nodes[1] = p4;
		nodes[2] = p6;
		nodes[3] = p5;
		uint tetB = AddNode(0, nodes, DomainGraph.PendingTag(), 0);

		nodes[0] = p1;
		nodes[1] = p6;
		nodes[2] = p3;
		nodes[3] = p2;
		uint tetC = AddNode(0, nodes, DomainGraph.PendingTag(), 0);

		nodes[0] = p4;
		nodes[1] = p3;
		nodes[2] = p6;
		nodes[3] = p7;
		uint tetD = AddNode(0, nodes, DomainGraph.PendingTag(), 0);

		nodes[0] = tetD;
		nodes[1] = tetC;
		nodes[2] = tetB;
		nodes[3] = tetA;
		AdjacencyOrder.woh(center, nodes);

		nodes[0] = none;
		nodes[1] = none;
		nodes[2] = none;
		nodes[3] = center;
		AdjacencyOrder.woh(tetA, nodes);
		AdjacencyOrder.woh(tetB, nodes);
		AdjacencyOrder.woh(tetC, nodes);
		AdjacencyOrder.woh(tetD, nodes);

		Labels.SetAt(p0, tetA);
		Labels.SetAt(p1, center);
		Labels.SetAt(p2, tetC);
		Labels.SetAt(p3, center);
		Labels.SetAt(p4, tetA);
		Labels.SetAt(p5, tetB);
		Labels.SetAt(p6, tetD);
		Labels.SetAt(p7, tetD);

		return ComputeMinScore(false);
	}

	/// <summary>
	/// Fills result with count located points around the box centre; count 0 just clears it. steps
	/// is count/4 in 2D or the square root of count/6 otherwise, rounded half up, at least 1, then
	/// doubled. Example: count 50 in 3D gives sqrt(8.33)=2.89, then 3, then 6.
	/// </summary>
	protected void SampleDirections(double[] lower, double[] upper, uint count, double scale, UIntVector result)
	{
		uint numSpaceDim = System.Convert.ToUInt32(ConfigHost.DimensionSettings.REFERENCE_DIM);
		uint dim = System.Convert.ToUInt32(DomainGraph.GeometrySizes.Dimensions);
		double[] offset;
		double[] center = new double[numSpaceDim];
		double[] step = new double[numSpaceDim];
		double steps;
		uint axis;

		result.Clear();
		if (count == 0)
		{
			return;
		}
		result.Reserve(count, 1);

		if (dim == 2)
		{
			steps = count / 4.0;
		}
		else
		{
			steps = System.Math.Sqrt(count / 6.0);
		}
		steps = System.Math.Floor(steps + 0.5);
		steps = 2.0 * System.Math.Max(steps, 1.0);
		uint range = System.Convert.ToUInt32(steps);

		VectorKernels.LerpAll(0.5, upper, lower, center);
		VectorKernels.DiffAll(upper, lower, step);
		double minSide = VectorMath.Min(step);
		// Maps scale to (scale+1)/2, so 1 stays 1 and 0 becomes 0.5.
		scale = 0.5 * (scale + 1.0);
		ArrayOps.zzb(step, minSide * (0.5 * scale) / steps);

		for (uint n = 0; n < count; n++)
		{
			offset = ArrayOps.zzd(0, step);
			for (axis = 0; axis < dim; axis++)
			{
				// The per-axis factor is NextBounded(2*range+1) minus range, applied to that
				// axis's step.
				int factor = (int)Random.NextBounded(2 * range + 1) - (int)range;
				offset[axis] = offset[axis] * factor;
			}

			// One random axis is then set to plus or minus step times steps, with the sign taken
			// from its current offset.
			axis = Random.NextBounded(dim);
			if (offset[axis] >= 0.0)
			{
				offset[axis] = step[axis] * steps;
			}
			else
			{
				offset[axis] = -step[axis] * steps;
			}

			VectorKernels.CopyWhole(center, offset);
			Sample probe = new Sample(0);
			result.__n607235384b93e35e0e296f46(LocatePoint(offset, probe));
		}
	}
}
