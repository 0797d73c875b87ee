using System;
using devDept.Eyeshot.v2025;
using System.Collections.Generic;

internal sealed class Evaluator
{
	private readonly MeshBuilder2 mesh;

	private readonly ElementSetTracker snapshot;

	public Evaluator(MeshBuilder2 meshBuilder)
	{
		mesh = meshBuilder;
		snapshot = meshBuilder.GetForwardIndex();
	}

	public Evaluator(MeshBuilder2 meshBuilder, ElementSetTracker elementSnapshot)
	{
		mesh = meshBuilder;
		snapshot = elementSnapshot;
	}

	/// <summary>
	/// Keeps elements whose yvg value is at most threshold, skipping excluded ones and those yul
	/// rejects. It then orders them with ArrayFiller.iwn and keeps the first maxCount.
	/// </summary>
	public void SelectByThreshold(double threshold, List<bool> excluded, uint maxCount, UIntVector result)
	{
		uint elementCount = mesh.GetAdjacencyCount();
		uint excludedCount = Convert.ToUInt32(excluded.Count);
		uint position = 0u;
		result.Clear();
		// maxCount 0 leaves result empty.
		if (maxCount == 0)
		{
			return;
		}
		for (uint element = 0u; element < elementCount; element++)
		{
			// position advances once per element, so here it always equals element.
			if (element < excludedCount && excluded[(int)position])
			{
				position++;
			}
			else if (!mesh.IsActiveNode(element))
			{
				position++;
			}
			else
			{
				if (mesh.GetScore(element) <= threshold)
				{
					result.Append(element);
				}
				position++;
			}
		}
		if (result.IsEmpty())
		{
			return;
		}
		IndexComparer comparer = new IndexComparer(mesh.GetScores());
		maxCount = Math.Min(maxCount, result.GetLength());
		if (4 * maxCount < result.GetLength() && result.GetLength() > 64)
		{
			ArrayFiller.Sort(result.GetBaseOffset(), result.GetEndOffset(), result, comparer.Keys);
		}
		else
		{
			ArrayFiller.Sort(result.GetBaseOffset(), result.GetEndOffset(), result, comparer.Keys);
		}
		result.Resize(maxCount);
	}

	/// <summary>
	/// For each element, picks up to maxPerElement unvisited edges that are not in the snapshot,
	/// ordered by CostOrder. Each is reported as element * NBR_EDGES + local edge.
	/// </summary>
	public void SelectTopEdges(UIntVector elements, bool useAngle, bool signed, int weight, uint maxPerElement, UIntVector result)
	{
		List<Tuple<double, uint>> candidates = new List<Tuple<double, uint>>();
		Segment2.SegmentEqualityComparer comparer = new Segment2.SegmentEqualityComparer(8);
		HashSet<Segment2> visited = new HashSet<Segment2>(comparer);
		double cost = 0.0;
		uint edgesPerElement = Convert.ToUInt32(TetraElement.TetraTopology.NBR_EDGES);
		result.Clear();
		for (uint position = elements.GetBaseOffset(); position != elements.GetEndOffset(); position++)
		{
			uint element = elements.GetValueAt(position);
			uint cell = mesh.GetAdjacencyStart(element);
			uint edgeCount = TetraElement.ntq(cell);
			Segment2 segment = new Segment2();
			uint edge = 0u;
			uint candidateCount = 0u;
			for (; edge < edgeCount; edge++)
			{
				TetraElement.NodesTangentialIndex(edge, cell, (PixelGrid)mesh.Adjacency, 0u, segment.GetIndices());
				if (!visited.Contains(segment) && !snapshot.IsSet(segment))
				{
					if (weight != 0)
					{
						if (useAngle)
						{
							cost = mesh.GetEdgeCost(segment, signed);
						}
						else
						{
							cost = mesh.GetEdgeLength(segment);
						}
						cost *= weight;
					}
					// candidates is reused across elements; only its first candidateCount entries
					// belong to the current one.
					if ((int)candidateCount >= candidates.Count)
					{
						candidates.Insert(Convert.ToInt32(candidateCount), new Tuple<double, uint>(cost, edge));
					}
					else
					{
						candidates[Convert.ToInt32(candidateCount)] = new Tuple<double, uint>(cost, edge);
					}
					candidateCount++;
				}
			}
			if (candidateCount <= 0)
			{
				continue;
			}
			candidates.Sort(0, (int)candidateCount, new CostOrder());
			edgeCount = Math.Min(candidateCount, maxPerElement);
			uint baseIndex = element * edgesPerElement;
			for (edge = 0u; edge < edgeCount; edge++)
			{
				uint localEdge = candidates[Convert.ToInt32(edge)].Item2;
				TetraElement.NodesTangentialIndex(localEdge, cell, (PixelGrid)mesh.Adjacency, 0u, segment.GetIndices());
				result.Append(baseIndex + localEdge);
				Segment2 key = new Segment2(segment.NodeAt(0u), segment.NodeAt(1u));
				// Only kept edges are marked visited, so an edge cut by maxPerElement can still be
				// picked from a neighbouring element.
				if (visited.Add(key))
				{
					comparer.Count++;
					// When Grow returns true, the set is rebuilt so existing entries are hashed
					// again under the comparer's new state.
					if (comparer.Grow())
					{
						HashSet<Segment2> snapshotSet = new HashSet<Segment2>(visited);
						visited.Clear();
						foreach (Segment2 item in snapshotSet)
						{
							visited.Add(item);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// marked is resized to the node count and kept between calls, so each node is reported at most
	/// once while the same list is passed.
	/// </summary>
	public void MarkReachable(UIntVector elements, List<bool> marked, UIntVector result)
	{
		uint nodeCount = mesh.GetPointCount();
		result.Clear();
		for (int i = marked.Count - 1; (long)i >= (long)nodeCount; i--)
		{
			marked.RemoveAt(i);
		}
		for (int i = marked.Count; (long)i < (long)nodeCount; i++)
		{
			marked.Add(item: false);
		}
		uint position = elements.GetBaseOffset();
		while (position != elements.GetEndOffset())
		{
			uint cell = mesh.GetAdjacencyStart(elements.GetValueAt(position));
			uint cornerCount = TetraElement.nui(cell);
			for (uint corner = 0u; corner < cornerCount; corner++)
			{
				// Corner nodes are read from ysi at consecutive positions starting at cell.
				uint node = mesh.Adjacency.GetValueAt(cell);
				if (!marked[Convert.ToInt32(node)])
				{
					marked[Convert.ToInt32(node)] = true;
					result.Append(node);
				}
				cell++;
			}
			position++;
		}
	}

	public void ExpandAll(UIntVector values)
	{
		IndexComparer comparer = new IndexComparer(mesh.GetScores());
		ArrayFiller.Sort(values.GetBaseOffset(), values.GetEndOffset(), values, comparer.Keys);
	}
}
