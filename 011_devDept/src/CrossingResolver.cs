/*
 * Builds a half-edge graph from horizontal and vertical segment chains and gives every interior
 * crossing its own vertex. Initialize gives each horizontal piece with positive X extent two
 * endpoint vertices and a twin pair of half-edges, then tests it against every vertical chain. At
 * each crossing, FindNeighbors finds the split vertices on either side along each piece, and
 * SplitEdge rewires the graph around a new crossing vertex. Each Boundary's Splits list, keyed by
 * position along the piece, drives those lookups.
 */
using System;
using System.Linq;

internal sealed class CrossingResolver : OptimizationPass
{
	public CrossingResolver()
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void Initialize()
	{
		PortLists start, end;
		SegmentPair forward, backward;
		Vector32 crossing;
		double from, to;
		Vector32 startPoint, endPoint, otherStart, otherEnd;
		PortLists key;
		Tuple<PortLists, PortLists> first, second;
		double otherTo;
		foreach (SegmentChain chain in HorizontalChains)
		{
			foreach (Boundary edge in chain.Pieces)
			{
				from = chain.PointAt(edge.StartParameter).X;
				to = chain.PointAt(edge.EndParameter).X;
				// Pieces whose end X is not above their start X get no vertices at all.
				if (to - from > 0d)
				{
					edge.Processed = true;
					startPoint = new Vector32(chain.PointAt(edge.StartParameter));
					start = CreateNode(startPoint, edge, startPoint.X);
					endPoint = new Vector32(chain.PointAt(edge.EndParameter));
					end = CreateNode(endPoint, edge, endPoint.X);
					forward = Graph.AddHalfEdge(start, end);
					backward = Graph.AddHalfEdge(end, start);
					// Each twin is both Next and Previous of the other, forming a two-step loop
					// that SplitEdge recognizes as a bare segment.
					Graph[forward].Next = backward;
					Graph[backward].Next = forward;
					Graph[forward].Previous = backward;
					Graph[backward].Previous = forward;
					foreach (SegmentChain other in VerticalChains)
					{
						// The bounds are strict, so a vertical chain that starts exactly at either
						// end of the piece does not count as crossing it. Horizontal pieces are
						// taken to lie at their chain's start Y, and vertical ones at their
						// chain's start X.
						if (from < other.Start.X && other.Start.X < to)
						{
							foreach (Boundary otherEdge in other.Pieces)
							{
								double otherFrom = other.PointAt(otherEdge.StartParameter).Y;
								otherTo = other.PointAt(otherEdge.EndParameter).Y;
								if (otherFrom < chain.Start.Y && chain.Start.Y < otherTo)
								{
									// A vertical piece gets endpoint vertices on its first
									// crossing but no half-edges between them, so SplitEdge takes
									// its no-existing-edge path for it.
									if (!otherEdge.Processed)
									{
										otherStart = new Vector32(other.PointAt(otherEdge.StartParameter));
										CreateNode(otherStart, otherEdge, otherStart.Y);
										otherEnd = new Vector32(other.PointAt(otherEdge.EndParameter));
										CreateNode(otherEnd, otherEdge, otherEnd.Y);
										otherEdge.Processed = true;
									}
									key = Graph.CreateKey();
									crossing = new Vector32(other.Start.X, chain.Start.Y, chain.Start.Z);
									// Only the probe's double is read: the horizontal piece is
									// searched by X and the vertical one by Y.
									first = FindNeighbors(Tuple.Create(key, crossing.X), edge);
									second = FindNeighbors(Tuple.Create(key, crossing.Y), otherEdge);
									SplitEdge(crossing, first.Item2, first.Item1, second.Item2, second.Item1, edge, otherEdge);
								}
							}
						}
					}
					// Two splits means no crossing was added, so the segment and its endpoint
					// vertices are removed again.
					if (edge.Splits.Count == 2)
					{
						Nodes.Remove(start);
						Nodes.Remove(end);
						Graph.DisconnectVertex(start);
						Graph.DisconnectVertex(end);
						Graph.RemoveVertex(start);
						Graph.RemoveVertex(end);
					}
				}
			}
		}
	}

	protected PortLists CreateNode(Vector32 point, Boundary edge, double parameter)
	{
		PortLists node = Graph.AddVertex();
		Graph[node].Position = point;
		Graph[node].Kind = EdgeKind.Endpoint;
		edge.Splits.Add(Tuple.Create(node, parameter));
		Nodes.Add(node);
		return node;
	}

	/// <summary>
	/// Replaces the segment firstStart–firstEnd, and secondStart–secondEnd if that exists, with
	/// four spokes from a new Crossing vertex. The neighbours of the old half-edges are saved
	/// before anything is added, so they can be relinked afterwards.
	/// </summary>
	protected void SplitEdge(Vector32 point, PortLists firstStart, PortLists firstEnd, PortLists secondStart, PortLists secondEnd, Boundary firstEdge, Boundary secondEdge)
	{
		PortLists node = Graph.AddVertex();
		Graph[node].Position = point;
		Graph[node].Kind = EdgeKind.Crossing;
		SegmentPair crossForwardNext, crossForwardPrevious, crossBackwardNext, crossBackwardPrevious;
		SegmentPair nodeToSecondStart, secondStartToNode, nodeToSecondEnd, secondEndToNode;
		SegmentPair crossForward, crossBackward;
		SegmentPair firstStartToNode, nodeToFirstEnd, firstEndToNode, nodeToFirstStart;
		SegmentPair oldForward = Graph.FindHalfEdge(firstStart, firstEnd);
		SegmentPair oldBackward = Graph.FindHalfEdge(firstEnd, firstStart);
		SegmentPair forwardNext = Graph[oldForward].Next;
		SegmentPair forwardPrevious = Graph[oldForward].Previous;
		SegmentPair backwardNext = Graph[oldBackward].Next;
		SegmentPair backwardPrevious = Graph[oldBackward].Previous;
		crossForwardNext = new SegmentPair();
		crossForwardPrevious = new SegmentPair();
		crossBackwardNext = new SegmentPair();
		crossBackwardPrevious = new SegmentPair();
		crossForward = new SegmentPair();
		crossBackward = new SegmentPair();
		bool hasCross = Graph.HasHalfEdge(secondStart, secondEnd);
		if (hasCross)
		{
			crossForward = Graph.FindHalfEdge(secondStart, secondEnd);
			crossBackward = Graph.FindHalfEdge(secondEnd, secondStart);
			crossForwardNext = Graph[crossForward].Next;
			crossForwardPrevious = Graph[crossForward].Previous;
			crossBackwardNext = Graph[crossBackward].Next;
			crossBackwardPrevious = Graph[crossBackward].Previous;
		}
		firstStartToNode = Graph.AddHalfEdge(firstStart, node);
		nodeToSecondStart = Graph.AddHalfEdge(node, secondStart);
		secondStartToNode = Graph.AddHalfEdge(secondStart, node);
		nodeToFirstEnd = Graph.AddHalfEdge(node, firstEnd);
		firstEndToNode = Graph.AddHalfEdge(firstEnd, node);
		nodeToSecondEnd = Graph.AddHalfEdge(node, secondEnd);
		secondEndToNode = Graph.AddHalfEdge(secondEnd, node);
		nodeToFirstStart = Graph.AddHalfEdge(node, firstStart);
		// An old half-edge whose neighbour was its own twin, as in a bare two-step loop, has that
		// neighbour replaced by the matching new spoke, because the twin is being removed.
		if (ReferenceEquals(forwardPrevious, oldBackward))
		{
			forwardPrevious = nodeToFirstStart;
		}
		if (ReferenceEquals(forwardNext, oldBackward))
		{
			forwardNext = firstEndToNode;
		}
		if (ReferenceEquals(backwardPrevious, oldForward))
		{
			backwardPrevious = nodeToFirstEnd;
		}
		if (ReferenceEquals(backwardNext, oldForward))
		{
			backwardNext = firstStartToNode;
		}
		if (hasCross)
		{
			if (ReferenceEquals(crossForwardPrevious, crossBackward))
			{
				crossForwardPrevious = nodeToSecondStart;
			}
			if (ReferenceEquals(crossForwardNext, crossBackward))
			{
				crossForwardNext = secondEndToNode;
			}
			if (ReferenceEquals(crossBackwardPrevious, crossForward))
			{
				crossBackwardPrevious = nodeToSecondEnd;
			}
			if (ReferenceEquals(crossBackwardNext, crossForward))
			{
				crossBackwardNext = secondStartToNode;
			}
		}
		else
		{
			// Without an existing vertical segment, each vertical spoke links to its own twin, so
			// a walk along it turns straight back.
			crossForwardNext = secondEndToNode;
			crossForwardPrevious = nodeToSecondStart;
			crossBackwardNext = secondStartToNode;
			crossBackwardPrevious = nodeToSecondEnd;
		}
		// The turns at the crossing are firstStart→node→secondStart, secondStart→node→firstEnd,
		// firstEnd→node→secondEnd and secondEnd→node→firstStart, and each spoke also joins the
		// saved outer neighbours.
		Graph[forwardPrevious].Next = firstStartToNode;
		Graph[firstStartToNode].Previous = forwardPrevious;
		Graph[firstStartToNode].Next = nodeToSecondStart;
		Graph[nodeToSecondStart].Previous = firstStartToNode;
		Graph[nodeToSecondStart].Next = crossBackwardNext;
		Graph[crossBackwardNext].Previous = nodeToSecondStart;
		Graph[crossForwardPrevious].Next = secondStartToNode;
		Graph[secondStartToNode].Previous = crossForwardPrevious;
		Graph[secondStartToNode].Next = nodeToFirstEnd;
		Graph[nodeToFirstEnd].Previous = secondStartToNode;
		Graph[nodeToFirstEnd].Next = forwardNext;
		Graph[forwardNext].Previous = nodeToFirstEnd;
		Graph[backwardPrevious].Next = firstEndToNode;
		Graph[firstEndToNode].Previous = backwardPrevious;
		Graph[firstEndToNode].Next = nodeToSecondEnd;
		Graph[nodeToSecondEnd].Previous = firstEndToNode;
		Graph[nodeToSecondEnd].Next = crossForwardNext;
		Graph[crossForwardNext].Previous = nodeToSecondEnd;
		Graph[crossBackwardPrevious].Next = secondEndToNode;
		Graph[secondEndToNode].Previous = crossBackwardPrevious;
		Graph[secondEndToNode].Next = nodeToFirstStart;
		Graph[nodeToFirstStart].Previous = secondEndToNode;
		Graph[nodeToFirstStart].Next = backwardNext;
		Graph[backwardNext].Previous = nodeToFirstStart;
		Graph.RemoveHalfEdge(firstStart, firstEnd);
		Graph.RemoveHalfEdge(firstEnd, firstStart);
		if (hasCross)
		{
			Graph.RemoveHalfEdge(secondStart, secondEnd);
			Graph.RemoveHalfEdge(secondEnd, secondStart);
		}
		// The crossing is recorded at its X on the horizontal piece and at its Y on the vertical
		// one, which are the values FindNeighbors compares against.
		firstEdge.Splits.Add(Tuple.Create(node, point.X));
		secondEdge.Splits.Add(Tuple.Create(node, point.Y));
	}

	/// <summary>
	/// Returns (upper, lower), the adjacent split vertices whose parameters strictly bracket the
	/// probe, or two nulls. It tries the top two entries first and then scans the sorted splits
	/// downward. Example: splits at 0, 4 and 10 with probe 7 take the fast path and return the
	/// vertices at 10 and 4. Probe 2 fails the fast path, and the scan stops at index 1, returning
	/// the vertices at 4 and 0.
	/// </summary>
	protected Tuple<PortLists, PortLists> FindNeighbors(Tuple<PortLists, double> probe, Boundary edge)
	{
		int index;
		Tuple<PortLists, double> last;
		Tuple<PortLists, double>[] splits;
		PortLists upper = null;
		PortLists lower = null;
		// Max is removed only to read the second-largest entry and is then added back. A probe
		// equal to a stored parameter matches no pair.
		last = edge.Splits.Max;
		edge.Splits.Remove(last);
		Tuple<PortLists, double> previous = edge.Splits.Max;
		edge.Splits.Add(last);
		if (last.Item2 > probe.Item2 && previous.Item2 < probe.Item2)
		{
			upper = last.Item1;
			lower = previous.Item1;
		}
		else
		{
			splits = edge.Splits.ToArray();
			for (index = splits.Length - 1; index > 0; index--)
			{
				if (splits[index].Item2 > probe.Item2 && splits[index - 1].Item2 < probe.Item2)
				{
					upper = splits[index].Item1;
					lower = splits[index - 1].Item1;
					break;
				}
			}
		}
		return new Tuple<PortLists, PortLists>(upper, lower);
	}
}
