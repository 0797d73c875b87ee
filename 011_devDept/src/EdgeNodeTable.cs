using System;
using System.Collections.Generic;
using System.ComponentModel;
using devDept;

/// <summary>
/// The edge nodes of a mesh whose order is raised: each edge (its two corner nodes, either way
/// round) maps to the first of its nodesPerEdge edge-node vertices. Edges of the given edge and
/// triangle grids keep the edge nodes those grids already hold; the other tetrahedron edges get new
/// vertices numbered on from the vertex count.
/// </summary>
internal static class EdgeNodeTable
{
	/// <summary>
	/// The edges in the order they were first added, with their first edge-node vertex.
	/// </summary>
	internal sealed class EdgeMap
	{
		public List<Segment2> EdgeKeys;

		public List<uint> EdgeValues;

		private readonly Dictionary<Segment2, int> positions;

		public EdgeMap(int capacity)
		{
			EdgeKeys = new List<Segment2>(capacity);
			EdgeValues = new List<uint>(capacity);
			positions = new Dictionary<Segment2, int>(capacity, new Segment2.SegmentEqualityComparer(capacity));
		}

		public uint? TryGetEdgeValue(Segment2 edge)
		{
			int position;
			if (positions.TryGetValue(edge, out position))
				return EdgeValues[position];
			return null;
		}

		/// <summary>
		/// Adds the edge unless it is there already; returns true when it was added.
		/// </summary>
		public bool TryAdd(Segment2 edge, uint value)
		{
			if (positions.ContainsKey(edge))
				return false;
			positions.Add(edge, EdgeKeys.Count);
			EdgeKeys.Add(edge);
			EdgeValues.Add(value);
			return true;
		}
	}

	/// <summary>
	/// Adds every edge of the rows of grid (cornerCount corner nodes, then edgeCount edges of
	/// nodesPerEdge nodes each) with the first edge node the row holds for it. The element gives the
	/// local edges: one for a segment, three for a triangle. Returns false when the work is cancelled.
	/// </summary>
	public static bool LoadEdgeValuesWithProgress(PixelGrid grid, uint nodesPerEdge, EdgeMap edgeMap, ElementBase element, uint edgeCount, uint cornerCount, WorkUnit reportProgress, BackgroundWorker bw, DoWorkEventArgs e, string s, int progressStart, int progressEnd)
	{
		uint rowCount = grid.GetHeight();
		for (uint i = 0U; i < rowCount; i += 1U)
		{
			uint offset = grid.RowOffset(i);
			for (uint edgeIndex = 0U; edgeIndex < edgeCount; edgeIndex += 1U)
			{
				Segment2 edge = new Segment2(uint.MaxValue);
				if (element is Triangle4)
					Triangle4.CopyEdgeNodes(edgeIndex, offset, grid, 0U, edge.GetIndices());
				else
					VectorKernels.CopyStrided(offset, grid, 0U, edge.GetIndices(), 2U);
				uint position = offset + cornerCount + edgeIndex * nodesPerEdge;
				if (nodesPerEdge > 0U && position < grid.GetBaseOffset() + grid.GetLength())
					edgeMap.TryAdd(edge, grid.GetValueAt(position));
			}

			if (!ReportProgress(i, rowCount, reportProgress, bw, e, s, progressStart, progressEnd))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Gives every tetrahedron edge not in the map nodesPerEdge new vertices, from nextVertex on.
	/// Returns false when the work is cancelled.
	/// </summary>
	public static bool RegisterEdgeIndicesWithProgress(PixelGrid elements, uint nodesPerEdge, ref uint nextVertex, ref EdgeMap edgeMap, TetraElement element, WorkUnit reportProgress, BackgroundWorker bw, DoWorkEventArgs e, string s, int progressStart, int progressEnd)
	{
		uint edgeCount = Convert.ToUInt32(TetraElement.TetraTopology.NBR_EDGES);
		uint elementCount = elements.GetHeight();
		for (uint i = 0U; i < elementCount; i += 1U)
		{
			uint offset = elements.RowOffset(i);
			for (uint edgeIndex = 0U; edgeIndex < edgeCount; edgeIndex += 1U)
			{
				Segment2 edge = new Segment2(uint.MaxValue);
				TetraElement.NodesTangentialIndex(edgeIndex, offset, elements, 0U, edge.GetIndices());
				if (edgeMap.TryAdd(edge, nextVertex))
					nextVertex += nodesPerEdge;
			}

			if (!ReportProgress(i, elementCount, reportProgress, bw, e, s, progressStart, progressEnd))
				return false;
		}
		return true;
	}

	private static bool ReportProgress(uint i, uint count, WorkUnit reportProgress, BackgroundWorker bw, DoWorkEventArgs e, string s, int progressStart, int progressEnd)
	{
		if (reportProgress == null)
			return true;
		return reportProgress.UpdateProgressAndCheckCancelled(progressStart + (int)((double)(i + 1U) / (double)count * (double)(progressEnd - progressStart)), 100, s, bw, e, false, Array.Empty<string>());
	}
}
