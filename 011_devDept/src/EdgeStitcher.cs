/*
 * Builds a graph of crossing nodes from horizontal and vertical segment chains, which the base
 * pass holds together with graph and endpointNodes. A horizontal chain's Y and a vertical chain's
 * X are taken from the chains' start points. ConnectContours and ConnectContoursReverse match each
 * piece of one direction against the chains of the other, register endpoint nodes at piece ends,
 * add intersection nodes and record crossings on both pieces. The gap passes in Initialize then
 * add bridge nodes, and LinkFragments joins each intersection or bridge node to its neighbours and
 * sets the Next and Previous links. Every piece files its nodes under its running coordinate, X on
 * horizontal pieces and Y on vertical ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class EdgeStitcher : OptimizationPass
{
	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// The order of steps matters: the gap passes read the Crossings lists that the connect passes
	/// fill, and LinkFragments needs every node in place because it looks up neighbours in each
	/// piece's node list.
	/// </summary>
	public override void Initialize()
	{
		ConnectContours();
		ConnectContoursReverse();

		// ConnectContours records a crossing only at the first and last vertical chain of a run of
		// consecutive matches, so the chains between them are reached here as a gap.
		foreach (SegmentChain horizontal in horizontalChains)
		{
			List<Boundary>.Enumerator piece = horizontal.Pieces.GetEnumerator();
			while (piece.MoveNext())
			{
				if (piece.Current.Crossings.Count > 1)
				{
					// Crossings stores list enumerators, so crossing.Current.Current is the chain
					// that a stored enumerator points at; List enumerators are structs, so
					// assigning previous copies the position, and previous stays on the earlier
					// crossing while crossing moves on.
					List<List<SegmentChain>.Enumerator>.Enumerator crossing = piece.Current.Crossings.GetEnumerator();
					crossing.MoveNext();
					List<List<SegmentChain>.Enumerator>.Enumerator previous = crossing;
					while (crossing.MoveNext())
					{
						int currentIndex = -1;
						int previousIndex = -1;
						int index = -1;
						SegmentChain afterPrevious = null;
						SegmentChain beforeCurrent = null;
						// Finds both crossing chains in verticalChains by reference and takes the
						// chain just after the previous one and the chain just before the current
						// one.
						foreach (SegmentChain vertical in verticalChains)
						{
							index++;
							if (vertical == crossing.Current.Current)
							{
								currentIndex = index;
								beforeCurrent = verticalChains[currentIndex - 1];
							}
							if (vertical == previous.Current.Current)
							{
								previousIndex = index;
								afterPrevious = verticalChains[previousIndex + 1];
							}
						}
						// A gap over 1 means chains between two neighbouring crossings missed this
						// piece; bridges go to the chain after the previous one, the chain before
						// the current one and every chain between them.
						int gap = currentIndex - previousIndex;
						// For previousIndex 2 and currentIndex 6 the gap is 4: chain 3 gets a
						// bridge here, chain 5 under gap > 2, and chain 4 in the loop. With a gap
						// of 2 both neighbours are chain 3, which is why the second call waits for
						// gap > 2.
						if (gap > 1)
						{
							List<Boundary>.Enumerator edge = FindEdgeAgainst(horizontal, afterPrevious);
							TryAddEdgeSegment(horizontal, afterPrevious, piece, edge, EdgeKind.Bridge);
							if (gap > 2)
							{
								edge = FindEdgeAgainst(horizontal, beforeCurrent);
								TryAddEdgeSegment(horizontal, beforeCurrent, piece, edge, EdgeKind.Bridge);
							}
							for (int step = previousIndex + 2; step < currentIndex - 1; step++)
							{
								edge = FindEdgeAgainst(horizontal, verticalChains[step]);
								TryAddEdgeSegment(horizontal, verticalChains[step], piece, edge, EdgeKind.Bridge);
							}
						}
						previous = crossing;
					}
				}
			}
		}

		// Mirror pass over vertical pieces against horizontalChains; the argument order flips
		// because TryAddEdgeSegment always takes the horizontal chain and piece first.
		foreach (SegmentChain vertical in verticalChains)
		{
			List<Boundary>.Enumerator piece = vertical.Pieces.GetEnumerator();
			while (piece.MoveNext())
			{
				if (piece.Current.Crossings.Count > 1)
				{
					List<List<SegmentChain>.Enumerator>.Enumerator crossing = piece.Current.Crossings.GetEnumerator();
					crossing.MoveNext();
					List<List<SegmentChain>.Enumerator>.Enumerator previous = crossing;
					while (crossing.MoveNext())
					{
						int currentIndex = -1;
						int previousIndex = -1;
						int index = -1;
						SegmentChain afterPrevious = null;
						SegmentChain beforeCurrent = null;
						foreach (SegmentChain horizontal in horizontalChains)
						{
							index++;
							if (horizontal == crossing.Current.Current)
							{
								currentIndex = index;
								beforeCurrent = horizontalChains[currentIndex - 1];
							}
							if (horizontal == previous.Current.Current)
							{
								previousIndex = index;
								afterPrevious = horizontalChains[previousIndex + 1];
							}
						}
						int gap = currentIndex - previousIndex;
						if (gap > 1)
						{
							// FindEdgeAgainstReverse returns a piece of the horizontal chain, so
							// it goes in the horizontal-piece slot and the vertical piece goes
							// second.
							List<Boundary>.Enumerator edge = FindEdgeAgainstReverse(afterPrevious, vertical);
							TryAddEdgeSegment(afterPrevious, vertical, edge, piece, EdgeKind.Bridge);
							if (gap > 2)
							{
								edge = FindEdgeAgainstReverse(beforeCurrent, vertical);
								TryAddEdgeSegment(beforeCurrent, vertical, edge, piece, EdgeKind.Bridge);
							}
							for (int step = previousIndex + 2; step < currentIndex - 1; step++)
							{
								edge = FindEdgeAgainstReverse(horizontalChains[step], vertical);
								TryAddEdgeSegment(horizontalChains[step], vertical, edge, piece, EdgeKind.Bridge);
							}
						}
						previous = crossing;
					}
				}
			}
		}

		LinkFragments();
	}

	/// <summary>
	/// For each horizontal piece, scans verticalChains in order for the first chain that
	/// TryMatchByX accepts, then continues while the following chains match, and adds intersection
	/// nodes at the first and last chain of that run. index reaches verticalChains.Count when
	/// nothing matches, and the piece is then skipped.
	/// </summary>
	protected void ConnectContours()
	{
		List<SegmentChain>.Enumerator horizontal = horizontalChains.GetEnumerator();
		while (horizontal.MoveNext())
		{
			List<Boundary>.Enumerator piece = horizontal.Current.Pieces.GetEnumerator();
			while (piece.MoveNext())
			{
				int index = -1;
				List<SegmentChain>.Enumerator vertical = verticalChains.GetEnumerator();
				vertical.MoveNext();
				index++;
				// match is passed by ref and written only when TryMatchByX succeeds, so after a
				// match it holds the matched vertical piece.
				List<Boundary>.Enumerator match = vertical.Current.Pieces.GetEnumerator();
				bool found = TryMatchByX(vertical.Current, ref match, piece.Current, horizontal.Current);
				while (index < verticalChains.Count && !found)
				{
					vertical.MoveNext();
					index++;
					if (index < verticalChains.Count)
						found = TryMatchByX(vertical.Current, ref match, piece.Current, horizontal.Current);
				}
				if (index < verticalChains.Count)
				{
					// Endpoint nodes at both ends of the piece use X as their parameter, the same
					// coordinate that TryAddEdgeSegment records for this piece.
					Vector32 start = new Vector32(horizontal.Current.PointAt(piece.Current.StartParam));
					RegisterEndpoint(start, piece.Current, start.X);
					Vector32 end = new Vector32(horizontal.Current.PointAt(piece.Current.EndParam));
					RegisterEndpoint(end, piece.Current, end.X);
					TryAddEdgeSegment(horizontal.Current, vertical.Current, piece, match, EdgeKind.Intersection);
					// The vertical piece's entry for this horizontal chain also makes later
					// TryAddEdgeSegment calls for the same pair return false.
					if (!piece.Current.Crossings.Contains(vertical))
						piece.Current.Crossings.Add(vertical);
					if (!match.Current.Crossings.Contains(horizontal))
						match.Current.Crossings.Add(horizontal);

					// Re-testing the first matched chain starts the loop with found true; the loop
					// stops at the first chain that fails or at the end of the list, and index--
					// steps back to the last chain that matched. Because match changes only on
					// success, it still holds that chain's piece. For a run of one chain, last is
					// the first chain again and the add returns false.
					found = TryMatchByX(vertical.Current, ref match, piece.Current, horizontal.Current);
					while (index < verticalChains.Count && found)
					{
						vertical.MoveNext();
						index++;
						if (index < verticalChains.Count)
							found = TryMatchByX(vertical.Current, ref match, piece.Current, horizontal.Current);
					}
					index--;

					SegmentChain last = verticalChains[index];
					TryAddEdgeSegment(horizontal.Current, last, piece, match, EdgeKind.Intersection);
					// lastEntry is a fresh enumerator advanced to position index, because
					// Crossings stores enumerators rather than chains.
					List<SegmentChain>.Enumerator lastEntry = verticalChains.GetEnumerator();
					int position = -1;
					while (lastEntry.MoveNext())
					{
						position++;
						if (position == index)
							break;
					}
					if (!piece.Current.Crossings.Contains(lastEntry))
						piece.Current.Crossings.Add(lastEntry);
					if (!match.Current.Crossings.Contains(horizontal))
						match.Current.Crossings.Add(horizontal);
				}
			}
		}
	}

	/// <summary>
	/// Runs the same scan with the roles swapped: each vertical piece is matched against
	/// horizontalChains with TryMatchByY, endpoints use Y, and crossings are recorded only when
	/// TryAddEdgeSegment adds a node, so pairs already joined by ConnectContours are not recorded
	/// twice.
	/// </summary>
	protected void ConnectContoursReverse()
	{
		List<SegmentChain>.Enumerator vertical = verticalChains.GetEnumerator();
		while (vertical.MoveNext())
		{
			List<Boundary>.Enumerator piece = vertical.Current.Pieces.GetEnumerator();
			while (piece.MoveNext())
			{
				int index = -1;
				List<SegmentChain>.Enumerator horizontal = horizontalChains.GetEnumerator();
				horizontal.MoveNext();
				index++;
				List<Boundary>.Enumerator match = horizontal.Current.Pieces.GetEnumerator();
				bool found = TryMatchByY(horizontal.Current, ref match, piece.Current, vertical.Current);
				while (index < horizontalChains.Count && !found)
				{
					horizontal.MoveNext();
					index++;
					if (index < horizontalChains.Count)
						found = TryMatchByY(horizontal.Current, ref match, piece.Current, vertical.Current);
				}
				if (index < horizontalChains.Count)
				{
					Vector32 start = new Vector32(vertical.Current.PointAt(piece.Current.StartParam));
					RegisterEndpoint(start, piece.Current, start.Y);
					Vector32 end = new Vector32(vertical.Current.PointAt(piece.Current.EndParam));
					RegisterEndpoint(end, piece.Current, end.Y);
					if (TryAddEdgeSegment(horizontal.Current, vertical.Current, match, piece, EdgeKind.Intersection))
					{
						// Inserts before the first crossing whose chain starts at a greater X,
						// which keeps an ascending list ascending: with crossings at X 1 and 5 and
						// a new chain at X 3, slot is 1.
						int slot = 0;
						for (; slot < match.Current.Crossings.Count; slot++)
						{
							if (match.Current.Crossings[slot].Current.Start.X > vertical.Current.Start.X)
								break;
						}
						match.Current.Crossings.Insert(slot, vertical);
						slot = 0;
						// The vertical piece's list is ordered the same way, by the start Y of
						// each horizontal chain.
						for (; slot < piece.Current.Crossings.Count; slot++)
						{
							if (piece.Current.Crossings[slot].Current.Start.Y > horizontal.Current.Start.Y)
								break;
						}
						piece.Current.Crossings.Insert(slot, horizontal);
					}

					found = TryMatchByY(horizontal.Current, ref match, piece.Current, vertical.Current);
					while (index < horizontalChains.Count && found)
					{
						horizontal.MoveNext();
						index++;
						if (index < horizontalChains.Count)
							found = TryMatchByY(horizontal.Current, ref match, piece.Current, vertical.Current);
					}
					index--;

					SegmentChain last = horizontalChains[index];
					if (TryAddEdgeSegment(last, vertical.Current, match, piece, EdgeKind.Intersection))
					{
						List<SegmentChain>.Enumerator lastEntry = horizontalChains.GetEnumerator();
						int position = -1;
						while (lastEntry.MoveNext())
						{
							position++;
							if (position == index)
								break;
						}
						int slot = 0;
						for (; slot < match.Current.Crossings.Count; slot++)
						{
							if (match.Current.Crossings[slot].Current.Start.X > vertical.Current.Start.X)
								break;
						}
						match.Current.Crossings.Insert(slot, vertical);
						slot = 0;
						for (; slot < piece.Current.Crossings.Count; slot++)
						{
							if (piece.Current.Crossings[slot].Current.Start.Y > last.Start.Y)
								break;
						}
						piece.Current.Crossings.Insert(slot, lastEntry);
					}
				}
			}
		}
	}

	/// <summary>
	/// Accepts candidate when its start X lies within the X span of piece on chain, bounds
	/// included, and one of candidate's pieces spans chain's start Y; that piece is written to
	/// match. For example, a piece from X 0 to 10 on a chain at Y 4 matches a candidate at X 3 with
	/// a piece from Y 2 to 6. Spans are read from the start parameter to the end parameter, so they
	/// must ascend to match.
	/// </summary>
	protected bool TryMatchByX(SegmentChain candidate, ref List<Boundary>.Enumerator match, Boundary piece, SegmentChain chain)
	{
		if (candidate.Start.X >= chain.PointAt(piece.StartParam).X && candidate.Start.X <= chain.PointAt(piece.EndParam).X)
		{
			List<Boundary>.Enumerator edge = candidate.Pieces.GetEnumerator();
			while (edge.MoveNext())
			{
				if (candidate.PointAt(edge.Current.StartParam).Y <= chain.Start.Y && candidate.PointAt(edge.Current.EndParam).Y >= chain.Start.Y)
				{
					match = edge;
					return true;
				}
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Works like TryMatchByX with the axes swapped: candidate's start Y must fall in the piece's Y
	/// span, and one of its pieces must span chain's start X.
	/// </summary>
	protected bool TryMatchByY(SegmentChain candidate, ref List<Boundary>.Enumerator match, Boundary piece, SegmentChain chain)
	{
		if (candidate.Start.Y >= chain.PointAt(piece.StartParam).Y && candidate.Start.Y <= chain.PointAt(piece.EndParam).Y)
		{
			List<Boundary>.Enumerator edge = candidate.Pieces.GetEnumerator();
			while (edge.MoveNext())
			{
				if (candidate.PointAt(edge.Current.StartParam).X <= chain.Start.X && candidate.PointAt(edge.Current.EndParam).X >= chain.Start.X)
				{
					match = edge;
					return true;
				}
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Walks the vertical chain's pieces until TryMatchByY accepts the horizontal chain for one of
	/// them, and returns the enumerator at that piece; match only receives TryMatchByY's output. If
	/// no piece matches, the final MoveNext leaves the enumerator past the end with no current
	/// piece.
	/// </summary>
	protected List<Boundary>.Enumerator FindEdgeAgainst(SegmentChain horizontal, SegmentChain vertical)
	{
		List<Boundary>.Enumerator match = horizontal.Pieces.GetEnumerator();
		List<Boundary>.Enumerator edge = vertical.Pieces.GetEnumerator();
		edge.MoveNext();
		for (int i = 0; i < vertical.Pieces.Count && !TryMatchByY(horizontal, ref match, edge.Current, vertical); i++)
			edge.MoveNext();
		return edge;
	}

	/// <summary>
	/// Runs the same search over the horizontal chain's pieces, tested with TryMatchByX against the
	/// vertical chain.
	/// </summary>
	protected List<Boundary>.Enumerator FindEdgeAgainstReverse(SegmentChain horizontal, SegmentChain vertical)
	{
		List<Boundary>.Enumerator match = vertical.Pieces.GetEnumerator();
		List<Boundary>.Enumerator edge = horizontal.Pieces.GetEnumerator();
		edge.MoveNext();
		for (int i = 0; i < horizontal.Pieces.Count && !TryMatchByX(vertical, ref match, edge.Current, horizontal); i++)
			edge.MoveNext();
		return edge;
	}

	/// <summary>
	/// Adds an Endpoint node at position and files it both in the piece's node list under parameter
	/// and in endpointNodes.
	/// </summary>
	protected PortLists RegisterEndpoint(Vector32 position, Boundary piece, double parameter)
	{
		PortLists node = graph.AddNode();
		graph[node].Position = position;
		graph[node].Kind = EdgeKind.Endpoint;
		piece.Nodes.Add(Tuple.Create(node, parameter));
		endpointNodes.Add(node);
		return node;
	}

	protected bool TryAddEdgeSegment(SegmentChain horizontal, SegmentChain vertical, List<Boundary>.Enumerator horizontalPiece, List<Boundary>.Enumerator verticalPiece, EdgeKind kind)
	{
		// A piece enumerator that has moved past its end found no piece, so nothing is added.
		if (horizontalPiece.Current == null || verticalPiece.Current == null)
			return false;

		// If the vertical piece already lists this horizontal chain, the pair already has a node;
		// returning false also tells the reverse pass not to record the crossing again.
		foreach (List<SegmentChain>.Enumerator crossing in verticalPiece.Current.Crossings)
		{
			if (crossing.Current == horizontal)
				return false;
		}

		// The node sits where the vertical chain's X meets the horizontal chain's Y, at the
		// horizontal chain's Z: a vertical start of (3, 0, 0) and a horizontal start of (0, 4, 1)
		// give (3, 4, 1).
		Vector32 position = new Vector32(vertical.Start.X, horizontal.Start.Y, horizontal.Start.Z);
		PortLists node = graph.AddNode();
		graph[node].Position = position;
		graph[node].Kind = kind;
		// Both piece enumerators are kept on the node so that LinkFragments can find the node's
		// neighbours along each piece.
		graph[node].FirstEdge = horizontalPiece;
		graph[node].SecondEdge = verticalPiece;
		horizontalPiece.Current.Nodes.Add(Tuple.Create(node, position.X));
		verticalPiece.Current.Nodes.Add(Tuple.Create(node, position.Y));
		return true;
	}

	/// <summary>
	/// For each intersection or bridge node, collects four neighbours, a lower node and a higher
	/// node along its horizontal piece and along its vertical piece, ordered lower X, higher Y,
	/// higher X, lower Y so that the entries go round the node in turn. A pair of opposite links is
	/// made or reused for each neighbour.
	/// </summary>
	protected void LinkFragments()
	{
		List<PortLists> nodes = graph.GetNodes();
		foreach (PortLists node in nodes)
		{
			if (graph[node].Kind == EdgeKind.Intersection || graph[node].Kind == EdgeKind.Bridge)
			{
				List<PortLists> neighbours = new List<PortLists>();
				List<SegmentPair> incoming = new List<SegmentPair>();
				List<SegmentPair> outgoing = new List<SegmentPair>();
				Tuple<PortLists, PortLists> alongFirst = PickBoundaryPair(Tuple.Create(node, graph[node].Position.X), graph[node].FirstEdge.Current, false);
				Tuple<PortLists, PortLists> alongSecond = PickBoundaryPair(Tuple.Create(node, graph[node].Position.Y), graph[node].SecondEdge.Current, false);
				neighbours.Add(alongFirst.Item2);
				neighbours.Add(alongSecond.Item1);
				neighbours.Add(alongFirst.Item1);
				neighbours.Add(alongSecond.Item2);

				foreach (PortLists neighbour in neighbours)
				{
					SegmentPair inward;
					SegmentPair outward;
					if (graph.HasLink(neighbour, node))
					{
						inward = graph.GetLink(neighbour, node);
						outward = graph.GetLink(node, neighbour);
					}
					else
					{
						inward = graph.AddLink(neighbour, node);
						outward = graph.AddLink(node, neighbour);
					}
					incoming.Add(inward);
					outgoing.Add(outward);
					// For an Endpoint neighbour, the link coming in from it continues with the
					// link leading straight back out to it.
					if (graph[neighbour].Kind == EdgeKind.Endpoint)
					{
						graph[inward].Next = outward;
						graph[outward].Previous = inward;
					}
				}

				List<SegmentPair>.Enumerator inEntry = incoming.GetEnumerator();
				List<SegmentPair>.Enumerator outEntry = outgoing.GetEnumerator();
				List<SegmentPair>.Enumerator previousIn = inEntry;
				// Wires the four pairs cyclically: incoming[i].Previous becomes outgoing[i+1] and
				// outgoing[i].Next becomes incoming[i-1], wrapping at both ends, so for i = 0 Next
				// is incoming[3] and for i = 3 Previous is outgoing[0]. nextOut is a struct copy
				// of outEntry moved one ahead, and previousIn is a copy left on the previous
				// entry.
				while (inEntry.MoveNext() && outEntry.MoveNext())
				{
					List<SegmentPair>.Enumerator nextOut = outEntry;
					if (ReferenceEquals(inEntry.Current, incoming[0]))
					{
						nextOut.MoveNext();
						graph[inEntry.Current].Previous = nextOut.Current;
						graph[outEntry.Current].Next = incoming[incoming.Count - 1];
					}
					else if (ReferenceEquals(inEntry.Current, incoming[incoming.Count - 1]))
					{
						graph[inEntry.Current].Previous = outgoing[0];
						graph[outEntry.Current].Next = previousIn.Current;
					}
					else
					{
						nextOut.MoveNext();
						graph[inEntry.Current].Previous = nextOut.Current;
						graph[outEntry.Current].Next = previousIn.Current;
					}
					previousIn = inEntry;
				}
			}
		}
	}

	/// <summary>
	/// pivot is the first node, in list order, whose parameter is at least start's. The result
	/// pairs the first later-valued node (or pivot when fromPivot is set) with the last
	/// smaller-valued node. With parameters 0, 3, 7, 10 and a start of 3 it returns the nodes at 7
	/// and 0. First and Last throw when a side has no node.
	/// </summary>
	protected Tuple<PortLists, PortLists> PickBoundaryPair(Tuple<PortLists, double> start, Boundary piece, bool fromPivot)
	{
		Tuple<PortLists, double> pivot = piece.Nodes.ToList().Where(entry => entry.Item2 >= start.Item2).First();
		Tuple<PortLists, double> above = piece.Nodes.ToList().Where(entry => entry.Item2 > pivot.Item2).First();
		Tuple<PortLists, double> below = piece.Nodes.ToList().Where(entry => entry.Item2 < pivot.Item2).Last();
		Tuple<PortLists, double> first = fromPivot ? pivot : above;
		return new Tuple<PortLists, PortLists>(first.Item1, below.Item1);
	}
}
