/*
 * Refines a mesh in repeated passes. Each pass picks a share of the lowest-scoring elements
 * through Evaluator and tries to improve their edges by shell replacement, node insertion or
 * endpoint merging. It also flips faces, adds nodes on long edges or at element centres, and
 * rescores what changed, until the improvement ratios fall under a per-pass limit. Optimize drives
 * the passes, and the EvaluateCandidates overloads turn element selections into encoded
 * element-edge pairs for TryImproveEdge, which runs the patch, node and pair strategies against
 * one running best value. nodeMask and boundaryMask are rebuilt at the start of Optimize and read
 * throughout, while the mesh's mark counter gives each sweep a fresh stamp so that elements
 * reaching it are skipped and later dropped from lists. The buffer fields are scratch shared by
 * all methods, so an instance runs one call at a time.
 */
using System;
using System.Collections.Generic;

internal sealed class GraphRefiner
{
	/// <summary>
	/// Mesh being refined; every query and change goes through it, and its mark counter supplies
	/// the per-sweep stamps used by the sweeps and RemoveFrozen.
	/// </summary>
	public MeshBuilder2 Mesh;

	/// <summary>
	/// Source of both cancellation (IsCancelled) and progress; Optimize creates a weighted
	/// sub-context from it sized to passes times rounds.
	/// </summary>
	public AdvanceResult ProgressHost;

	/// <summary>
	/// Scale set by SetTolerance; IsAnisotropic chooses between edge costs and plain weights or
	/// lengths everywhere, and Combine merges an edge ratio with a minimum score into the factor
	/// that improvements are measured against.
	/// </summary>
	public MetricMode MetricMode;

	public FieldAccumulator Profiler;

	/// <summary>
	/// Together with BoundsTracker and DampingModel it feeds ComputeWeight, which gates
	/// TryApplyPatch; all three are handed to TransformCache in the constructor, and
	/// ConfigureWeights sets them as a group.
	/// </summary>
	public RatioTable WeightTable;

	public PowerLawScaling BoundsTracker;

	public DampingModel DampingModel;

	/// <summary>
	/// Prepared with the current region before each edge attempt, told about created and discarded
	/// nodes through OnFinished and OnStarted, and given Apply only after the mesh accepts a
	/// change; Swapper shares it.
	/// </summary>
	public ShellContext TransformCache;

	/// <summary>
	/// Copied into the start of boundaryMask by RebuildBoundaryMask when not null; the constructor
	/// leaves it null.
	/// </summary>
	public readonly List<bool> initialBoundaryMask;

	/// <summary>
	/// A fresh copy of boundaryMask made by each ScoreSubset call and handed to MarkReachable, so
	/// boundaryMask itself is not passed on.
	/// </summary>
	public List<bool> edgeMask;

	public Evaluator Evaluator;

	public ContourSolver Scorer;

	private ScratchHelper scratch;

	/// <summary>
	/// Builds the elements around a newly placed node for TryApplyNode; it shares scratch and
	/// MetricMode.
	/// </summary>
	public Pruner Pruner;

	/// <summary>
	/// Runs the merged-pair and single-endpoint searches of TrySwapPair, sharing MetricMode and
	/// TransformCache with this class.
	/// </summary>
	public ToolpathOptimizer Swapper;

	/// <summary>
	/// True only when both constructor flags are set; then a point found by Mesh.TryLocate replaces
	/// the sample before LocatePoint.
	/// </summary>
	public bool useExtraTerm;

	/// <summary>
	/// When set, Optimize builds the Profiler from the mesh and switches the weights on before the
	/// passes.
	/// </summary>
	public bool traceEnabled;

	/// <summary>
	/// Set by ApplyMask and copied into nodeMask by RebuildNodeMask; null leaves every active entry
	/// unmasked.
	/// </summary>
	public List<bool> previousNodeMask;

	/// <summary>
	/// Indexed by the same ids as the candidate lists and AdjacencyOrder and sized by
	/// GetAdjacencyCount; a true entry is left out of selections and blocks any change whose
	/// element list contains it. Ids past its end count as unmasked.
	/// </summary>
	public List<bool> nodeMask = new List<bool>();

	/// <summary>
	/// Indexed by point ids read from Adjacency and kept at GetPointCount entries; a true entry
	/// keeps that point from being moved by TrySwapPair. Points created in one round are marked for
	/// the following round only.
	/// </summary>
	public List<bool> boundaryMask = new List<bool>();

	/// <summary>
	/// Generates shell replacements in TryApplyPatch and caps splitLevel through GetMaxShellCount.
	/// </summary>
	public ShellGenerator bufferPool = new ShellGenerator();

	/// <summary>
	/// A holds the region around the edge under test and B the best replacement so far; C receives
	/// a merged region from TrySwapPair; D and E are scratch that every strategy overwrites, which
	/// is why a winning candidate is copied into its target at once.
	/// </summary>
	public PixelGrid candidateBufferA = new PixelGrid();

	public PixelGrid candidateBufferB = new PixelGrid();

	public PixelGrid candidateBufferC = new PixelGrid();

	public PixelGrid candidateBufferD = new PixelGrid();

	public PixelGrid candidateBufferE = new PixelGrid();

	public UIntVector workEdgesA = new UIntVector();

	public UIntVector workEdgesB = new UIntVector();

	public UIntVector workEdgesC = new UIntVector();

	public UIntVector workEdgesD = new UIntVector();

	public UIntVector workEdgesE = new UIntVector();

	public UIntVector workEdgesF = new UIntVector();

	public UIntVector workEdgesG = new UIntVector();

	public UIntVector workEdgesH = new UIntVector();

	public UIntVector workEdgesI = new UIntVector();

	/// <summary>
	/// resultListA holds the scores of the best replacement, resultListB the scratch scores each
	/// strategy produces before a winner is copied.
	/// </summary>
	public IDoubleVector resultListA = new IDoubleVector();

	public IDoubleVector resultListB = new IDoubleVector();

	public TetraElement elementRef = new TetraElement();

	/// <summary>
	/// Starts WeightTable with the same 1.0 and 0 that ConfigureWeights(false) sets, and shares the
	/// mesh and MetricMode with the evaluator, scorer, pruner and swapper.
	/// </summary>
	public GraphRefiner(MeshBuilder2 mesh, AdvanceResult progressHost, bool useBaseTerm, bool useExtra, bool trace)
	{
		this.Mesh = mesh;
		this.ProgressHost = progressHost;
		this.MetricMode = new MetricMode(mesh, 1.0, false);
		this.Profiler = new FieldAccumulator();
		this.WeightTable = new RatioTable(1.0, 0u);
		this.BoundsTracker = new PowerLawScaling(this.Profiler);
		this.DampingModel = new DampingModel(mesh, 1.0);
		this.TransformCache = new ShellContext(this.WeightTable, this.BoundsTracker, this.DampingModel);
		this.previousNodeMask = null;
		this.initialBoundaryMask = null;
		this.Evaluator = new Evaluator(mesh);
		this.Scorer = new ContourSolver(mesh, useBaseTerm, useExtra, true);
		this.scratch = new ScratchHelper();
		this.Pruner = new Pruner(mesh, this.scratch, this.MetricMode);
		this.Swapper = new ToolpathOptimizer(mesh, this.MetricMode, this.TransformCache);
		this.useExtraTerm = (useBaseTerm && useExtra);
		this.traceEnabled = trace;
	}

	/// <summary>
	/// Takes effect in the next Optimize, which reads MetricMode's reference once at its start.
	/// </summary>
	public void SetTolerance(double tolerance)
	{
		this.MetricMode.SetScale(tolerance);
	}

	/// <summary>
	/// The mask reaches nodeMask only when RebuildBoundaryMask next runs, which Optimize does
	/// before its first pass.
	/// </summary>
	public void ApplyMask(List<bool> mask)
	{
		this.previousNodeMask = mask;
		this.Mesh.SetExcludedNodes(mask);
	}

	/// <summary>
	/// Runs at most 10 passes of up to 3 rounds, with one extra round possible on the last pass;
	/// nodeBudget is the number of nodes that may still be added, uint.MaxValue meaning unlimited,
	/// and is written back as it is spent. The bool flags switch rescoring, insertion, merging,
	/// flips and patches, and a closing insertion sweep; firstPass starts the schedule part way,
	/// which also changes the derived limits.
	/// </summary>
	public void Optimize(uint maxPasses, ref uint nodeBudget, bool evaluate, bool insert, bool collapse, bool swap, bool finalInsert, uint firstPass)
	{
		uint lastPass = Math.Min(10u, maxPasses);
		uint rounds = 3u;
		uint activeCount = this.Mesh.CountActiveNodes();
		double reference = this.MetricMode.GetReference();
		UIntVector expanded = new UIntVector();
		UIntVector selected = new UIntVector();
		UIntVector scored = new UIntVector();
		UIntVector inserted = new UIntVector();
		UIntVector created = new UIntVector();
		UIntVector previous = new UIntVector();
		uint changed = 0u;
		uint flipped = 0u;
		uint splitLevel = 5u;
		uint count = 0u;
		uint selection = 0u;
		double score = 0.0;
		if (this.IsCancelled())
		{
			return;
		}
		// Clamped into 1..lastPass; with maxPasses 0, lastPass is 0 and the next guard returns.
		firstPass = Math.Min(firstPass, lastPass);
		firstPass = Math.Max(firstPass, 1u);
		// With no budget left, neither insertion mode can do anything.
		insert &= nodeBudget != 0u;
		finalInsert &= nodeBudget != 0u;
		bool anyChange = insert || collapse || swap;
		// Zero passes or no active nodes: nothing to refine.
		if (lastPass * activeCount == 0u)
		{
			return;
		}
		if (activeCount == 1u && !finalInsert)
		{
			return;
		}
		if (!evaluate && !anyChange && !finalInsert)
		{
			return;
		}
		// Written back to the caller; a zero budget also makes every later sweep widen upper and
		// turn insertion off.
		if (!insert && !finalInsert)
		{
			nodeBudget = 0u;
		}
		// splitLevel is the largest shell size TryImproveEdge hands to TryApplyPatch; 0 disables
		// shell replacement along with flips.
		if (!swap)
		{
			splitLevel = 0u;
		}
		// One progress step per round: firstPass 1 and lastPass 10 give 30 steps.
		AdvanceResult step = this.ProgressHost.CreateWeightedSubContext(1.0, (lastPass + 1u - firstPass) * rounds);
		// Masks must be current before any selection, since every helper reads nodeMask and
		// boundaryMask.
		this.RebuildBoundaryMask();
		if (this.traceEnabled)
		{
			this.Profiler.Build(this.Mesh);
			this.ConfigureWeights(true, reference);
		}
		for (uint pass = firstPass; pass <= lastPass; pass += 1u)
		{
			if (this.IsCancelled())
			{
				break;
			}
			count = this.Mesh.CountActiveNodes();
			double inverse = 1.0 / pass;
			// acceptLimit falls with the pass: 10 on pass 1, 3.25 on pass 2, 2 on pass 3, 1.09 on
			// pass 10; a round whose best ratio exceeds it asks for another round.
			double acceptLimit = 1.0 + 9.0 * (inverse * inverse);
			// The share of elements doubles per pass from 1%: with 10000 active and pass 3,
			// floor(0.04*10000) is 400, then raised to at least 8*pass and capped at the count.
			selection = Convert.ToUInt32(Math.Floor(0.01 * Math.Pow(2.0, (double)(pass - 1u)) * count));
			selection = Math.Max(selection, 8u * pass);
			selection = Math.Min(selection, count);
			// The cost bands for splitting and merging narrow with the pass: pass 1 gives upper
			// 2.2 and lower about 0.455, pass 4 gives 1.3 and about 0.769.
			double upper = 1.0 + 1.2 * inverse;
			double lower = 1.0 / upper;
			// quality grows by 0.01 per pass to a cap of 0.05 and is the selection fraction of the
			// second sweep; neighbourhood, four times it, is the fraction used to pick elements
			// for projection.
			double quality = Math.Min(0.01 * pass, 0.05);
			double neighbourhood = 4.0 * quality;
			// With a reference of exactly 1.0 every positive cost is above upper and below lower,
			// so each selected edge is tried for both insertion and merging; the flags below still
			// switch either off.
			if (reference == 1.0)
			{
				upper = 0.0;
				lower = double.MaxValue;
			}
			if (!insert)
			{
				upper = double.MaxValue;
			}
			if (!collapse)
			{
				lower = 0.0;
			}
			// The first sweep accepts only changes that beat the local quality by more than 0.1%,
			// and hands the strategies a floor of a quarter of the local minimum score.
			double growth = 1.001;
			double shrink = 0.25;
			uint round = 0u;
			uint roundLimit = rounds;
			bool again;
			do
			{
				double changeScore = 1.0;
				double smoothScore = 1.0;
				inserted.Clear();
				created.Clear();
				if (anyChange)
				{
					changeScore = this.EvaluateCandidates(1.0, selection, lower, upper, splitLevel, finalInsert, insert, shrink, growth, selected, expanded, ref nodeBudget, ref changed, inserted);
				}
				if (anyChange)
				{
					// Second sweep on the smaller quality fraction: merging is tried on every edge
					// when collapse is set, insertion on every edge when insert is set, and
					// splitLevel MaxValue is later cut to the pool's limit. With growth 1e-12 any
					// positive improvement counts, while the floor rises to (1 + 1/pass) times the
					// local minimum. selected is left holding the chosen elements that were not
					// changed.
					score = this.EvaluateCandidates(quality, selection, collapse ? double.MaxValue : 0.0, insert ? 0.0 : double.MaxValue, (splitLevel == 0u) ? 0u : uint.MaxValue, false, insert, 1.0 + inverse, 1E-12, selected, expanded, ref nodeBudget, ref changed, created);
					changeScore = Math.Max(changeScore, score);
					if (swap)
					{
						// Flips use the same (1 + 1/pass) scale on the elements still in selected.
						score = this.ComputeEdgeScore(selected, 1.0 + inverse, 1E-12, ref flipped);
						changeScore = Math.Max(changeScore, score);
					}
					// Round 0 adds nodes on the longest edges of the remaining selected elements;
					// round 1 keeps only elements scoring under 5% of quality and inserts at the
					// centres of their acceptable neighbours.
					if (insert && round == 0u)
					{
						this.ProjectNodes(selected, ref nodeBudget, created, false);
					}
					if (insert && round == 1u)
					{
						this.FilterByThreshold(0.05 * quality, selected);
						this.RelaxEdges(selected, quality, ref nodeBudget, created);
					}
				}
				// A fresh selection by the neighbourhood fraction, kept only where all four
				// adjacency entries are flagged, gets another projection in round 0.
				if (insert && round == 0u)
				{
					this.Evaluator.SelectByThreshold(neighbourhood, this.nodeMask, selection, selected);
					this.RemoveFixedNodes(selected);
					this.ProjectNodes(selected, ref nodeBudget, created, false);
				}
				// New nodes are rescored; their largest value joins smoothScore, and any creation
				// asks for another round.
				score = this.Scorer.MaxOverRange(created.GetBaseOffset(), created.GetEndOffset(), created, 1.0);
				smoothScore = Math.Max(smoothScore, score);
				again = !created.IsEmpty();
				// Points created in the previous round lose their boundary mark here and the ones
				// created now gain it after scoring; the lists then swap so the next round clears
				// them, which protects a new point from merging for exactly one round.
				this.ClearBoundaries(previous);
				previous.Clear();
				if (evaluate)
				{
					score = this.ScoreSubset(selection, reference, selected, scored);
					smoothScore = Math.Max(smoothScore, score);
				}
				this.MarkBoundaries(created);
				UIntVector swapped = previous;
				previous = created;
				created = swapped;
				// A worst element under 0.01 keeps rounds going while anything still improves; if
				// that happens on the last round of the last pass, one extra round is allowed.
				double minScore = this.Mesh.GetMinScore();
				score = Math.Max(changeScore, smoothScore);
				step.SetPosition(1u);
				again |= (minScore < 0.01 && score > 1.0);
				if (again && pass == lastPass && round + 1u == rounds)
				{
					roundLimit = rounds + 1u;
				}
				again |= (score > acceptLimit);
				// The &= operator does not short-circuit, so IsCancelled and the round increment
				// run on every round.
				again &= (!this.IsCancelled() && ++round < roundLimit);
			}
			while (again);
			// Once the selection covers the whole mesh and the last round stayed under the accept
			// limit, later passes could pick no more, so the loop jumps to its end and progress
			// reports all steps.
			if (selection == count && score < acceptLimit)
			{
				pass = lastPass;
			}
			step.SetPosition((pass + 1u - firstPass) * rounds);
		}
		// Drops the marks set for the last round's new points.
		this.ClearBoundaries(previous);
		if (finalInsert)
		{
			inserted.Clear();
			// Repeats until a sweep changes nothing. With upper at MaxValue, lower 0 and
			// splitLevel 0, an edge is acted on only when relaxBoundary finds all its segment
			// nodes flagged, which zeroes the bounds so any valid insertion wins; a zero budget
			// ends the loop because the sweep then returns without changes.
			do
			{
				this.EvaluateCandidates(1.0, uint.MaxValue, 0.0, double.MaxValue, 0u, true, true, 1E-12, 1E-12, selected, expanded, ref nodeBudget, ref changed, inserted);
			}
			while (changed > 0u);
			// Elements left in selected with all adjacency entries flagged get a forced projection
			// at their longest unflagged edge or at their centre, and the new nodes are scored
			// against the reference.
			this.RemoveFixedNodes(selected);
			this.ProjectNodes(selected, ref nodeBudget, inserted, true);
			this.Scorer.MaxOverRange(inserted.GetBaseOffset(), inserted.GetEndOffset(), inserted, reference);
		}
		this.Profiler.Reset();
		this.ProgressHost.SetCompletedSteps(1u);
	}

	/// <summary>
	/// Picks count elements by fraction through Evaluator, leaving out nodeMask entries, then
	/// delegates; on return selected lacks elements changed in this sweep. A zero budget switches
	/// off both insertion paths and widens upper so that no edge counts as too long.
	/// </summary>
	public double EvaluateCandidates(double fraction, uint count, double lower, double upper, uint splitLevel, bool relaxBoundary, bool allowInsert, double shrink, double growth, UIntVector selected, UIntVector expanded, ref uint budget, ref uint changed, UIntVector created)
	{
		selected.Clear();
		expanded.Clear();
		changed = 0u;
		if (budget == 0u)
		{
			upper = double.MaxValue;
			relaxBoundary = false;
			allowInsert = false;
		}
		// With no merge band, no shell replacement and no insertion no strategy can apply, so
		// nothing is selected and the neutral ratio 1.0 is returned.
		if (lower <= 0.0 && splitLevel == 0u && !allowInsert)
		{
			return 1.0;
		}
		this.Evaluator.SelectByThreshold(fraction, this.nodeMask, count, selected);
		return this.EvaluateCandidates(selected, lower, upper, splitLevel, relaxBoundary, allowInsert, shrink, growth, expanded, ref budget, ref changed, created);
	}

	public double EvaluateCandidates(UIntVector selected, double lower, double upper, uint splitLevel, bool relaxBoundary, bool allowInsert, double shrink, double growth, UIntVector expanded, ref uint budget, ref uint changed, UIntVector created)
	{
		bool restrict = true;
		int direction = 1;
		uint limit = uint.MaxValue;
		expanded.Clear();
		changed = 0u;
		if (budget == 0u)
		{
			upper = double.MaxValue;
			relaxBoundary = false;
			allowInsert = false;
		}
		if (selected.IsEmpty())
		{
			return 1.0;
		}
		if (lower <= 0.0 && splitLevel == 0u && !allowInsert)
		{
			return 1.0;
		}
		// The edge search depends on which strategies remain: without a merge band it runs
		// unrestricted with direction -1, with only merging left it runs unrestricted with
		// direction 1, and otherwise it runs restricted with direction 1.
		if (lower <= 0.0)
		{
			restrict = false;
			direction = -1;
		}
		else if (splitLevel == 0u && !allowInsert)
		{
			restrict = false;
			direction = 1;
		}
		this.Evaluator.SelectTopEdges(selected, this.MetricMode.IsAnisotropic(), restrict, direction, limit, expanded);
		double result = this.EvaluateCandidates(expanded, lower, upper, splitLevel, relaxBoundary, allowInsert, shrink, growth, ref budget, ref changed, created);
		// Drops selected elements stamped during the edge sweep, so callers reuse only untouched
		// ones.
		this.RemoveFrozen(selected);
		return result;
	}

	/// <summary>
	/// Each entry encodes element * edgeCount + edge: with six edges, 45 is element 7, edge 3.
	/// Returns the largest improvement ratio, never below 1.0, and counts successes in changed.
	/// </summary>
	public double EvaluateCandidates(UIntVector candidates, double lower, double upper, uint splitLevel, bool relaxBoundary, bool allowInsert, double shrink, double growth, ref uint budget, ref uint changed, UIntVector created)
	{
		DomainGraph.CounterList marks = this.Mesh.GetMarks();
		double result = 0.0;
		double best = 1.0;
		uint edgeCount = Convert.ToUInt32(TetraElement.TetraTopology.NBR_EDGES);
		changed = 0u;
		if (budget == 0u)
		{
			upper = double.MaxValue;
			relaxBoundary = false;
			allowInsert = false;
		}
		if (lower <= 0.0 && splitLevel == 0u && !allowInsert)
		{
			return 1.0;
		}
		if (this.IsCancelled())
		{
			return 1.0;
		}
		// Entries whose element's mark has reached this stamp are skipped both before
		// TryImproveEdge and in the compaction below.
		uint stamp = marks.NextIndex();
		for (uint index = candidates.GetBaseOffset(); index != candidates.GetEndOffset(); index += 1u)
		{
			uint element = candidates.GetValueAt(index) / edgeCount;
			uint edge = candidates.GetValueAt(index) % edgeCount;
			if (marks[element] < stamp && this.TryImproveEdge(element, edge, lower, upper, splitLevel, relaxBoundary, allowInsert, shrink, growth, ref budget, created, ref result))
			{
				best = Math.Max(best, result);
				changed += 1u;
			}
		}
		// In-place compaction keeps the order of entries whose element is still unmarked and
		// shrinks the list to them.
		uint kept = candidates.GetBaseOffset();
		for (uint index = candidates.GetBaseOffset(); index != candidates.GetEndOffset(); index += 1u)
		{
			uint element = candidates.GetValueAt(index) / edgeCount;
			if (marks[element] < stamp)
			{
				candidates.SetAt(kept, candidates.GetValueAt(index));
				kept += 1u;
			}
		}
		candidates.Resize(kept - candidates.GetBaseOffset());
		return best;
	}

	/// <summary>
	/// Selects count elements with the full fraction, lets Evaluator spread from them through a
	/// copy of boundaryMask into boundary, and returns the scorer's largest value over that set; a
	/// zero count or cancellation returns 1.0 with both lists empty.
	/// </summary>
	public double ScoreSubset(uint count, double reference, UIntVector selected, UIntVector boundary)
	{
		selected.Clear();
		boundary.Clear();
		if (count == 0u || this.IsCancelled())
		{
			return 1.0;
		}
		this.Evaluator.SelectByThreshold(1.0, this.nodeMask, count, selected);
		this.edgeMask = new List<bool>(this.boundaryMask);
		this.Evaluator.MarkReachable(selected, this.edgeMask, boundary);
		return this.Scorer.MaxOverRange(boundary.GetBaseOffset(), boundary.GetEndOffset(), boundary, reference);
	}

	/// <summary>
	/// Tries up to three replacements for one edge: a shell patch when the shell is small enough, a
	/// new node when the edge is too long, and a merge when it is too short. Each strategy must
	/// beat the running best, which starts at growth times the current factor; result ends as
	/// best/factor, and the change is made only if result exceeds growth and the mesh accepts it.
	/// budget tracks the net node change unless it is uint.MaxValue.
	/// </summary>
	public bool TryImproveEdge(uint element, uint edge, double lower, double upper, uint splitLevel, bool relaxBoundary, bool allowInsert, double shrink, double growth, ref uint budget, UIntVector created, ref double result)
	{
		TetraElement tetra = this.Mesh.GetNeighborSet(element);
		Segment2 segment = new Segment2();
		uint insertedNode = uint.MaxValue;
		uint mergedNode = uint.MaxValue;
		double cost = 1.0;
		double ratio = 1.0;
		bool valid = false;
		bool merged = false;
		tetra.NodesTangentialIndex(edge, 0u, segment.GetIndices());
		uint first = segment.NodeAt(0u);
		uint second = segment.NodeAt(1u);
		result = growth;
		splitLevel = Math.Min(splitLevel, this.bufferPool.GetMaxShellCount());
		// workEdgesA receives the elements around the edge; an invalid shell or any masked element
		// aborts before anything changes.
		this.Mesh.ComputeEdge2(segment, this.workEdgesA, this.workEdgesD, ref valid, element);
		if (!valid)
		{
			return false;
		}
		if (this.AnyNodeMasked(this.workEdgesA))
		{
			return false;
		}
		double minScore = this.Mesh.MinScore(this.workEdgesA.GetBaseOffset(), this.workEdgesA.GetEndOffset(), this.workEdgesA);
		if (this.MetricMode.IsAnisotropic())
		{
			cost = this.Mesh.GetEdgeCost(segment, false);
		}
		else
		{
			cost = this.Mesh.GetEdgeWeight(segment);
		}
		if (minScore < 1E-12 || cost == double.MaxValue || cost == 0.0)
		{
			return false;
		}
		// ratio folds long and short edges onto (0, 1]: cost 2.5 and cost 0.4 both give 0.4. Zero
		// and MaxValue costs were excluded above, so the division is defined.
		ratio = Math.Min(cost, 1.0 / cost);
		double factor = this.MetricMode.Combine(ratio, minScore);
		// A candidate must beat growth times factor: with factor 0.2 and growth 1.001 that is more
		// than 0.2002. threshold is the score floor handed to each strategy.
		double best = Math.Max(growth * factor, 1E-12);
		double threshold = Math.Max(shrink * minScore, 1E-12);
		this.candidateBufferA.Clear();
		this.candidateBufferB.Clear();
		// candidateBufferA must describe the current region before any strategy runs, since
		// TryApplyNode hands it to Pruner and Apply later maps it to the winner.
		this.Mesh.CheckCompatible(this.workEdgesA, this.candidateBufferA);
		this.TransformCache.Prepare(this.candidateBufferA);
		if (this.workEdgesA.GetLength() <= splitLevel)
		{
			this.TryApplyPatch(segment, this.workEdgesD, threshold, this.candidateBufferB, this.resultListA, ref best);
		}
		// When every node of the segment is flagged, the bands drop to zero and the bar to 1e-12,
		// so insertion is tried for any positive cost, merging is never tried, and any valid node
		// wins.
		if (relaxBoundary && this.Mesh.AllFlagged(0u, (uint)segment.GetIndices().Length, segment.GetIndices()))
		{
			upper = (lower = 0.0);
			best = (threshold = 1E-12);
		}
		if (allowInsert && cost > upper)
		{
			this.TryApplyNode(segment, threshold, this.candidateBufferA, this.candidateBufferB, this.resultListA, ref best, ref insertedNode);
		}
		// Only a strategy that beat best fills candidateBufferB, so an empty buffer leaves result
		// at growth. Example: best 0.3 over factor 0.2 gives result 1.5.
		if (!this.candidateBufferB.IsEmpty())
		{
			result = best / factor;
		}
		if (cost < lower)
		{
			// The merge search depth comes from the factor: factor 0.3 gives 3, 0.05 gives 20 and
			// is capped at 6, and anything above 1 gives 0 and is raised to 1.
			uint shells = (uint)(1.0 / factor);
			shells = Math.Min(shells, 6u);
			shells = Math.Max(shells, 1u);
			merged = this.TrySwapPair(element, edge, ratio, shrink, shells, allowInsert, this.workEdgesC, this.candidateBufferC, this.candidateBufferB, this.resultListA, ref result, ref mergedNode);
		}
		bool accepted = result > growth;
		if (accepted)
		{
			// A winning merge replaces both the region and the element list with the merged ones
			// before TryReassign, since it spans both endpoint shells.
			if (merged)
			{
				this.candidateBufferA.Clear();
				this.workEdgesA.Clear();
				this.candidateBufferA.IsContainedIn(this.candidateBufferC);
				this.workEdgesA.Append(this.workEdgesC, true);
			}
			accepted = this.Mesh.TryReassign(this.workEdgesA, this.candidateBufferB, this.resultListA, this.workEdgesB);
			if (accepted)
			{
				this.TransformCache.Apply(this.candidateBufferA, this.candidateBufferB);
			}
		}
		// A node created by a strategy but left unlabeled after the outcome is unregistered from
		// TransformCache and removed; each new node that survives costs one unit of budget.
		if (insertedNode != uint.MaxValue && !this.Mesh.IsLabeled(insertedNode))
		{
			this.TransformCache.OnStarted(insertedNode);
			this.Mesh.RemoveNode(insertedNode);
			insertedNode = uint.MaxValue;
		}
		if (mergedNode != uint.MaxValue && !this.Mesh.IsLabeled(mergedNode))
		{
			this.TransformCache.OnStarted(mergedNode);
			this.Mesh.RemoveNode(mergedNode);
			mergedNode = uint.MaxValue;
		}
		if (insertedNode != uint.MaxValue || mergedNode != uint.MaxValue)
		{
			if (budget != uint.MaxValue)
			{
				budget -= 1u;
			}
		}
		// Only inserted nodes are reported as created; a merged node is not.
		if (insertedNode != uint.MaxValue)
		{
			created.Append(insertedNode);
		}
		// An endpoint no longer labeled after the change was merged away, and each such endpoint
		// returns one unit of budget.
		if (!this.Mesh.IsLabeled(first))
		{
			this.TransformCache.OnStarted(first);
			if (budget != uint.MaxValue)
			{
				budget += 1u;
			}
		}
		if (!this.Mesh.IsLabeled(second))
		{
			this.TransformCache.OnStarted(second);
			if (budget != uint.MaxValue)
			{
				budget += 1u;
			}
		}
		return accepted;
	}

	private bool AnyNodeMasked(UIntVector nodes)
	{
		bool result = false;
		uint index = nodes.GetBaseOffset();
		while (!result && index != nodes.GetEndOffset())
		{
			result = this.IsNodeMasked(nodes.GetValueAt(index));
			index += 1u;
		}
		return result;
	}

	/// <summary>
	/// Ids beyond the mask, such as those added after the last rebuild, count as unmasked.
	/// </summary>
	private bool IsNodeMasked(uint node)
	{
		return node < this.nodeMask.Count && this.nodeMask[Convert.ToInt32(node)];
	}

	/// <summary>
	/// Ids beyond the mask count as free, so TrySwapPair may move them.
	/// </summary>
	private bool IsBoundaryNode(uint node)
	{
		return node < this.boundaryMask.Count && this.boundaryMask[Convert.ToInt32(node)];
	}

	/// <summary>
	/// Asks bufferPool for a shell replacement only while best is below the weight for the
	/// resulting face count, starting from threshold as the quality floor. A generated candidate
	/// that beats best is copied from the D buffer and resultListB into target and scores, and best
	/// is raised to it.
	/// </summary>
	public bool TryApplyPatch(Segment2 segment, UIntVector shell, double threshold, PixelGrid target, IDoubleVector scores, ref double best)
	{
		uint faceCount = this.bufferPool.GetFaceCount(shell.GetLength());
		double limit = this.ComputeWeight(faceCount);
		uint node = uint.MaxValue;
		double quality = threshold;
		if (best < limit)
		{
			this.bufferPool.Generate(segment.NodeAt(0u), segment.NodeAt(1u), shell, this.MetricMode, this.TransformCache, ref node, this.candidateBufferD, this.candidateBufferE, this.resultListB, ref quality);
		}
		if (node != uint.MaxValue && quality > best)
		{
			best = quality;
			target.Clear();
			scores.Clear();
			target.IsContainedIn(this.candidateBufferD);
			scores.Append(this.resultListB, true);
			VectorMath.Max(scores);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Places a node at the edge point, sampled from the metric when anisotropic and with a zero
	/// sample otherwise, and lets Pruner build the surrounding elements. Their quality is scaled by
	/// TransformCache's evaluation, and the node is kept only if that beats best; every failing
	/// path that created a node removes it and leaves node at uint.MaxValue.
	/// </summary>
	public bool TryApplyNode(Segment2 segment, double threshold, PixelGrid source, PixelGrid target, IDoubleVector scores, ref double best, ref uint node)
	{
		double[] point = new double[3];
		Sample sample = new Sample();
		Sample located = new Sample();
		double quality = 0.0;
		bool valid = true;
		node = uint.MaxValue;
		if (this.MetricMode.IsAnisotropic())
		{
			valid = this.Mesh.TryEvaluateEdge(segment, point, sample);
		}
		else
		{
			this.Mesh.ComputeEdgeVector(segment, point);
			sample.Assign(0.0);
		}
		if (!valid)
		{
			return false;
		}
		if (this.useExtraTerm && this.Mesh.TryLocate(point, located))
		{
			sample.Assign(located);
		}
		node = this.Mesh.LocatePoint(point, sample);
		if (node == uint.MaxValue)
		{
			return false;
		}
		if (!this.Pruner.TryPrune(segment, node, threshold, source, this.candidateBufferD, this.resultListB, ref quality))
		{
			this.Mesh.RemoveNode(node);
			node = uint.MaxValue;
			return false;
		}
		// OnFinished here is paired with OnStarted on the rejection path below, before the node is
		// removed.
		this.TransformCache.OnFinished(node);
		quality *= this.TransformCache.Evaluate(this.candidateBufferD);
		if (quality > best)
		{
			best = quality;
			target.Clear();
			scores.Clear();
			target.IsContainedIn(this.candidateBufferD);
			scores.Append(this.resultListB, true);
			VectorMath.Max(scores);
			return true;
		}
		this.TransformCache.OnStarted(node);
		this.Mesh.RemoveNode(node);
		node = uint.MaxValue;
		return false;
	}

	/// <summary>
	/// Tries to remove the edge by merging. First both endpoints go into a new node at the edge
	/// point, then Swapper searches around the first endpoint with its ring, then around the
	/// second, returning at the first strategy whose quality over its own factor beats result.
	/// Endpoints marked in boundaryMask are never moved, and if both are marked nothing is tried.
	/// </summary>
	public bool TrySwapPair(uint element, uint edge, double ratio, double shrink, uint shells, bool allowInsert, UIntVector merged, PixelGrid region, PixelGrid target, IDoubleVector scores, ref double result, ref uint node)
	{
		TetraElement tetra = this.Mesh.GetNeighborSet(element);
		Segment2 segment = new Segment2();
		UIntVector firstShell = this.workEdgesE;
		UIntVector secondShell = this.workEdgesF;
		UIntVector firstRing = this.workEdgesG;
		UIntVector secondRing = this.workEdgesH;
		UIntVector commonRing = this.workEdgesI;
		bool firstValid = false;
		bool secondValid = false;
		double firstScore = 0.0;
		double secondScore = 0.0;
		double threshold = 0.0;
		double factor = 0.0;
		double firstRatio = ratio;
		double secondRatio = ratio;
		double quality = 0.0;
		firstRing.Clear();
		secondRing.Clear();
		merged.Clear();
		region.Clear();
		node = uint.MaxValue;
		tetra.NodesTangentialIndex(edge, 0u, segment.GetIndices());
		uint first = segment.NodeAt(0u);
		uint second = segment.NodeAt(1u);
		bool freeFirst = !this.IsBoundaryNode(first);
		bool freeSecond = !this.IsBoundaryNode(second);
		if (!freeFirst && !freeSecond)
		{
			return false;
		}
		if (freeFirst)
		{
			this.Mesh.ComputeNeighborhood2(first, firstShell, ref firstValid, element);
			if (!firstValid)
			{
				return false;
			}
			// The ring is the sorted, deduplicated set of points that CollectBoundaryNodesInRange
			// gathers from the endpoint's shell.
			MeshHelpers.CollectBoundaryNodesInRange((PixelGrid)this.Mesh.GetAdjacency(), firstShell, firstRing.GetBaseOffset(), ref firstRing, first);
			ArrayFiller.Sort(firstRing.GetBaseOffset(), firstRing.GetEndOffset(), firstRing);
			firstRing.Resize(ArrayFiller.Unique(firstRing.GetBaseOffset(), firstRing.GetEndOffset(), firstRing) - firstRing.GetBaseOffset());
			// In anisotropic mode the ratio is lowered to the smallest cost from the endpoint to
			// any ring point other than the opposite endpoint.
			if (this.MetricMode.IsAnisotropic())
			{
				uint position = firstRing.GetBaseOffset();
				for (uint index = 0u; index < firstRing.GetLength(); index += 1u, position += 1u)
				{
					if (firstRing.GetValueAt(position) != second)
					{
						double cost = this.Mesh.GetEdgeCost(first, firstRing.GetValueAt(position), true);
						firstRatio = Math.Min(firstRatio, cost);
					}
				}
			}
			firstScore = this.Mesh.MinScore(firstShell.GetBaseOffset(), firstShell.GetEndOffset(), firstShell);
		}
		if (freeSecond)
		{
			this.Mesh.ComputeNeighborhood2(second, secondShell, ref secondValid, element);
			if (!secondValid)
			{
				return false;
			}
			MeshHelpers.CollectBoundaryNodesInRange((PixelGrid)this.Mesh.GetAdjacency(), secondShell, secondRing.GetBaseOffset(), ref secondRing, second);
			ArrayFiller.Sort(secondRing.GetBaseOffset(), secondRing.GetEndOffset(), secondRing);
			secondRing.Resize(ArrayFiller.Unique(secondRing.GetBaseOffset(), secondRing.GetEndOffset(), secondRing) - secondRing.GetBaseOffset());
			if (this.MetricMode.IsAnisotropic())
			{
				uint position = secondRing.GetBaseOffset();
				for (uint index = 0u; index < secondRing.GetLength(); index += 1u, position += 1u)
				{
					if (secondRing.GetValueAt(position) != first)
					{
						double cost = this.Mesh.GetEdgeCost(second, secondRing.GetValueAt(position), true);
						secondRatio = Math.Min(secondRatio, cost);
					}
				}
			}
			secondScore = this.Mesh.MinScore(secondShell.GetBaseOffset(), secondShell.GetEndOffset(), secondShell);
		}
		if (freeFirst && freeSecond && allowInsert)
		{
			double[] point = new double[3];
			Sample sample = new Sample();
			Sample located = new Sample();
			bool valid = true;
			threshold = shrink * Math.Min(firstScore, secondScore);
			threshold = Math.Max(threshold, 1E-12);
			commonRing.Clear();
			// Union is given sorted ranges, so both shells and both rings are combined only after
			// sorting.
			ArrayFiller.Sort(firstShell.GetBaseOffset(), firstShell.GetEndOffset(), firstShell);
			ArrayFiller.Sort(secondShell.GetBaseOffset(), secondShell.GetEndOffset(), secondShell);
			ArrayFiller.Union(firstShell.GetBaseOffset(), firstShell.GetEndOffset(), firstShell, secondShell.GetBaseOffset(), secondShell.GetEndOffset(), secondShell, merged);
			ArrayFiller.Union(firstRing.GetBaseOffset(), firstRing.GetEndOffset(), firstRing, secondRing.GetBaseOffset(), secondRing.GetEndOffset(), secondRing, commonRing);
			this.Mesh.CheckCompatible(merged, region);
			if (this.MetricMode.IsAnisotropic())
			{
				valid = this.Mesh.TryEvaluateEdge(segment, point, sample);
			}
			else
			{
				this.Mesh.ComputeEdgeVector(segment, point);
				sample.Assign(0.0);
			}
			if (valid && this.useExtraTerm && this.Mesh.TryLocate(point, located))
			{
				sample.Assign(located);
			}
			if (valid)
			{
				node = this.Mesh.LocatePoint(point, sample);
			}
			if (node == uint.MaxValue)
			{
				valid = false;
			}
			else
			{
				this.TransformCache.OnFinished(node);
			}
			if (valid)
			{
				double mergedScore = this.Mesh.MinScore(merged.GetBaseOffset(), merged.GetEndOffset(), merged);
				factor = this.MetricMode.Combine(Math.Min(firstRatio, secondRatio), mergedScore);
			}
			// The merged node must beat result measured on the combined factor: with factor 0.25
			// and result 1.001 it needs more than 0.25025, and quality 0.3 makes result 1.2.
			if (valid && this.Swapper.TryRefine(first, second, node, commonRing, threshold, region, this.candidateBufferD, this.resultListB, ref quality) && quality > result * factor)
			{
				result = quality / factor;
				target.Clear();
				scores.Clear();
				target.IsContainedIn(this.candidateBufferD);
				scores.Append(this.resultListB, true);
				VectorMath.Max(scores);
				return true;
			}
			// A rejected merged node is unregistered and removed before the single-endpoint
			// attempts reuse merged and region.
			if (node != uint.MaxValue)
			{
				this.TransformCache.OnStarted(node);
				this.Mesh.RemoveNode(node);
				node = uint.MaxValue;
			}
			merged.Clear();
			region.Clear();
		}
		if (freeFirst)
		{
			threshold = Math.Max(shrink * firstScore, 1E-12);
			merged.Append(firstShell, true);
			this.Mesh.CheckCompatible(merged, region);
			factor = this.MetricMode.Combine(firstRatio, firstScore);
			// quality enters the search as result times this factor, the level that the current
			// best corresponds to.
			quality = result * factor;
			if (this.Swapper.TryRefineCandidates(first, firstRing, shells, threshold, region, this.candidateBufferD, this.resultListB, ref quality, ref node))
			{
				result = quality / factor;
				target.Clear();
				scores.Clear();
				target.IsContainedIn(this.candidateBufferD);
				scores.Append(this.resultListB, true);
				VectorMath.Max(scores);
				return true;
			}
		}
		merged.Clear();
		region.Clear();
		if (freeSecond)
		{
			threshold = Math.Max(shrink * secondScore, 1E-12);
			merged.Append(secondShell, true);
			this.Mesh.CheckCompatible(merged, region);
			factor = this.MetricMode.Combine(secondRatio, secondScore);
			quality = result * factor;
			if (this.Swapper.TryRefineCandidates(second, secondRing, shells, threshold, region, this.candidateBufferD, this.resultListB, ref quality, ref node))
			{
				result = quality / factor;
				target.Clear();
				scores.Clear();
				target.IsContainedIn(this.candidateBufferD);
				scores.Append(this.resultListB, true);
				VectorMath.Max(scores);
				return true;
			}
		}
		merged.Clear();
		region.Clear();
		node = uint.MaxValue;
		return false;
	}

	/// <summary>
	/// For each candidate element not touched in this sweep, replaces it and the neighbour across a
	/// large face with three elements around the line joining their opposite points. Returns the
	/// largest accepted quality ratio, at least 1.0, and counts flips.
	/// </summary>
	public double ComputeEdgeScore(UIntVector candidates, double scale, double threshold, ref uint flipped)
	{
		DomainGraph.CounterList marks = this.Mesh.GetMarks();
		Triangle4 face = new Triangle4();
		Segment2 segment = new Segment2();
		uint start = 0u;
		uint order = 0u;
		double[] areas = new double[4];
		double cost = 1.0;
		double best = 1.0;
		uint faceCount = Convert.ToUInt32(NodeLimits.NBR_NODES);
		flipped = 0u;
		if (candidates.IsEmpty() || this.IsCancelled())
		{
			return best;
		}
		uint stamp = marks.NextIndex();
		for (uint index = candidates.GetBaseOffset(); index != candidates.GetEndOffset(); index += 1u)
		{
			uint element = candidates.GetValueAt(index);
			if (marks.GetValueAt(element) < stamp)
			{
				this.Mesh.GetNodeRange(element, ref start, ref order);
				for (uint faceIndex = 0u; faceIndex < faceCount; faceIndex += 1u)
				{
					TetraElement.NodeIndicesFromNodeIndices(faceIndex, start, this.Mesh.Adjacency, 0u, face.GetIndices());
					areas[faceIndex] = face.ComputeArea((Geometry2)this.Mesh.GetPoints());
				}
				double total = VectorMath.Sum(areas);
				uint neighbour = uint.MaxValue;
				uint chosen = uint.MaxValue;
				for (uint faceIndex = 0u; faceIndex < faceCount; faceIndex += 1u)
				{
					// The first face whose area times 1+√2 reaches the total is chosen: areas 5,
					// 3, 1, 1 give 12.07 ≥ 10, so face 0. If that face's neighbour is missing or
					// masked, or the face is flagged, the element is skipped rather than trying
					// another face.
					if (!(2.414213562373095 * areas[faceIndex] < total))
					{
						neighbour = this.Mesh.AdjacencyOrder.GetValueAt(order + faceIndex);
						if (neighbour == uint.MaxValue || this.IsNodeMasked(neighbour))
						{
							break;
						}
						TetraElement.NodeIndicesFromNodeIndices(faceIndex, start, this.Mesh.Adjacency, 0u, face.GetIndices());
						if (this.Mesh.IsNodeFlagged(face))
						{
							break;
						}
						chosen = faceIndex;
						break;
					}
				}
				if (chosen < faceCount)
				{
					uint slot = this.Mesh.FindSlot(neighbour, element);
					this.workEdgesA.Clear();
					this.workEdgesA.Append(element, neighbour);
					double minScore = this.Mesh.MinScore(this.workEdgesA.GetBaseOffset(), this.workEdgesA.GetEndOffset(), this.workEdgesA);
					// factor is the combined quality of the current pair and limit the floor each
					// of the three new elements must exceed.
					double factor = this.MetricMode.Combine(1.0, minScore);
					double limit = Math.Max(scale * minScore, 1E-12);
					this.candidateBufferB.Clear();
					this.resultListA.Clear();
					if (this.TryFlipEdge(element, chosen, neighbour, slot, limit, this.candidateBufferB, this.resultListA))
					{
						double worst = VectorMath.Max(this.resultListA);
						// In anisotropic mode an edge cost read from the new region replaces the
						// default; in isotropic mode cost stays 1.0 for every element.
						if (this.MetricMode.IsAnisotropic())
						{
							segment = new Segment2(this.candidateBufferB.ElementIndex(0u, 0u), this.candidateBufferB.ElementIndex(1u, 0u));
							cost = this.Mesh.GetEdgeCost(segment, true);
						}
						double quality = this.MetricMode.Combine(cost, worst);
						this.candidateBufferA.Clear();
						this.Mesh.CheckCompatible(this.workEdgesA, this.candidateBufferA);
						quality *= this.TransformCache.Evaluate(this.candidateBufferA, this.candidateBufferB);
						// Accepted when quality is not below threshold times factor and the mesh
						// takes the replacement; only then is the cache updated.
						if (!(quality < threshold * factor) && this.Mesh.TryReassign(this.workEdgesA, this.candidateBufferB, this.resultListA, this.workEdgesB))
						{
							this.TransformCache.Apply(this.candidateBufferA, this.candidateBufferB);
							best = Math.Max(best, quality / factor);
							flipped += 1u;
						}
					}
				}
			}
		}
		if (flipped > 0u)
		{
			this.RemoveFrozen(candidates);
		}
		return best;
	}

	/// <summary>
	/// Builds the elements (apex, otherApex, a, b) for each of the three edges a-b of the shared
	/// face, appending each to region and its score to scores, and stops at the first one not above
	/// limit. On failure both outputs are cut back to the sizes recorded on entry, so rows added by
	/// this call vanish.
	/// </summary>
	public bool TryFlipEdge(uint element, uint face, uint neighbour, uint slot, double limit, PixelGrid region, IDoubleVector scores)
	{
		uint height = region.GetHeight();
		uint length = scores.GetLength();
		TetraElement tetra = this.Mesh.GetNeighborSet(element);
		TetraElement other = this.Mesh.GetNeighborSet(neighbour);
		uint apex = tetra.GetIndex(face);
		uint otherApex = other.GetIndex(slot);
		TetraElement candidate = new TetraElement();
		Triangle4 triangle = new Triangle4();
		bool valid = true;
		// Rejects the flip when any other neighbour of element is also a neighbour of the second
		// element.
		for (uint index = 0u; valid && index < 4u; index += 1u)
		{
			if (index != face)
			{
				uint adjacent = this.Mesh.FindNeighborSlot(element, index);
				valid = (adjacent == uint.MaxValue || !(this.Mesh.FindSlot(neighbour, adjacent) < 4u));
			}
		}
		if (!valid)
		{
			return false;
		}
		tetra.NodeIndicesFromNodeIndices(face, triangle);
		candidate.SetIndex(0u, apex);
		candidate.SetIndex(1u, otherApex);
		candidate.SetIndex(2u, triangle.NodeAt(0u));
		candidate.SetIndex(3u, triangle.NodeAt(1u));
		double quality = this.Mesh.Evaluate(candidate);
		region.MatchesMask(candidate.GetIndices(), 1u);
		scores.Add(quality);
		valid = quality > limit;
		if (valid)
		{
			candidate.SetIndex(0u, apex);
			candidate.SetIndex(1u, otherApex);
			candidate.SetIndex(2u, triangle.NodeAt(1u));
			candidate.SetIndex(3u, triangle.NodeAt(2u));
			quality = this.Mesh.Evaluate(candidate);
			region.MatchesMask(candidate.GetIndices(), 1u);
			scores.Add(quality);
			valid = quality > limit;
		}
		if (valid)
		{
			candidate.SetIndex(0u, apex);
			candidate.SetIndex(1u, otherApex);
			candidate.SetIndex(2u, triangle.NodeAt(2u));
			candidate.SetIndex(3u, triangle.NodeAt(0u));
			quality = this.Mesh.Evaluate(candidate);
			region.MatchesMask(candidate.GetIndices(), 1u);
			scores.Add(quality);
			valid = quality > limit;
		}
		if (!valid)
		{
			region.Resize(region.GetWidth(), height);
			scores.Resize(length);
		}
		return valid;
	}

	/// <summary>
	/// For each candidate element, queues insertion on the longest edge that is not flagged and
	/// longer than a quarter (isotropic) or half (anisotropic) of the shortest edge. force drops
	/// that bar and queues the element even when no edge qualifies, which ProjectEdgeList treats as
	/// a centre insertion.
	/// </summary>
	public void ProjectNodes(UIntVector candidates, ref uint budget, UIntVector created, bool force)
	{
		List<Tuple<uint, uint>> targets = new List<Tuple<uint, uint>>();
		Segment2 segment;
		double[] lengths = new double[6];
		uint edgeCount = Convert.ToUInt32(TetraElement.TetraTopology.NBR_EDGES);
		if (budget == 0u || candidates.IsEmpty())
		{
			return;
		}
		if (this.IsCancelled())
		{
			return;
		}
		for (uint index = candidates.GetBaseOffset(); index != candidates.GetEndOffset(); index += 1u)
		{
			uint element = candidates.GetValueAt(index);
			uint start = this.Mesh.GetAdjacencyStart(element);
			for (uint edge = 0u; edge < edgeCount; edge += 1u)
			{
				segment = new Segment2();
				TetraElement.NodesTangentialIndex(edge, start, (PixelGrid)this.Mesh.Adjacency, 0u, segment.GetIndices());
				if (this.MetricMode.IsAnisotropic())
				{
					lengths[edge] = this.Mesh.GetEdgeCost(segment, false);
				}
				else
				{
					lengths[edge] = this.Mesh.GetEdgeLength(segment);
				}
			}
			double limit;
			if (!force)
			{
				limit = VectorMath.Min(lengths);
				if (this.MetricMode.IsAnisotropic())
				{
					limit *= 0.5;
				}
				else
				{
					limit *= 0.25;
				}
			}
			else
			{
				limit = 0.0;
			}
			uint longest = uint.MaxValue;
			for (uint edge = 0u; edge < edgeCount; edge += 1u)
			{
				segment = new Segment2();
				TetraElement.NodesTangentialIndex(edge, start, (PixelGrid)this.Mesh.Adjacency, 0u, segment.GetIndices());
				if (lengths[edge] > limit && !this.Mesh.IsNodeFlagged(segment))
				{
					// The bar rises to each accepted length, so the strictly longest edge wins and
					// the first of equal ones is kept: lengths 1, 2, 3, 3, 1.5, 1 pick edge 2.
					limit = lengths[edge];
					longest = edge;
				}
			}
			if (force || longest != uint.MaxValue)
			{
				targets.Add(new Tuple<uint, uint>(element, longest));
			}
		}
		this.ProjectEdgeList(targets, ref budget, created);
		this.RemoveFrozen(candidates);
	}

	/// <summary>
	/// Inserts one node per queued target, at the edge point or, for edge uint.MaxValue, at the
	/// element centre, while budget lasts. Each accepted node is appended to created, costs one
	/// unit of budget and is applied to TransformCache; rejected ones are removed.
	/// </summary>
	public void ProjectEdgeList(List<Tuple<uint, uint>> targets, ref uint budget, UIntVector created)
	{
		DomainGraph.CounterList marks = this.Mesh.GetMarks();
		double[] weights = new double[] { 0.25, 0.25, 0.25 };
		Segment2 segment = new Segment2();
		double[] point = new double[3];
		Sample sample = new Sample();
		Sample located = new Sample();
		bool connected = false;
		if (targets.Count == 0)
		{
			return;
		}
		if (this.IsCancelled())
		{
			return;
		}
		uint stamp = marks.NextIndex();
		this.Mesh.Phase = 2u;
		foreach (Tuple<uint, uint> target in targets)
		{
			// Running out of budget stops the whole list.
			if (budget == 0u)
			{
				return;
			}
			uint element = target.Item1;
			uint edge = target.Item2;
			if (marks[element] < stamp)
			{
				TetraElement tetra = this.Mesh.GetNeighborSet(element);
				bool valid = true;
				if (edge != uint.MaxValue)
				{
					tetra.NodesTangentialIndex(edge, segment);
					if (this.MetricMode.IsAnisotropic())
					{
						valid = this.Mesh.TryEvaluateEdge(segment, point, sample);
					}
					else
					{
						this.Mesh.ComputeEdgeVector(segment, point);
						sample.Assign(0.0);
					}
					// workEdgesA gets the elements around the edge; for a centre insertion it
					// holds the element alone.
					this.Mesh.ComputeEdge(segment, this.workEdgesA, ref connected, element);
				}
				else
				{
					MeshHelpers.ComputeAverageFieldForEntity((Geometry2)this.Mesh.GetPoints(), tetra, point);
					if (this.MetricMode.IsAnisotropic())
					{
						valid = this.Mesh.GetValues().TryBlend(weights, tetra.GetIndex(0u), tetra.GetIndex(1u), tetra.GetIndex(2u), tetra.GetIndex(3u), sample);
					}
					this.workEdgesA.Clear();
					this.workEdgesA.Append(element);
				}
				if (valid && !this.AnyNodeMasked(this.workEdgesA))
				{
					if (this.useExtraTerm && this.Mesh.TryLocate(point, located))
					{
						sample.Assign(located);
					}
					uint node = this.Mesh.LocatePoint(point, sample);
					// A failed placement ends the whole list, not just this target.
					if (node == uint.MaxValue)
					{
						return;
					}
					if (this.Mesh.TryAcceptPathWithTarget(node, this.workEdgesA, this.candidateBufferA, 1E-12))
					{
						budget -= 1u;
						created.Append(node);
						this.candidateBufferB.Clear();
						this.Mesh.CheckCompatible(this.workEdgesA, this.candidateBufferB);
						this.TransformCache.OnFinished(node);
						this.TransformCache.Apply(this.candidateBufferA, this.candidateBufferB);
					}
					else
					{
						this.Mesh.RemoveNode(node);
					}
				}
			}
		}
	}

	/// <summary>
	/// Queues centre insertions in each face neighbour of the candidates that is unmasked, scores
	/// at least threshold and shares a face that is not flagged. A neighbour shared by several
	/// candidates is queued once per candidate, and ProjectEdgeList skips it once its mark reaches
	/// the stamp.
	/// </summary>
	public void RelaxEdges(UIntVector candidates, double threshold, ref uint budget, UIntVector created)
	{
		List<Tuple<uint, uint>> targets = new List<Tuple<uint, uint>>();
		Triangle4 face = new Triangle4();
		uint start = 0u;
		uint order = 0u;
		uint faceCount = Convert.ToUInt32(NodeLimits.NBR_NODES);
		if (budget == 0u)
		{
			return;
		}
		if (this.IsCancelled())
		{
			return;
		}
		for (uint index = candidates.GetBaseOffset(); index != candidates.GetEndOffset(); index += 1u)
		{
			uint element = candidates.GetValueAt(index);
			this.Mesh.GetNodeRange(element, ref start, ref order);
			for (uint faceIndex = 0u; faceIndex < faceCount; faceIndex += 1u, order += 1u)
			{
				uint neighbour = this.Mesh.AdjacencyOrder.GetValueAt(order);
				if (neighbour != uint.MaxValue && (neighbour >= Convert.ToUInt32(this.nodeMask.Count) || !this.nodeMask[Convert.ToInt32(neighbour)]) && !(this.Mesh.GetScore(neighbour) < threshold))
				{
					TetraElement.NodeIndicesFromNodeIndices(faceIndex, start, this.Mesh.Adjacency, 0u, face.GetIndices());
					if (!this.Mesh.IsNodeFlagged(face))
					{
						targets.Add(new Tuple<uint, uint>(neighbour, uint.MaxValue));
					}
				}
			}
		}
		this.ProjectEdgeList(targets, ref budget, created);
		this.RemoveFrozen(candidates);
	}

	/// <summary>
	/// Only called with true, when traceEnabled is set; the false branch restores the neutral
	/// settings the constructor also gives WeightTable.
	/// </summary>
	public void ConfigureWeights(bool enable, double reference)
	{
		if (enable)
		{
			this.WeightTable.Initialize(0.9, 4u);
			this.BoundsTracker.SetExponents(reference, 2.5 * reference);
			this.DampingModel.Reset(0.4);
			return;
		}
		this.WeightTable.Initialize(1.0, 0u);
		this.BoundsTracker.SetExponents(0.0, 0.0);
		this.DampingModel.Reset(1.0);
	}

	/// <summary>
	/// The product of table ratio, bound scale and damping scale is the level below which
	/// TryApplyPatch still asks for a shell replacement.
	/// </summary>
	public double ComputeWeight(uint count)
	{
		return this.WeightTable.GetRatio(count) * (this.BoundsTracker.GetScale() * this.DampingModel.GetScale());
	}

	/// <summary>
	/// Keeps, in order, only entries scoring below threshold: scores 0.001, 0.5, 0.0005 with
	/// threshold 0.0015 keep the first and third.
	/// </summary>
	public void FilterByThreshold(double threshold, UIntVector candidates)
	{
		uint kept = candidates.GetBaseOffset();
		for (uint index = kept; index < candidates.GetEndOffset(); index += 1u)
		{
			if (this.Mesh.GetScore(candidates.GetValueAt(index)) < threshold)
			{
				candidates.SetAt(kept, candidates.GetValueAt(index));
				kept += 1u;
			}
		}
		candidates.Resize(kept - candidates.GetBaseOffset());
	}

	/// <summary>
	/// Uses the current stamp without advancing it, so it drops entries stamped during the sweep
	/// that last called NextIndex.
	/// </summary>
	public void RemoveFrozen(UIntVector candidates)
	{
		DomainGraph.CounterList marks = this.Mesh.GetMarks();
		uint stamp = marks.GetIndex();
		uint kept = candidates.GetBaseOffset();
		for (uint index = kept; index < candidates.GetEndOffset(); index += 1u)
		{
			if (marks.GetValueAt(candidates.GetValueAt(index)) < stamp)
			{
				candidates.SetAt(kept, candidates.GetValueAt(index));
				kept += 1u;
			}
		}
		candidates.Resize(kept - candidates.GetBaseOffset());
	}

	/// <summary>
	/// Keeps, in order, only candidates whose four adjacency entries are all flagged; every other
	/// candidate is dropped.
	/// </summary>
	public void RemoveFixedNodes(UIntVector candidates)
	{
		uint nodeCount = Convert.ToUInt32(NodeLimits.NBR_NODES);
		uint kept = candidates.GetBaseOffset();
		for (uint index = kept; index < candidates.GetEndOffset(); index += 1u)
		{
			uint start = this.Mesh.GetAdjacencyStart(candidates.GetValueAt(index));
			if (this.Mesh.AllFlagged(start, start + nodeCount, (PixelGrid)this.Mesh.Adjacency))
			{
				candidates.SetAt(kept, candidates.GetValueAt(index));
				kept += 1u;
			}
		}
		candidates.Resize(kept - candidates.GetBaseOffset());
	}

	/// <summary>
	/// Resizes mask to GetAdjacencyCount entries of false, copies the overlapping prefix of
	/// previousNodeMask, then applies the rule below to each entry.
	/// </summary>
	public void RebuildNodeMask(List<bool> mask)
	{
		uint count = this.Mesh.GetAdjacencyCount();
		mask.Clear();
		mask.Capacity = Convert.ToInt32(this.Mesh.GetAdjacencyCapacity());
		for (int index = mask.Count; index < count; index++)
		{
			mask.Add(false);
		}
		if (this.previousNodeMask != null)
		{
			ArrayFiller.Copy(0, Math.Min(this.previousNodeMask.Count, mask.Count), this.previousNodeMask, 0, mask);
		}
		for (uint node = 0u; node < count; node += 1u)
		{
			// Ids that TryGetNode rejects become false, inactive ones become true, and active ones
			// keep the value copied from previousNodeMask.
			mask[Convert.ToInt32(node)] = (this.Mesh.TryGetNode(node) && (!this.Mesh.IsActiveNode(node) || mask[Convert.ToInt32(node)]));
		}
	}

	/// <summary>
	/// Rebuilds nodeMask first, since the points of masked entries are what mark boundaryMask here.
	/// </summary>
	public void RebuildBoundaryMask()
	{
		uint count = this.Mesh.GetAdjacencyCount();
		uint position = 0u;
		uint boundaries = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
		this.RebuildNodeMask(this.nodeMask);
		this.boundaryMask.Clear();
		for (int index = this.boundaryMask.Count; index < this.Mesh.GetPointCount(); index++)
		{
			this.boundaryMask.Add(false);
		}
		if (this.initialBoundaryMask != null)
		{
			ArrayFiller.Copy(0, Math.Min(this.initialBoundaryMask.Count, this.boundaryMask.Count), this.initialBoundaryMask, 0, this.boundaryMask);
		}
		for (uint node = 0u; node < count; node += 1u)
		{
			if (this.nodeMask[Convert.ToInt32(node)] && this.Mesh.TryGetNode(node, ref position))
			{
				for (uint index = 0u; index < boundaries; index += 1u, position += 1u)
				{
					// Each masked entry marks the NBR_BOUNDARIES point ids stored from its
					// position in Adjacency.
					this.boundaryMask[Convert.ToInt32(this.Mesh.Adjacency.GetValueAt(position))] = true;
				}
			}
		}
		this.Mesh.GetForwardIndex().MarkIn(this.boundaryMask);
	}

	/// <summary>
	/// Resizes boundaryMask to the current point count, dropping tail entries or adding false ones,
	/// then marks the given ids; an id at or beyond the point count would throw.
	/// </summary>
	public void MarkBoundaries(UIntVector nodes)
	{
		for (int index = this.boundaryMask.Count - 1; index >= this.Mesh.GetPointCount(); index--)
		{
			this.boundaryMask.RemoveAt(index);
		}
		for (int index = this.boundaryMask.Count; index < this.Mesh.GetPointCount(); index++)
		{
			this.boundaryMask.Add(false);
		}
		for (uint index = nodes.GetBaseOffset(); index != nodes.GetEndOffset(); index += 1u)
		{
			this.boundaryMask[Convert.ToInt32(nodes.GetValueAt(index))] = true;
		}
	}

	/// <summary>
	/// Same resizing as MarkBoundaries, then unmarks the given ids.
	/// </summary>
	public void ClearBoundaries(UIntVector nodes)
	{
		for (int index = this.boundaryMask.Count - 1; index >= this.Mesh.GetPointCount(); index--)
		{
			this.boundaryMask.RemoveAt(index);
		}
		for (int index = this.boundaryMask.Count; index < this.Mesh.GetPointCount(); index++)
		{
			this.boundaryMask.Insert(index, false);
		}
		for (uint index = nodes.GetBaseOffset(); index != nodes.GetEndOffset(); index += 1u)
		{
			this.boundaryMask[Convert.ToInt32(nodes.GetValueAt(index))] = false;
		}
	}

	public bool IsCancelled()
	{
		return this.ProgressHost.CheckInterrupted();
	}

	/// <summary>
	/// NBR_NODES serves as the per-element face and adjacency-entry count in ComputeEdgeScore,
	/// RelaxEdges and RemoveFixedNodes.
	/// </summary>
	public enum NodeLimits
	{
		NBR_NODES = 4,
		NBR_BOUNDARIES = 4,
		NBR_EDGES = 6,
		Dimension = 3
	}
}
