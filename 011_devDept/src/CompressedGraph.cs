using System;

/// <summary>
/// Compressed row storage: the neighbours of row i are adjacency[offsets[i]] up to, but not
/// including, offsets[i + 1].
/// </summary>
internal sealed class CompressedGraph
{
	private int entryCount;

	private int[] offsets;

	private int[] adjacency;

	public readonly int NodeCount;

	/// <summary>
	/// Offsets must exist before the fill, and sorting runs last.
	/// </summary>
	public CompressedGraph(ContourData aMesh)
	{
		NodeCount = aMesh.Vertices.Count;
		offsets = CountRowOffsets(aMesh);
		entryCount = offsets[NodeCount];
		adjacency = FillAdjacency(aMesh, offsets);
		SortAdjacency();
	}

	/// <summary>
	/// Keeps the given arrays without copying them. aRows must start at 0, and aCols must hold at
	/// least aRows[NodeCount] entries.
	/// </summary>
	public CompressedGraph(int[] aRows, int[] aCols)
	{
		NodeCount = aRows.Length - 1;
		entryCount = aRows[NodeCount];
		offsets = aRows;
		adjacency = aCols;
		if (aRows[0] != 0)
		{
			throw new ArgumentException(StringResources.GetString(923197365), StringResources.GetString(923197332));
		}
		if (aCols.Length < entryCount)
		{
			throw new ArgumentException();
		}
	}

	public int[] GetOffsets()
	{
		return offsets;
	}

	public int[] GetAdjacency()
	{
		return adjacency;
	}

	/// <summary>
	/// Widest reach below the diagonal, plus 1, plus widest reach above it. For example, row 2 with
	/// neighbours 0 and 5 gives 2 + 1 + 3 = 6.
	/// </summary>
	public int GetBandwidth()
	{
		int num = 0;
		int num2 = 0;
		for (int i = 0; i < NodeCount; i++)
		{
			for (int j = offsets[i]; j < offsets[i + 1]; j++)
			{
				int num3 = adjacency[j];
				num = Math.Max(num, i - num3);
				num2 = Math.Max(num2, num3 - i);
			}
		}
		return num + 1 + num2;
	}

	private int[] CountRowOffsets(ContourData aMesh)
	{
		int nodeCount = NodeCount;
		int[] array = new int[nodeCount + 1];
		for (int i = 0; i < nodeCount; i++)
		{
			// Each row starts with one slot for the node itself.
			array[i] = 1;
		}
		foreach (GraphNode2 node in aMesh.Cells)
		{
			int level = node.level;
			int first = node.elements[0].Id;
			int second = node.elements[1].Id;
			int third = node.elements[2].Id;
			int num = node.links[2].Cell.level;
			// An edge is counted when the neighbour's level is negative or above this node's
			// level. It then adds one slot at each endpoint.
			if (num < 0 || level < num)
			{
				array[first]++;
				array[second]++;
			}
			num = node.links[0].Cell.level;
			if (num < 0 || level < num)
			{
				array[second]++;
				array[third]++;
			}
			num = node.links[1].Cell.level;
			if (num < 0 || level < num)
			{
				array[third]++;
				array[first]++;
			}
		}
		// Shifting the counts right and then summing turns counts [2,3,2] into offsets [0,2,5,7].
		for (int num2 = nodeCount; num2 > 0; num2--)
		{
			array[num2] = array[num2 - 1];
		}
		array[0] = 0;
		for (int j = 1; j <= nodeCount; j++)
		{
			array[j] = array[j - 1] + array[j];
		}
		return array;
	}

	private int[] FillAdjacency(ContourData aMesh, int[] aRows)
	{
		int nodeCount = NodeCount;
		int[] array = new int[nodeCount];
		Array.Copy(aRows, array, nodeCount);
		int[] array2 = new int[aRows[nodeCount]];
		for (int i = 0; i < nodeCount; i++)
		{
			// The node itself always fills the first slot of its row. Per-row cursors then append
			// neighbours.
			array2[array[i]] = i;
			array[i]++;
		}
		foreach (GraphNode2 node in aMesh.Cells)
		{
			int level = node.level;
			int first = node.elements[0].Id;
			int second = node.elements[1].Id;
			int third = node.elements[2].Id;
			int num = node.links[2].Cell.level;
			// This test must match the one in CountRowOffsets, or the rows overflow into each
			// other.
			if (num < 0 || level < num)
			{
				array2[array[first]++] = second;
				array2[array[second]++] = first;
			}
			num = node.links[0].Cell.level;
			if (num < 0 || level < num)
			{
				array2[array[second]++] = third;
				array2[array[third]++] = second;
			}
			num = node.links[1].Cell.level;
			if (num < 0 || level < num)
			{
				array2[array[first]++] = third;
				array2[array[third]++] = first;
			}
		}
		return array2;
	}

	public void SortAdjacency()
	{
		int nodeCount = NodeCount;
		int[] array = adjacency;
		for (int i = 0; i < nodeCount; i++)
		{
			int num = offsets[i];
			int num2 = offsets[i + 1];
			Array.Sort(array, num, num2 - num);
		}
	}
}
