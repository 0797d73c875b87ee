using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class TriangleEdgeOptimizer
{
	private readonly PixelGrid cells;
	private readonly PixelGrid neighbors;
	private bool visitedOnly;
	private DomainGraph.TagView tags;
	private int currentCell;
	private TetraElement tetra = new TetraElement();
	private List<bool> visited = new List<bool>();
	private List<bool> excluded = new List<bool>();
	private UIntVector faces = new UIntVector();
	private ItemSequence pending = new ItemSequence();
	/// <summary>
	/// Reset runs here, so a new optimizer already has per-cell flags sized to the cell grid and an
	/// empty queue.
	/// </summary>
	public TriangleEdgeOptimizer(PixelGrid cells, PixelGrid neighbors, bool visitedOnly, DomainGraph.TagView tags)
	{
		this.cells = cells;
		this.neighbors = neighbors;
		this.visitedOnly = visitedOnly;
		this.tags = tags;
		Reset();
	}
	public void Reset()
	{
		// The visited and excluded lists are rebuilt with one entry per cell row, all false.
		int count = (int)cells.GetHeight();
		visited.Clear();
		for (int i = visited.Count - 1; i >= count; i--)
		{
			visited.RemoveAt(i);
		}
		for (int i = 0; i < count; i++)
		{
			visited.Add(item: false);
		}
		excluded.Clear();
		for (int i = excluded.Count - 1; i >= cells.GetHeight(); i--)
		{
			excluded.RemoveAt(i);
		}
		for (int j = 0; j < cells.GetHeight(); j++)
		{
			excluded.Add(item: false);
		}
		// A cell whose index the tag view does not contain is marked excluded, so it is skipped
		// and also counts as a border for its neighbors.
		for (uint cell = 0u; cell < count; cell++)
		{
			excluded[(int)cell] = !tags.Accepts(cell);
		}
		currentCell = -1;
		pending.Clear();
	}
	/// <summary>
	/// Cells are processed in index order only while the queue is empty, so one cell's segments are
	/// all handed out before the next cell is examined.
	/// </summary>
	public bool TryGetNext(ref Segment2 segment, ref int cellIndex)
	{
		int count = (int)cells.GetHeight();
		// If no new cell is processed, cellIndex reports the cell that produced the queued
		// segments.
		cellIndex = currentCell;
		while (pending.IsEmpty() && currentCell + 1 < count)
		{
			currentCell++;
			cellIndex = currentCell;
			if (!excluded[cellIndex])
			{
				ProcessCell((uint)cellIndex);
				// A cell is marked visited only after its own faces are classified, so it never
				// counts as its own already-visited neighbor.
				visited[cellIndex] = true;
			}
		}
		bool found = !pending.IsEmpty();
		if (found)
		{
			// Segments come out in reverse of the order they were appended.
			segment = pending.GetLast();
			pending.RemoveLast();
		}
		return found;
	}
	/// <summary>
	/// The segment is taken by value here, so the found segment and cell index never reach the
	/// caller; only the result flag does.
	/// </summary>
	public bool TryGetNext(Segment2 segment)
	{
		int cellIndex = 0;
		return TryGetNext(ref segment, ref cellIndex);
	}
	/// <summary>
	/// The neighbor row is read one entry per boundary face, in step with the face index;
	/// uint.MaxValue in it means no neighbor across that face.
	/// </summary>
	private void ProcessCell(uint cell)
	{
		uint cellOffset = cells.RowOffset(cell);
		uint neighborOffset = neighbors.RowOffset(cell);
		uint faceCount = TetraElement.NbrBoundariesFromHere(cellOffset);
		pending.Clear();
		faces.Clear();
		// In visited-only mode a face counts only when the cell across it was already visited;
		// otherwise a missing, visited or excluded neighbor makes the face count.
		if (visitedOnly)
		{
			for (uint face = 0u; face < faceCount; face++)
			{
				if (neighbors.GetValueAt(neighborOffset) != uint.MaxValue && visited[(int)neighbors.GetValueAt(neighborOffset)])
				{
					faces.Append(face);
				}
				neighborOffset++;
			}
		}
		else
		{
			for (uint face = 0u; face < faceCount; face++)
			{
				if (neighbors.GetValueAt(neighborOffset) == uint.MaxValue || visited[(int)neighbors.GetValueAt(neighborOffset)] || excluded[(int)neighbors.GetValueAt(neighborOffset)])
				{
					faces.Append(face);
				}
				neighborOffset++;
			}
		}
		CollectEdges(cell, tetra);
	}
	private void CollectEdges(uint cell, TetraElement element)
	{
		CollectEdgesCore(cell, element);
	}
	private void CollectEdgesCore(uint cell, TetraElement element)
	{
		uint offset = cells.RowOffset(cell);
		uint boundaryCount = Convert.ToUInt32(TetraElement.TetraTopology.NBR_BOUNDARIES);
		// With three or more faces selected no segment is emitted for this cell.
		if (faces.GetLength() >= 3u)
		{
			return;
		}
		if (faces.GetLength() == 2u)
		{
			Segment2 segment = new Segment2();
			uint first = faces.GetValueAt(0u);
			uint second = faces.GetValueAt(1u);
			segment.SetNodeAt(0u, cells.GetValueAt(offset + first));
			segment.SetNodeAt(1u, cells.GetValueAt(offset + second));
			if (IsBoundaryEdge(cell, first, second, element))
			{
				pending.Append(segment);
			}
		}
		else if (faces.GetLength() == 1u)
		{
			uint first = faces.GetValueAt(0u);
			// With one face selected, that face's node is paired with each other node; with modulo
			// 4, first 2 gives seconds 3, 0 and 1.
			for (uint step = 1u; step < boundaryCount; step++)
			{
				uint second = (first + step) % boundaryCount;
				Segment2 segment = new Segment2();
				segment.SetNodeAt(0u, cells.GetValueAt(offset + first));
				segment.SetNodeAt(1u, cells.GetValueAt(offset + second));
				if (IsBoundaryEdge(cell, first, second, element))
				{
					pending.Append(segment);
				}
			}
		}
		else
		{
			// With no face selected every node pair is tried, which is six pairs for four nodes.
			for (uint first = 0u; first < boundaryCount; first++)
			{
				for (uint second = first + 1; second < boundaryCount; second++)
				{
					Segment2 segment = new Segment2();
					segment.SetNodeAt(0u, cells.GetValueAt(offset + first));
					segment.SetNodeAt(1u, cells.GetValueAt(offset + second));
					if (IsBoundaryEdge(cell, first, second, element))
					{
						pending.Append(segment);
					}
				}
			}
		}
	}
	private bool IsBoundaryEdge(uint cell, uint first, uint second, TetraElement element)
	{
		uint current = cell;
		uint faceA = 0u;
		uint faceB = 0u;
		TetraElement.SortN(first, second, ref faceA, ref faceB);
		bool result = WalkAroundEdge(ref current, first, second, faceA, faceB, forward: true);
		// When the forward walk ends at a missing neighbor in visited-only mode, the edge also has
		// to be walked the other way before it is accepted.
		if (result && current == uint.MaxValue && visitedOnly)
		{
			result = WalkAroundEdge(ref cell, first, second, faceA, faceB, forward: false);
		}
		return result;
	}
	private bool WalkAroundEdge(ref uint cell, uint first, uint second, uint faceA, uint faceB, bool forward)
	{
		// The two node values are read before the walk so the edge can be found again in each
		// neighboring cell, whose local indices differ.
		uint offset = cells.RowOffset(cell);
		uint start = cell;
		uint vertexHash = cells.GetValueAt(offset + first);
		uint vertexHash2 = cells.GetValueAt(offset + second);
		cell = (forward ? neighbors.ElementIndex(faceA, cell) : neighbors.ElementIndex(faceB, cell));
		// The walk stops on getting back to the start, at a missing neighbor, or at a visited
		// cell.
		while (cell != start && cell != uint.MaxValue && !visited[(int)cell])
		{
			offset = cells.RowOffset(cell);
			TetraElement.ThreeNodesTangentialIndices(vertexHash, vertexHash2, offset, cells, ref first, ref second, ref faceA, ref faceB);
			cell = (forward ? neighbors.ElementIndex(faceA, cell) : neighbors.ElementIndex(faceB, cell));
		}
		// Reaching a visited cell makes the result false.
		return cell == start || cell == uint.MaxValue;
	}
}
