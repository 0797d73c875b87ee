/*
 * Locates points in a tetrahedral or triangle mesh by walking from element to neighbour, searches
 * connected elements depth first, and builds or checks neighbour and boundary tables. Point
 * location combines FindNextCandidate, which picks a face the point lies outside of, with either a
 * bounded walk or a linear scan. The depth-first searches take caller-supplied stack and visited
 * sets, which they clear themselves. Connectivity building loads a TopologySource and then pairs
 * its linked slots into the result grid. In the neighbour grids uint.MaxValue marks a missing
 * neighbour, and it also marks no element in results.
 */
using System;

internal sealed class PathSearch
{
	public PathSearch()
	{
	}

	/// <summary>
	/// Walks from element current toward the one containing point, taking at most as many steps as
	/// there are elements. Returns 1 with current set to the containing element. Returns 0 when the
	/// walk leaves the mesh through a face with no neighbour, -1 for a degenerate element and -2
	/// when the step budget runs out. For every status except 1, current ends as uint.MaxValue.
	/// </summary>
	public static int RunSearchLoop(Geometry2 geometry, PixelGrid elements, PixelGrid neighbours, double[] point, ref uint current, double tolerance, TetraElement element, Criteria criteria)
	{
		uint remaining = elements.GetHeight();
		int status = 0;

		// remaining-- runs only when the first two tests pass, so it wraps to uint.MaxValue only
		// when the budget is spent. With 3 elements the tests see 3, 2, 1 and then 0, which ends
		// the loop and leaves uint.MaxValue.
		while (status == 0 && current != uint.MaxValue && remaining-- > 0u)
		{
			uint offset = elements.RowOffset(current);
			uint sideCount = new TetraElement().NFromHere(offset);
			uint start = criteria.GetStart();
			// Brings the criteria's start side into the element's side range, e.g. start 6 with 4
			// sides becomes 2.
			if (start >= sideCount)
				start %= sideCount;

			int side = FindNextCandidate(geometry, point, offset, elements, tolerance, element, start);
			if (side >= 0)
			{
				uint next = neighbours.ElementIndex(Convert.ToUInt32(side), current);
				// The chosen face lies on the mesh boundary. Rotating the start side lets
				// FindNextCandidate report a different violated face that may still have a
				// neighbour. If none does, next stays uint.MaxValue and the walk ends with status
				// 0.
				if (next == uint.MaxValue)
				{
					for (uint attempt = 1u; attempt < sideCount; attempt++)
					{
						start = (start + 1u) % sideCount;
						side = FindNextCandidate(geometry, point, offset, elements, tolerance, element, start);
						next = neighbours.ElementIndex(Convert.ToUInt32(side), current);
						if (next != uint.MaxValue)
							break;
					}
				}
				current = next;
			}
			else if (side == -1)
			{
				status = 1;
			}
			else
			{
				status = -1;
			}
		}

		// Tells a spent budget apart from a walk that ended with status 0 by leaving the mesh.
		if (remaining == uint.MaxValue)
			status = -2;

		if (status <= 0)
			current = uint.MaxValue;

		return status;
	}

	/// <summary>
	/// Linear alternative to the walk. It tests each element accepted by filter, in index order,
	/// and returns the first one where FindNextCandidate finds no face with the point outside.
	/// Returns uint.MaxValue when there is none, including when the filter accepts nothing.
	/// </summary>
	public static uint FindUnreachableStart(Context2 context, PixelGrid elements, double[] point, double tolerance, TetraElement element, ElementFilter filter)
	{
		uint count = elements.GetHeight();
		int result = 0;
		uint index = 0u;

		for (; index < count; index++)
		{
			if (filter.Accepts(index))
			{
				uint offset = elements.RowOffset(index);
				result = FindNextCandidate(context, point, offset, elements, tolerance, element, 0u);
				if (result == -1)
					break;
			}
		}

		if (result != -1)
			index = uint.MaxValue;

		return index;
	}

	/// <summary>
	/// Scans the element's faces beginning with the one after start and wrapping so start is tested
	/// last; start 0 with 4 sides visits 1, 2, 3, 0. Returns the first side whose face measure
	/// against point falls below the threshold. Returns -1 when no side does (the point is inside
	/// within tolerance) and -2 when the element's own measure is non-positive or infinite.
	/// </summary>
	public static int FindNextCandidate(Geometry2 geometry, double[] point, uint offset, PixelGrid elements, double tolerance, TetraElement element, uint start)
	{
		uint[] face = new uint[3];
		uint faceOffset = 0u;
		uint sideCount = new TetraElement().NFromHere(offset);
		double volume = TetraElement.Measure(geometry, offset, elements);

		// && binds tighter than ||, so this reads: volume <= 0, or infinite and not NaN.
		if (volume <= 0d || double.IsInfinity(volume) && !double.IsNaN(volume))
			return -2;

		uint side = start;
		// Scales the tolerance by the element's measure and flips its sign. With volume 2 and
		// tolerance 1e-3, a face counts as violated only when its measure is below -0.002, so tiny
		// negative values are not taken as outside.
		tolerance *= -volume;
		double value;

		do
		{
			side = (side + 1u) % sideCount;
			TetraElement.NodeIndicesFromNodeIndices(side, offset, (UIntVector)elements, faceOffset, face);
			value = TetraElement.Measure(geometry, faceOffset, face, point);
		} while (value >= tolerance && side != start);

		int result = (int)side;
		if (value >= tolerance && side == start)
			result = -1;

		return result;
	}

	/// <summary>
	/// Runs ExpandFrontier from current and, only when it finds an element, passes that element to
	/// TetraElement.Reciprocity2 to fill resultA, resultB and found; otherwise found stays false.
	/// </summary>
	public static void ProcessSelection(uint first, uint second, uint current, BitStore nodes, BitStore neighbours, UIntVector resultA, UIntVector resultB, ref bool found, UIntVector stack, IndexPredicate visited, TetraElement element)
	{
		EmptyState state = new EmptyState();
		found = false;
		ExpandFrontier(first, second, ref current, nodes, neighbours, stack, visited, element, state);
		if (current != uint.MaxValue)
			TetraElement.Reciprocity2(first, second, current, nodes, neighbours, resultA, resultB, ref found);
	}

	public static void SelectNodes(uint first, uint second, ref uint current, BitStore nodes, BitStore neighbours, UIntVector stack, IndexPredicate visited, TetraElement element)
	{
		EmptyState state = new EmptyState();
		ExpandFrontier(first, second, ref current, nodes, neighbours, stack, visited, element, state);
	}

	/// <summary>
	/// Depth-first search from current for the first element whose node row contains second, taking
	/// a WhichN result below boundaryCount as membership. The neighbour slot whose index equals the
	/// position of first in the element is never crossed. On success current holds that element and
	/// the stack is emptied; otherwise current is uint.MaxValue.
	/// </summary>
	public static void ExpandFrontier(uint first, uint second, ref uint current, BitStore nodes, BitStore neighbours, UIntVector stack, IndexPredicate visited, TetraElement element, EmptyState state)
	{
		uint boundaryCount = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;
		uint neighbourCount = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;

		// A missing start returns at once without touching stack or visited.
		if (current == uint.MaxValue)
			return;

		stack.Clear();
		visited.Clear();
		stack.Append(current);
		visited.Add(current);
		// Cleared before searching so that exhausting the stack without a hit reports no element.
		current = uint.MaxValue;

		do
		{
			uint node = stack.Last();
			stack.RemoveLast();
			uint nodeOffset = nodes.RowOffset(node);
			uint neighbourOffset = neighbours.RowOffset(node);
			uint skipped = TetraElement.WhichN(first, nodeOffset, (PixelGrid)nodes);

			if (TetraElement.WhichN(second, nodeOffset, (PixelGrid)nodes) < boundaryCount)
			{
				current = node;
				stack.Clear();
				return;
			}

			for (uint k = 0u; k < neighbourCount; k++)
			{
				uint neighbour = neighbours.GetValueAt(neighbourOffset);
				neighbourOffset++;
				// Marking neighbours visited when pushed rather than when popped keeps each
				// element on the stack at most once.
				if (neighbour != uint.MaxValue && k != skipped && !visited.Contains(neighbour))
				{
					visited.Add(neighbour);
					stack.Append(neighbour);
				}
			}
		} while (!stack.IsEmpty());
	}

	/// <summary>
	/// Within each group of the topology table, takes each set slot as reference and scans the
	/// later slots of the same group for entries that CompareToReference links to it (any non-zero
	/// result). Mode 0 reports each match paired with the reference. Mode 1 reports a single match
	/// as a pair and otherwise each involved slot alone. Mode 2 handles a single match like mode 1
	/// but fails on a second match or a link of 1. Returns false only on such a mode 2 failure.
	/// </summary>
	public static bool ReduceConnections(TopologySource topology, IndexVisitorBase reduced, IndexVisitorBase unmatched, int mode)
	{
		bool ok = true;
		uint groupCount = topology.GroupCount();

		for (uint group = 0u; group < groupCount && ok; group++)
		{
			Tuple<LinkedSlotTable.SlotCursor, LinkedSlotTable.SlotCursor> range = topology.GetGroup(group);
			LinkedSlotTable.SlotCursor current = range.Item1;
			LinkedSlotTable.SlotCursor end = range.Item2;

			while (current.Position() != end.Position() && ok)
			{
				if (TopologySource.IsSet(topology.Table.storage.GetValueAt(current.Position())))
				{
					topology.SetReference(topology.Table.storage.GetValueAt(current.Position()));
					uint matches = 0u;
					LinkedSlotTable.SlotCursor last = current;
					LinkedSlotTable.SlotCursor probe = current.Skip(1u);

					while (probe.Position() != end.Position() && ok)
					{
						if (TopologySource.IsSet(topology.Table.storage.GetValueAt(probe.Position())))
						{
							int link = topology.CompareToReference(topology.Table.storage.GetValueAt(probe.Position()));
							if (link != 0)
							{
								if (mode == 0)
								{
									reduced.Visit(topology.Table.storage.GetValueAt(current.Position()), topology.Table.storage.GetValueAt(probe.Position()));
									topology.Table.storage.SetAt(probe.Position(), uint.MaxValue);
								}
								else if (mode == 1 && matches > 0u)
								{
									reduced.Visit(topology.Table.storage.GetValueAt(last.Position()));
									topology.Table.storage.SetAt(last.Position(), uint.MaxValue);
								}
								else if (mode == 2)
								{
									if (matches > 0u || link == 1)
										ok = false;
								}

								last = new LinkedSlotTable.SlotCursor(probe);
								matches++;
							}
						}
						probe.Advance();
					}

					// A mode 2 failure abandons the group, and the for condition then skips the
					// remaining groups.
					if (!ok)
						break;

					if (matches > 0u)
					{
						if (mode >= 1)
						{
							if (matches == 1u)
							{
								reduced.Visit(topology.Table.storage.GetValueAt(current.Position()), topology.Table.storage.GetValueAt(last.Position()));
							}
							else
							{
								reduced.Visit(topology.Table.storage.GetValueAt(current.Position()));
								reduced.Visit(topology.Table.storage.GetValueAt(last.Position()));
							}
						}
						// The reference and the last match are cleared in every mode; in mode 0
						// the last match was already cleared during the scan.
						topology.Table.storage.SetAt(current.Position(), uint.MaxValue);
						topology.Table.storage.SetAt(last.Position(), uint.MaxValue);
					}
					else
					{
						// A reference with no linked slot later in its group goes to unmatched and
						// its slot is left as it is.
						unmatched.Visit(topology.Table.storage.GetValueAt(current.Position()));
					}
				}
				current.Advance();
			}
		}

		return ok;
	}

	/// <summary>
	/// Fills result with one row per element, starting from uint.MaxValue, and lets
	/// ReduceConnections write through a ConnectivityWriter. Element kinds 2 and 5 build a
	/// TopologySource over triangle or tetrahedron elements. Returns 0 on success, -1 for a width
	/// mismatch or a mode 2 failure, and -199 when resizing or loading fails.
	/// </summary>
	public static int PrepareAndRun(PixelGrid elements, PixelGrid result, int mode, uint elementKind)
	{
		TopologySource topology = null;
		uint rows = elements.GetHeight();
		uint total = 0u;
		uint width = 0u;
		uint expectedWidth = 0u;

		switch (elementKind)
		{
			case 1:
				// total is the number of slots loaded, rows times entries per row; for example 10
				// rows of 4 entries give 40.
				total = rows * (uint)Segment2.SegmentCounts.NBR_NODES;
				width = (uint)Segment2.SegmentCounts.NBR_NODES;
				expectedWidth = (uint)Segment2.SegmentCounts.NBR_NODES;
				break;
			case 2:
				total = rows * (uint)Triangle4.TriangleSizes.NBR_BOUNDARIES;
				width = (uint)Triangle4.TriangleSizes.NBR_BOUNDARIES;
				expectedWidth = (uint)Triangle4.TriangleSizes.NBR_BOUNDARIES;
				topology = new TopologySource(elements, new Triangle4(), new Segment2(uint.MaxValue), 16u);
				break;
			case 5:
				total = rows * (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;
				width = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;
				expectedWidth = (uint)TetraElement.TetraTopology.NBR_BOUNDARIES;
				topology = new TopologySource(elements, new TetraElement(), new Triangle4(uint.MaxValue), 16u);
				break;
		}

		ConnectivityWriter writer = new ConnectivityWriter(result, topology);
		IndexVisitorBase unmatched = new IndexVisitorBase();

		result.Clear();

		// An empty element grid skips the width check.
		if (!elements.IsEmpty() && elements.GetWidth() != expectedWidth)
			return -1;

		if (!result.ResizeAndFill(width, rows, uint.MaxValue))
			return -199;

		if (!topology.Load(elements, total))
			return -199;

		topology.Prepare(rows, 0u);

		if (!ReduceConnections(topology, writer, unmatched, mode))
			return -1;

		return 0;
	}

	/// <summary>
	/// For every element side with no neighbour, gathers that side's nodes and requires
	/// boundary.MatchesMask with mask 1 to accept them. Triangle4 uses its edge nodes and
	/// TetraElement its face nodes. Returns -199 when any checked side is rejected and 0 otherwise.
	/// </summary>
	public static int ValidateGrid(PixelGrid elements, PixelGrid neighbours, PixelGrid boundary, ElementBase elementType)
	{
		uint rows = elements.GetHeight();
		uint elementPitch = elements.GetPitch();
		uint neighbourPitch = neighbours.GetPitch();
		uint elementOffset = elements.GetOffset();
		uint neighbourOffset = neighbours.GetOffset();
		uint boundaryNodes = (uint)Triangle4.TriangleSizes.NBR_BOUNDARIES;
		uint[] nodes = new uint[(int)boundaryNodes];
		bool ok = true;

		for (uint row = 0u; row < rows && ok; row++)
		{
			uint sides = elementType.GetSideTotal();
			for (uint side = 0u; side < sides; side++)
			{
				if (neighbours.GetValueAt(neighbourOffset + side) == uint.MaxValue)
				{
					// Reset to uint.MaxValue so unused slots, or all slots for other element
					// types, carry no nodes from the previous side.
					ArrayHelpers.FillUintArray(nodes, uint.MaxValue);
					if (elementType.GetType() == typeof(Triangle4))
						Triangle4.CopyEdgeNodes(side, elementOffset, elements, 0u, nodes);
					else if (elementType.GetType() == typeof(TetraElement))
						TetraElement.NodeIndicesFromNodeIndices(side, elementOffset, (UIntVector)elements, 0u, nodes);

					// Once ok is false, && skips further MatchesMask calls and the row loop ends
					// after this row.
					ok = ok && boundary.MatchesMask(nodes, 1u);
				}
			}

			elementOffset += elementPitch;
			neighbourOffset += neighbourPitch;
		}

		if (!ok)
			return -199;

		return 0;
	}

	/// <summary>
	/// Works like ValidateGrid, but also treats a side as boundary when its neighbour carries a
	/// different label, so faces between labelled regions are checked too.
	/// </summary>
	public static int ValidateGridFiltered(PixelGrid elements, PixelGrid neighbours, IIntVector labels, bool includeAll, PixelGrid boundary, ElementBase elementType)
	{
		uint rows = elements.GetHeight();
		uint elementPitch = elements.GetPitch();
		uint neighbourPitch = neighbours.GetPitch();
		uint elementOffset = elements.GetOffset();
		uint neighbourOffset = neighbours.GetOffset();
		uint[] nodes = new uint[3];
		bool ok = true;

		for (uint row = 0u; row < rows && ok; row++)
		{
			uint sides = elementType.GetSideTotal();
			int label = labels.GetAt(row);

			for (uint side = 0u; side < sides; side++)
			{
				uint neighbour = neighbours.GetValueAt(neighbourOffset + side);
				if (neighbour == uint.MaxValue || labels.GetAt(neighbour) != label)
				{
					// uint.MaxValue exceeds every row index, so open sides always pass this test.
					// A face between two labels is checked only from its lower-numbered element
					// unless includeAll is set. The || above keeps labels.GetAt from being called
					// with uint.MaxValue.
					if (includeAll || neighbour > row)
					{
						ArrayHelpers.FillUintArray(nodes, uint.MaxValue);
						if (elementType.GetType() == typeof(Triangle4))
							Triangle4.CopyEdgeNodes(side, elementOffset, elements, 0u, nodes);
						else if (elementType.GetType() == typeof(TetraElement))
							TetraElement.NodeIndicesFromNodeIndices(side, elementOffset, (UIntVector)elements, 0u, nodes);

						ok = ok && boundary.MatchesMask(nodes, 1u);
					}
				}
			}

			elementOffset += elementPitch;
			neighbourOffset += neighbourPitch;
		}

		if (!ok)
			return -199;

		return 0;
	}

	/// <summary>
	/// Links each source point to the nearest target within radius whose rank, its position in
	/// targets, is lower than the source's own. Returns how many sources got such a parent, or 0 at
	/// once when either list is empty. A non-target source has rank uint.MaxValue, so any target in
	/// reach qualifies. parents ends as a map over all points: roots map to themselves and every
	/// linked source maps directly to its root.
	/// </summary>
	public static int BuildClusters(Geometry2 geometry, UIntVector sources, UIntVector targets, UIntVector parents, double radius, NearestNeighborIndex index, BoundedRandom random, double[] template)
	{
		uint pointCount = geometry.GetColumns();
		double radiusSquared = radius * radius;
		UIntVector ranks = new UIntVector();
		UIntVector found = new UIntVector();
		double[] point = new double[template.Length];
		Tuple<double, uint> best = new Tuple<double, uint>(0d, 0u);
		uint merged = 0u;
		uint i;
		uint end;

		if (sources.IsEmpty() || targets.IsEmpty())
			return 0;

		index.Clear();
		index.IsVisited(targets.GetLength());

		parents.Clear();
		parents.Reserve(pointCount, 1u);
		parents.Resize(targets.GetLength());
		// parents first serves as scratch, holding a shuffled permutation of target positions that
		// sets the order in which targets enter the index; it is then reset to the identity map.
		ArrayFiller.FillSequential(parents, 0u, parents.GetLength());
		MeshElementUtils.Shuffle(parents, random);

		for (i = parents.GetBaseOffset(); i != parents.GetEndOffset(); i++)
		{
			uint position = parents.GetValueAt(i);
			index.InsertPoint(targets[position]);
		}

		parents.Clear();
		parents.Resize(pointCount);
		ArrayFiller.FillSequential(parents, 0u, pointCount);

		ranks.ResizeFill(pointCount, uint.MaxValue);
		end = targets.GetEndOffset();
		// Example: targets [7, 3] give rank 0 to point 7 and rank 1 to point 3. A source 3 within
		// radius of 7 may link to 7, but 7 can never link to 3.
		uint rank = 0u;
		for (i = targets.GetBaseOffset(); i != end; i++)
		{
			ranks.SetAt(targets.GetValueAt(i), rank);
			rank++;
		}

		end = sources.GetEndOffset();
		for (i = sources.GetBaseOffset(); i != end; i++)
		{
			uint source = sources[i];
			VectorKernels.CopyVectorAll(geometry.GetCursorAt(source), point);
			found.Clear();
			MeshHelpers.ApplyRangeLimits(index, point, radius, source, found);
			rank = ranks[source];
			best = new Tuple<double, uint>(radiusSquared, source);

			for (uint n = 0u; n < found.GetLength(); n++)
			{
				uint candidate = found[n];
				double distance = VectorKernels.DistSquaredAll(point, geometry.GetCursorAt(candidate));
				// Starting from radius squared with <= keeps only candidates within radius, and
				// among equal distances the later candidate wins. Requiring a strictly lower rank
				// means every chain of parents ends at a root.
				if (distance <= best.Item1 && ranks[found[n]] < rank)
					best = new Tuple<double, uint>(distance, candidate);
			}

			if (best.Item2 != source)
			{
				parents.SetAt(source, best.Item2);
				merged++;
			}
		}

		// With at most one link no chain can exceed one step, so path compression is skipped.
		if (merged <= 1u)
			return (int)merged;

		merged = 0u;
		for (i = sources.GetBaseOffset(); i != end; i++)
		{
			uint source = sources[i];
			if (parents[source] != source)
			{
				// Follows parents to the root, then rewrites every node on the path to point
				// straight at it.
				uint root = source;
				uint parent = parents[root];
				while (parent != root)
				{
					root = parent;
					parent = parents[root];
				}

				uint walker = source;
				parent = parents[walker];
				while (parent != walker)
				{
					parents.SetAt(walker, root);
					walker = parent;
					parent = parents[walker];
				}

				merged++;
			}
		}

		return (int)merged;
	}

	/// <summary>
	/// Depth-first collection of the elements around node, starting from element start. Each
	/// visited element is appended to result, which is not cleared here. Only neighbours across the
	/// sides that ExclusiveNodes lists for node are followed. complete ends false when start is
	/// uint.MaxValue or when any followed side has no neighbour. Always returns 0.
	/// </summary>
	public static int CollectNeighbors(uint node, uint start, PixelGrid elements, PixelGrid neighbours, UIntVector result, ref bool complete, UIntVector stack, UIntHashSet visited)
	{
		uint[] sides = new uint[4];

		stack.Clear();
		complete = false;

		if (start == uint.MaxValue)
			return 0;

		complete = true;
		visited.Clear();
		visited.Add(start);
		stack.Append(start);

		do
		{
			uint current = stack.Last();
			stack.RemoveLast();
			uint elementOffset = elements.RowOffset(current);
			uint neighbourOffset = neighbours.RowOffset(current);
			uint count = TetraElement.ExclusiveNodes(node, elementOffset, elements, sides);
			result.Append(current);

			while (count-- > 0u)
			{
				uint neighbour = neighbours.GetValueAt(neighbourOffset + sides[(int)count]);
				if (neighbour != uint.MaxValue)
				{
					if (!visited.Contains(neighbour))
					{
						visited.Add(neighbour);
						stack.Append(neighbour);
					}
				}
				else
				{
					complete = false;
				}
			}
		} while (!stack.IsEmpty());

		return 0;
	}

	/// <summary>
	/// For each triangle row of faces, searches the elements around the face's first node for a
	/// matching side. A match is encoded as element times boundary count plus side; element 12,
	/// side 2 with 4 boundaries gives 50. A side for which CompareOrientation returns 1 wins and
	/// stops the search; otherwise the last side returning -1 is kept. Rows with no match, or whose
	/// first node lies beyond nodeElements, keep uint.MaxValue.
	/// </summary>
	public static int AssignPaths(PixelGrid faces, PixelGrid elements, PixelGrid neighbours, UIntVector nodeElements, UIntVector result, UIntHashSet visited, TetraElement element)
	{
		uint rows = faces.GetHeight();
		uint pitch = faces.GetPitch();
		uint offset = faces.GetOffset();
		UIntVector found = new UIntVector();
		UIntVector stack = new UIntVector();
		bool complete = false;

		result.Clear();
		if (!result.ResizeFill(rows, uint.MaxValue))
			return -199;

		Triangle4 face = new Triangle4(uint.MaxValue);
		Triangle4 candidate = new Triangle4(uint.MaxValue);

		for (uint row = 0u; row < rows; row++)
		{
			// Copies the three node indices of the current row into face.
			VectorKernels.CopyStrided(offset, faces, 0u, face.GetIndices(), 3u);
			uint orientation = ArrayFiller.MaxElement(face.GetIndices());
			uint firstNode = face.NodeAt(0u);
			uint match = uint.MaxValue;
			uint reversed = uint.MaxValue;

			if (firstNode < nodeElements.GetLength())
			{
				found.Clear();
				if (CollectNeighbors(firstNode, nodeElements.GetValueAt(firstNode), elements, neighbours, found, ref complete, stack, visited) < 0)
				{
					if (!found.IsEmpty())
						return -3;
					return -4;
				}

				for (uint n = 0u; n < found.GetLength() && match == uint.MaxValue; n++)
				{
					uint current = found[n];
					uint elementOffset = elements.RowOffset(current);
					for (uint side = 0u; side < 4u && match == uint.MaxValue; side++)
					{
						TetraElement.NodeIndicesFromNodeIndices(side, elementOffset, (UIntVector)elements, 0u, candidate.GetIndices());
						int comparison = Triangle4.TriangleOrientation.CompareOrientation(orientation, face.GetIndices(), candidate.GetIndices());
						if (comparison == 1)
							match = current * (uint)TetraElement.TetraTopology.NBR_BOUNDARIES + side;
						else if (comparison == -1)
							reversed = current * (uint)TetraElement.TetraTopology.NBR_BOUNDARIES + side;
					}
				}

				if (match != uint.MaxValue)
					result.SetAt(row, match);
				else
					result.SetAt(row, reversed);
			}

			offset += pitch;
		}

		return 0;
	}
}
