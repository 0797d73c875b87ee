/*
 * Stores an undirected vertex graph in compressed rows: row i's neighbours lie in adjacency from
 * offsets[i] up to offsets[i + 1]. The mesh constructor counts entries per vertex, fills them
 * using the same edge tests, then sorts each row; the other constructor wraps arrays it is given.
 * GetOffsets and GetAdjacency return the stored arrays themselves, so changes made through them
 * alter the graph.
 */
using System;

internal sealed class CompressedGraph
{
	private int entryCount;

	private int[] offsets;

	private int[] adjacency;

	public readonly int NodeCount;

	public CompressedGraph(ContourData aMesh)
	{
		NodeCount = aMesh.Vertices.Count;
		offsets = CountRowOffsets(aMesh);
		entryCount = offsets[NodeCount];
		adjacency = FillAdjacency(aMesh, offsets);
		SortAdjacency();
	}

	/// <summary>
	/// Uses the arrays as given, without copying or sorting them; aRows needs NodeCount + 1 entries
	/// starting at 0, and aCols at least aRows[NodeCount] entries.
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
	/// Sum of the largest distance to a lower neighbour, one, and the largest distance to a higher
	/// neighbour: row 2 with neighbours 0 and 5 gives 2 + 1 + 3 = 6.
	/// </summary>
	public int GetBandwidth()
	{
		int belowReach = 0;
		int aboveReach = 0;
		for (int i = 0; i < NodeCount; i++)
		{
			for (int j = offsets[i]; j < offsets[i + 1]; j++)
			{
				int neighbour = adjacency[j];
				belowReach = Math.Max(belowReach, i - neighbour);
				aboveReach = Math.Max(aboveReach, neighbour - i);
			}
		}
		return belowReach + 1 + aboveReach;
	}

	private int[] CountRowOffsets(ContourData aMesh)
	{
		int nodeCount = NodeCount;
		int[] rowOffsets = new int[nodeCount + 1];
		for (int i = 0; i < nodeCount; i++)
		{
			// Each row reserves one slot for the vertex itself.
			rowOffsets[i] = 1;
		}
		foreach (GraphNode2 node in aMesh.Cells)
		{
			int level = node.level;
			int first = node.elements[0].Id;
			int second = node.elements[1].Id;
			int third = node.elements[2].Id;
			// links[2] faces edge first-second, links[0] faces second-third and links[1] faces
			// third-first. Only the lower-level cell counts an edge, or a cell whose neighbour has
			// a negative level, so a shared edge is not counted twice.
			int neighbourLevel = node.links[2].Cell.level;
			if (neighbourLevel < 0 || level < neighbourLevel)
			{
				rowOffsets[first]++;
				rowOffsets[second]++;
			}
			neighbourLevel = node.links[0].Cell.level;
			if (neighbourLevel < 0 || level < neighbourLevel)
			{
				rowOffsets[second]++;
				rowOffsets[third]++;
			}
			neighbourLevel = node.links[1].Cell.level;
			if (neighbourLevel < 0 || level < neighbourLevel)
			{
				rowOffsets[third]++;
				rowOffsets[first]++;
			}
		}
		// Shift the counts right and prefix-sum them: counts 2, 3, 1 become offsets 0, 2, 5, 6.
		for (int row = nodeCount; row > 0; row--)
		{
			rowOffsets[row] = rowOffsets[row - 1];
		}
		rowOffsets[0] = 0;
		for (int j = 1; j <= nodeCount; j++)
		{
			rowOffsets[j] = rowOffsets[j - 1] + rowOffsets[j];
		}
		return rowOffsets;
	}

	private int[] FillAdjacency(ContourData aMesh, int[] aRows)
	{
		int nodeCount = NodeCount;
		int[] cursors = new int[nodeCount];
		Array.Copy(aRows, cursors, nodeCount);
		int[] neighbours = new int[aRows[nodeCount]];
		for (int i = 0; i < nodeCount; i++)
		{
			neighbours[cursors[i]] = i;
			cursors[i]++;
		}
		foreach (GraphNode2 node in aMesh.Cells)
		{
			int level = node.level;
			int first = node.elements[0].Id;
			int second = node.elements[1].Id;
			int third = node.elements[2].Id;
			int neighbourLevel = node.links[2].Cell.level;
			// These are the same tests as in CountRowOffsets, so each row fills exactly the slots
			// counted for it.
			if (neighbourLevel < 0 || level < neighbourLevel)
			{
				neighbours[cursors[first]++] = second;
				neighbours[cursors[second]++] = first;
			}
			neighbourLevel = node.links[0].Cell.level;
			if (neighbourLevel < 0 || level < neighbourLevel)
			{
				neighbours[cursors[second]++] = third;
				neighbours[cursors[third]++] = second;
			}
			neighbourLevel = node.links[1].Cell.level;
			if (neighbourLevel < 0 || level < neighbourLevel)
			{
				neighbours[cursors[first]++] = third;
				neighbours[cursors[third]++] = first;
			}
		}
		return neighbours;
	}

	public void SortAdjacency()
	{
		int nodeCount = NodeCount;
		int[] entries = adjacency;
		for (int i = 0; i < nodeCount; i++)
		{
			int rowStart = offsets[i];
			int rowEnd = offsets[i + 1];
			Array.Sort(entries, rowStart, rowEnd - rowStart);
		}
	}
}
