/*
 * Tries to replace a node with one of its neighbors in a grid whose rows each hold NBR_BOUNDARIES
 * ids, and keeps the change only if it scores above a small floor. TryRefine gathers the candidate
 * ids, and TryRefineCandidates tries them in CostOrder order. Each trial copies the source grid,
 * rewrites or drops rows in ApplyConstraints and scores the result in ComputeEvaluation. The
 * accepted grid and its scores go to context.TryReassign. The scratch buffers and the candidates
 * list are instance fields reused across calls, so calls on one instance must not overlap.
 */
using System;
using devDept.Eyeshot.v2025;
using System.Collections.Generic;

internal sealed class ToolpathOptimizer
{
	public enum Limits
	{
		Dimension = 3
	}

	protected MeshBuilder2 context;

	protected MetricMode model;

	protected SolverBase2 scorer;

	public List<Tuple<double, uint>> candidates = new List<Tuple<double, uint>>();

	protected UIntVector bufferA = new UIntVector();

	protected UIntVector bufferB = new UIntVector();

	protected PixelGrid scratchA = new PixelGrid();

	protected PixelGrid scratchB = new PixelGrid();

	protected PixelGrid scratchC = new PixelGrid();

	protected IDoubleVector markersA = new IDoubleVector();

	protected IDoubleVector markersB = new IDoubleVector();

	public ToolpathOptimizer(MeshBuilder2 context, MetricMode model, SolverBase2 scorer)
	{
		this.context = context;
		this.model = model;
		this.scorer = scorer;
		// A capacity of 32 is preallocated for the candidate list and for each scratch buffer; the
		// grids get NBR_BOUNDARIES columns.
		candidates.Capacity = 32;
		bufferA.Reserve(32u, 1u);
		bufferB.Reserve(32u, 1u);
		scratchA.CanExpandInPlace(Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES), 32u, 1u);
		scratchB.CanExpandInPlace(Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES), 32u, 1u);
		scratchC.CanExpandInPlace(Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES), 32u, 1u);
		markersA.Reserve(32u, 1u);
		markersB.Reserve(32u, 1u);
	}

	public bool TryRefine(uint node, uint first, uint second, UIntVector neighbors, double threshold, PixelGrid source, PixelGrid target, IDoubleVector scores, ref double score)
	{
		// On failure the outputs are cleared again, so the caller gets an empty target, empty
		// scores and a score of 0.
		target.Clear();
		scores.Clear();
		score = 0.0;
		scorer.Prepare(source);
		if (HasImprovement(node, first, second, neighbors, threshold, source, target, scores, ref score))
		{
			return true;
		}
		target.Clear();
		scores.Clear();
		score = 0.0;
		return false;
	}

	public bool HasImprovement(uint node, uint first, uint second, UIntVector neighbors, double threshold, PixelGrid source, PixelGrid target, IDoubleVector scores, ref double score)
	{
		target.Clear();
		scores.Clear();
		score = 0.0;
		if (!target.AssignAndResize(source))
		{
			return false;
		}
		ApplyConstraints(node, first, second, target);
		ComputeEvaluation(node, first, second, neighbors, source, target, threshold, scores, ref score);
		// A score must exceed 1e-12 to count as an improvement.
		return score > 1E-12;
	}

	public void ComputeEvaluation(uint node, uint first, uint second, UIntVector neighbors, PixelGrid source, PixelGrid target, double threshold, IDoubleVector scores, ref double score)
	{
		// distance starts at 1.0 and can only be lowered by ClampDistance. If FillScoresUntil
		// fails, score stays 0, which HasImprovement rejects.
		double distance = 1.0;
		score = 0.0;
		if (context.FillScoresUntil(target, scores, threshold))
		{
			double maxScore = VectorMath.Max(scores);
			// Distance clamping applies only to a metric model and a grid with at least
			// Limits.Dimension = 3 rows.
			if (target.GetHeight() >= Convert.ToUInt32(Limits.Dimension) && model.IsMetric())
			{
				ClampDistance(node, first, second, neighbors, source, ref distance);
			}
			score = model.Combine(distance, maxScore);
			score *= scorer.Evaluate(target);
		}
	}

	public void ClampDistance(uint node, uint first, uint second, UIntVector neighbors, PixelGrid grid, ref double distance)
	{
		bufferB.Clear();
		bufferB.TryCopyFrom(neighbors);
		// When first equals second, the boundary nodes of first found in the grid are appended
		// after the copied neighbors. The appended tail is sorted, MergeUnique combines it with
		// the front part, and the buffer is cut to the length MergeUnique returns.
		if (first == second)
		{
			uint length = neighbors.GetLength();
			MeshHelpers.CollectBoundaryNodes(grid, bufferB, first);
			ArrayFiller.Sort(bufferB.GetBaseOffset() + length, bufferB.GetEndOffset(), bufferB);
			uint end = MeshUtilities2.MergeUnique(bufferB.GetBaseOffset(), bufferB.GetBaseOffset() + length, bufferB, bufferB.GetBaseOffset() + length, bufferB.GetEndOffset(), bufferB);
			bufferB.Resize(end - bufferB.GetBaseOffset());
		}
		// distance becomes the smallest metric measure from second to any listed node other than
		// node, first and second, and it never rises above its incoming value.
		for (uint i = bufferB.GetBaseOffset(); i != bufferB.GetEndOffset(); i++)
		{
			if (bufferB.GetValueAt(i) != node && bufferB.GetValueAt(i) != first && bufferB.GetValueAt(i) != second)
			{
				double val = model.Measure(new Segment2(second, bufferB.GetValueAt(i)), true);
				distance = Math.Min(distance, val);
			}
		}
		// bufferB is cleared so that no ids carry over into the next call.
		bufferB.Clear();
	}

	public void ApplyConstraints(uint node, uint first, uint second, PixelGrid grid)
	{
		uint rows = grid.GetHeight();
		uint pitch = grid.GetPitch();
		uint rowStart = grid.GetBaseOffset();
		uint rowEnd = rowStart;
		uint writePos = rowStart;
		uint kept = 0u;
		uint width = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
		// Rows that hold both node and first are dropped, and in the remaining rows node is
		// replaced by second. For example, rows [node,a,b,c], [node,first,b,c] and [x,y,z,w] keep
		// rows 0 and 2: row 0 becomes [second,a,b,c] and row 2 moves up to slot 1.
		if (first == second)
		{
			for (uint row = 0u; row < rows; row++)
			{
				rowStart = rowEnd;
				rowEnd += pitch;
				uint posNode = (uint)ArrayFiller.Find(grid, (int)rowStart, (int)rowEnd, node);
				uint posFirst = (uint)ArrayFiller.Find(grid, (int)rowStart, (int)rowEnd, first);
				if (posNode == rowEnd || posFirst == rowEnd)
				{
					if (posNode != rowEnd)
					{
						grid.SetAt(posNode, second);
					}
					// Surviving rows are compacted toward the front, and a copy is needed only
					// after some row has been dropped, which is when kept < row.
					if (kept < row)
					{
						VectorKernels.CopyStrided(rowStart, grid, writePos, grid, width);
					}
					writePos += width;
					kept++;
				}
			}
		}
		else
		{
			for (uint row = 0u; row < rows; row++)
			{
				rowStart = rowEnd;
				rowEnd += pitch;
				uint posNode = (uint)ArrayFiller.Find(grid, (int)rowStart, (int)rowEnd, node);
				uint posFirst = (uint)ArrayFiller.Find(grid, (int)rowStart, (int)rowEnd, first);
				uint posSecond = (uint)ArrayFiller.Find(grid, (int)rowStart, (int)rowEnd, second);
				// With three distinct ids, a row survives only if it holds at most one of node,
				// first and second. In a surviving row, node is replaced by second, or first is
				// replaced if node is absent.
				if ((posNode == rowEnd || posFirst == rowEnd) && (posNode == rowEnd || posSecond == rowEnd) && (posFirst == rowEnd || posSecond == rowEnd))
				{
					if (posNode != rowEnd)
					{
						grid.SetAt(posNode, second);
					}
					else if (posFirst != rowEnd)
					{
						grid.SetAt(posFirst, second);
					}
					if (kept < row)
					{
						VectorKernels.CopyStrided(rowStart, grid, writePos, grid, width);
					}
					writePos += width;
					kept++;
				}
			}
		}
		// The grid is shrunk to the kept rows, each NBR_BOUNDARIES wide.
		grid.Resize(width, kept);
	}

	public bool TryRefine(uint node, UIntVector neighbors, uint maxCandidates, double threshold, UIntVector result)
	{
		double score = 1E-12;
		uint candidate = 0u;
		result.Clear();
		// With no neighbors, the node's label is cleared and the call succeeds; a zero candidate
		// limit makes the call fail instead.
		if (neighbors.IsEmpty())
		{
			context.ClearLabel(node);
			return true;
		}
		if (maxCandidates == 0)
		{
			return false;
		}
		scratchA.Clear();
		context.CheckCompatible(neighbors, scratchA);
		bufferA.Clear();
		// The candidates are every id in the compatible grid except node itself, sorted and
		// deduplicated.
		ArrayFiller.CopyExcept(scratchA.GetBaseOffset(), scratchA.GetEndOffset(), scratchA, bufferA, node);
		ArrayFiller.Sort(bufferA.GetBaseOffset(), bufferA.GetEndOffset(), bufferA);
		bufferA.Resize(ArrayFiller.Unique(bufferA.GetBaseOffset(), bufferA.GetEndOffset(), bufferA) - bufferA.GetBaseOffset());
		// bestScore starts at 1e-12, so a candidate must score above that floor. TryReassign runs
		// only when TryRefineCandidates succeeds.
		return TryRefineCandidates(node, bufferA, maxCandidates, threshold, scratchA, scratchB, markersA, ref score, ref candidate) && context.TryReassign(neighbors, scratchB, markersA, result);
	}

	public bool TryRefineCandidates(uint node, UIntVector neighbors, uint maxCandidates, double threshold, PixelGrid source, PixelGrid best, IDoubleVector bestScores, ref double bestScore, ref uint bestCandidate)
	{
		Context2 points = context.GetPoints();
		bool useMetric = model.IsMetric();
		double distance = 0.0;
		double score = 0.0;
		best.Clear();
		bestScores.Clear();
		bestCandidate = uint.MaxValue;
		// An empty source succeeds at once, with best left empty and bestCandidate left at
		// uint.MaxValue.
		if (source.IsEmpty())
		{
			return true;
		}
		if (maxCandidates == 0)
		{
			return false;
		}
		scorer.Prepare(source);
		candidates.Clear();
		for (uint i = neighbors.GetBaseOffset(); i != neighbors.GetEndOffset(); i++)
		{
			uint value = neighbors.GetValueAt(i);
			if (useMetric)
			{
				distance = model.Measure(new Segment2(node, value), false);
			}
			else
			{
				value = neighbors.GetValueAt(i);
				distance = Segment2.Measure((Geometry2)points, node, value);
			}
			value = neighbors.GetValueAt(i);
			// Each candidate is paired with its distance from node, measured by the model when it
			// is metric and otherwise on the context's points.
			candidates.Add(new Tuple<double, uint>(distance, value));
		}
		candidates.Sort(new CostOrder());
		// At most maxCandidates of the sorted candidates are tried, and the first one that beats
		// bestScore is taken. bestCandidate holds the last candidate tried, even when none is
		// accepted.
		uint count = Math.Min((uint)candidates.Count, maxCandidates);
		for (uint j = 0u; j < count; j++)
		{
			distance = candidates[(int)j].Item1;
			bestCandidate = candidates[(int)j].Item2;
			// The candidate is passed as both first and second, so ApplyConstraints takes its
			// first == second branch.
			if (HasImprovement(node, bestCandidate, bestCandidate, neighbors, threshold, source, scratchC, markersB, ref score) && score > bestScore)
			{
				bestScore = score;
				best.IsContainedIn(scratchC);
				bestScores.AppendFrom(markersB);
				break;
			}
		}
		candidates.Clear();
		scratchC.Clear();
		markersB.Clear();
		// The method reports success only when a grid was accepted into best.
		return !best.IsEmpty();
	}
}
