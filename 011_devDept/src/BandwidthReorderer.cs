/*
 * Reorders the vertices of a graph to shrink the bandwidth of its adjacency, using the reverse
 * Cuthill–McKee scheme. Reorder moves the offsets up by one so the helpers can read them 1-based.
 * Execute then walks each connected component: FindNode picks a starting node far across it, and
 * NumberComponent numbers it breadth-first and reverses the block. The helpers share a mask array,
 * where 1 means not yet numbered, and fill perm one component after another from a running offset.
 * Reorder shifts the offsets back and returns a map from old vertex to new position.
 */
using System;

internal sealed class BandwidthReorderer
{
	/// <summary>
	/// Set by Reorder(CompressedGraph) and read by every helper, so the helpers always work on the
	/// graph of the current call.
	/// </summary>
	private CompressedGraph graph;

	public BandwidthReorderer()
	{
	}

	public int[] Reorder(ContourData contour)
	{
		// The graph is built only after the vertices have been numbered from 0 in order.
		contour.Renumber();
		return Reorder(new CompressedGraph(contour));
	}

	public int[] Reorder(CompressedGraph compressedGraph)
	{
		this.graph = compressedGraph;
		// Measured before the offsets are touched, so it is the bandwidth of the incoming
		// numbering, logged against the final one.
		int initialBandwidth = compressedGraph.GetBandwidth();
		int[] xadj = compressedGraph.GetOffsets();
		// With shiftDown: true every offset grows by one. The helpers read edges as adjncy[j - 1],
		// and LevelsetGeneration marks a node by negating its offset, which an offset of 0 could
		// not show.
		FixVerticesShift(xadj, shiftDown: true);
		int[] perm = Execute();
		// perm maps new position to old vertex. Its inverse maps old vertex to new position, and
		// it is both the input to the bandwidth measure and the result.
		int[] inversePerm = InvertPermutation(perm);
		int finalBandwidth = ComputeBandwidth(perm, inversePerm);
		if (MessageQueue.IsEnabled())
		{
			MessageQueue.GetInstance().AddEntry(string.Format(StringResources.GetString(923197321), initialBandwidth, finalBandwidth));
		}
		// Puts the offsets back to their incoming values; this must come after ComputeBandwidth,
		// which still reads them 1-based.
		FixVerticesShift(xadj, shiftDown: false);
		return inversePerm;
	}

	private int[] Execute()
	{
		int nodeCount = graph.NodeCount;
		int[] perm = new int[nodeCount];
		int componentSize = 0;
		int levelCount = 0;
		int[] levelStarts = new int[nodeCount + 1];
		int[] mask = new int[nodeCount];
		for (int i = 0; i < nodeCount; i++)
		{
			mask[i] = 1;
		}
		// 1-based slot where the next component starts; each component is written from
		// perm[position - 1] on.
		int position = 1;
		for (int i = 0; i < nodeCount; i++)
		{
			// A vertex still at 1 belongs to a component not yet numbered; NumberComponent sets
			// mask to 0 for every vertex it places.
			if (mask[i] != 0)
			{
				int root = i;
				FindNode(ref root, mask, ref levelCount, levelStarts, perm, position - 1);
				NumberComponent(root, mask, perm, position - 1, ref componentSize);
				position += componentSize;
				// Once position passes nodeCount every vertex has been placed, so the scan stops
				// early.
				if (nodeCount < position)
				{
					return perm;
				}
			}
		}
		return perm;
	}

	/// <summary>
	/// Cuthill–McKee numbering of the component of root. It walks the component breadth-first,
	/// sorts the newly reached neighbours of each node by ascending degree, and then reverses the
	/// whole block.
	/// </summary>
	private void NumberComponent(int root, int[] mask, int[] perm, int offset, ref int componentSize)
	{
		int[] xadj = graph.GetOffsets();
		int[] adjncy = graph.GetAdjacency();
		int[] degrees = new int[graph.NodeCount];
		LevelsetGeneration(root, mask, degrees, ref componentSize, perm, offset);
		mask[root] = 0;
		// A lone vertex was already put at perm[offset] by LevelsetGeneration.
		if (componentSize <= 1)
		{
			return;
		}
		int levelEnd = 0;
		int lastNumbered = 1;
		// perm serves as the queue: positions levelStart to levelEnd hold the current level, and
		// lastNumbered grows as their unnumbered neighbours are appended; the loop ends after a
		// pass that appends nothing.
		while (levelEnd < lastNumbered)
		{
			int levelStart = levelEnd + 1;
			levelEnd = lastNumbered;
			for (int k = levelStart; k <= levelEnd; k++)
			{
				int node = perm[offset + k - 1];
				int edgeStart = xadj[node];
				int edgeEnd = xadj[node + 1] - 1;
				int firstNew = lastNumbered + 1;
				for (int j = edgeStart; j <= edgeEnd; j++)
				{
					int neighbor = adjncy[j - 1];
					if (mask[neighbor] != 0)
					{
						lastNumbered++;
						mask[neighbor] = 0;
						perm[offset + lastNumbered - 1] = neighbor;
					}
				}
				// Insertion sort of the neighbours just appended, by ascending degrees, with ties
				// kept in place. Degrees 3, 1, 2 end as 1, 2, 3.
				if (lastNumbered > firstNew)
				{
					int next = firstNew;
					while (next < lastNumbered)
					{
						int slot = next;
						next++;
						int current = perm[offset + next - 1];
						for (; firstNew < slot; slot--)
						{
							int previous = perm[offset + slot - 1];
							if (degrees[previous] <= degrees[current])
							{
								break;
							}
							perm[offset + slot] = previous;
						}
						perm[offset + slot] = current;
					}
				}
			}
		}
		ReverseArray(perm, offset, componentSize);
	}

	/// <summary>
	/// Moves root toward the far side of its component. It rebuilds the level structure, each time
	/// from the lowest-degree node of the last level, and stops once the number of levels no longer
	/// grows.
	/// </summary>
	private void FindNode(ref int root, int[] mask, ref int levelCount, int[] levelStarts, int[] perm, int offset)
	{
		int[] xadj = graph.GetOffsets();
		int[] adjncy = graph.GetAdjacency();
		int newLevelCount = 0;
		BuildLevelStructure(ref root, mask, ref levelCount, levelStarts, perm, offset);
		// levelStarts[levelCount] is one past the last position, so this is the number of nodes
		// reached.
		int componentSize = levelStarts[levelCount] - 1;
		// One level means a single node. As many levels as nodes means one node per level, so no
		// other root can give more levels.
		if (levelCount == 1 || levelCount == componentSize)
		{
			return;
		}
		do
		{
			int minDegree = componentSize;
			int lastLevelStart = levelStarts[levelCount - 1];
			root = perm[offset + lastLevelStart - 1];
			if (lastLevelStart < componentSize)
			{
				for (int k = lastLevelStart; k <= componentSize; k++)
				{
					int node = perm[offset + k - 1];
					int degree = 0;
					int edgeStart = xadj[node];
					int edgeEnd = xadj[node + 1] - 1;
					for (int j = edgeStart; j <= edgeEnd; j++)
					{
						int neighbor = adjncy[j - 1];
						if (mask[neighbor] > 0)
						{
							degree++;
						}
					}
					if (degree < minDegree)
					{
						root = node;
						minDegree = degree;
					}
				}
			}
			BuildLevelStructure(ref root, mask, ref newLevelCount, levelStarts, perm, offset);
			// On this break, root and levelStarts already hold the new candidate and its levels.
			if (newLevelCount <= levelCount)
			{
				break;
			}
			levelCount = newLevelCount;
		}
		while (componentSize > levelCount);
	}

	/// <summary>
	/// Breadth-first level build from root. It writes the nodes into perm in level order and the
	/// 1-based start of each level into levelStarts. For root 0 joined to 1 and 2, with 2 joined to
	/// 3, the levels are {0}, {1, 2}, {3} and levelStarts becomes 1, 2, 4, 5.
	/// </summary>
	private void BuildLevelStructure(ref int root, int[] mask, ref int levelCount, int[] levelStarts, int[] perm, int offset)
	{
		int[] xadj = graph.GetOffsets();
		int[] adjncy = graph.GetAdjacency();
		mask[root] = 0;
		perm[offset] = root;
		levelCount = 0;
		int levelEnd = 0;
		int nodeCount = 1;
		do
		{
			int levelStart = levelEnd + 1;
			levelEnd = nodeCount;
			levelCount = levelCount + 1;
			levelStarts[levelCount - 1] = levelStart;
			for (int k = levelStart; k <= levelEnd; k++)
			{
				int node = perm[offset + k - 1];
				int edgeStart = xadj[node];
				int edgeEnd = xadj[node + 1] - 1;
				for (int j = edgeStart; j <= edgeEnd; j++)
				{
					int neighbor = adjncy[j - 1];
					if (mask[neighbor] != 0)
					{
						nodeCount++;
						perm[offset + nodeCount - 1] = neighbor;
						mask[neighbor] = 0;
					}
				}
			}
		}
		while (nodeCount - levelEnd > 0);
		levelStarts[levelCount] = levelEnd + 1;
		// The walk used mask as its visited mark; setting it back to 1 leaves the component
		// unnumbered for the next build or for NumberComponent.
		for (int k = 0; k < nodeCount; k++)
		{
			mask[perm[offset + k]] = 1;
		}
	}

	/// <summary>
	/// Adds one to each entry when shiftDown is true and subtracts one otherwise; Reorder passes
	/// the offsets array here.
	/// </summary>
	private void FixVerticesShift(int[] adjncy, bool shiftDown)
	{
		int num = adjncy.Length;
		if (shiftDown)
		{
			for (int i = 0; i < num; i++)
			{
				adjncy[i]++;
			}
			return;
		}
		for (int j = 0; j < num; j++)
		{
			adjncy[j]--;
		}
	}

	/// <summary>
	/// Collects the component of root in breadth-first order and stores each node's count of
	/// unnumbered neighbours in degrees. It marks visited nodes by negating their offset, leaving
	/// mask untouched.
	/// </summary>
	private void LevelsetGeneration(int root, int[] mask, int[] degrees, ref int componentSize, int[] perm, int offset)
	{
		int[] xadj = graph.GetOffsets();
		int[] adjncy = graph.GetAdjacency();
		int remaining = 1;
		perm[offset] = root;
		xadj[root] = -xadj[root];
		int levelEnd = 0;
		componentSize = 1;
		while (remaining > 0)
		{
			int levelStart = levelEnd + 1;
			levelEnd = componentSize;
			for (int k = levelStart; k <= levelEnd; k++)
			{
				int node = perm[offset + k - 1];
				// node is already marked, so its own offset is negative; the next node's may or
				// may not be, hence Math.Abs.
				int edgeStart = -xadj[node];
				int edgeEnd = Math.Abs(xadj[node + 1]) - 1;
				int degree = 0;
				for (int j = edgeStart; j <= edgeEnd; j++)
				{
					int neighbor = adjncy[j - 1];
					if (mask[neighbor] != 0)
					{
						degree++;
						// A non-negative offset means the neighbour is not yet in the component.
						if (0 <= xadj[neighbor])
						{
							xadj[neighbor] = -xadj[neighbor];
							componentSize = componentSize + 1;
							perm[offset + componentSize - 1] = neighbor;
						}
					}
				}
				degrees[node] = degree;
			}
			remaining = componentSize - levelEnd;
		}
		// Undoes every negation so the offsets are valid again for the caller.
		for (int k = 0; k < componentSize; k++)
		{
			int node = perm[offset + k];
			xadj[node] = -xadj[node];
		}
	}

	/// <summary>
	/// For each new position i, takes the largest gaps to its neighbours' new positions below
	/// (lower) and above (upper). A single edge between positions 2 and 5 gives 3 + 1 + 3 = 7.
	/// </summary>
	private int ComputeBandwidth(int[] perm, int[] inversePerm)
	{
		int[] xadj = graph.GetOffsets();
		int[] adjncy = graph.GetAdjacency();
		int lower = 0;
		int upper = 0;
		int nodeCount = graph.NodeCount;
		for (int i = 0; i < nodeCount; i++)
		{
			for (int j = xadj[perm[i]]; j < xadj[perm[i] + 1]; j++)
			{
				int position = inversePerm[adjncy[j - 1]];
				lower = Math.Max(lower, i - position);
				upper = Math.Max(upper, position - i);
			}
		}
		return lower + 1 + upper;
	}

	private int[] InvertPermutation(int[] perm)
	{
		int nodeCount = graph.NodeCount;
		int[] inverse = new int[nodeCount];
		for (int i = 0; i < nodeCount; i++)
		{
			inverse[perm[i]] = i;
		}
		return inverse;
	}

	private void ReverseArray(int[] perm, int offset, int length)
	{
		for (int i = 0; i < length / 2; i++)
		{
			int num = perm[offset + i];
			perm[offset + i] = perm[offset + length - 1 - i];
			perm[offset + length - 1 - i] = num;
		}
	}
}
