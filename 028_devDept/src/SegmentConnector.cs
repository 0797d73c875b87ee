/*
 * Builds a graph of crossings between the nodes of two lists, vhd and vhe, and their edges.
 * BuildConnections first runs LinkCoincidentEdges, which scans vhe for each vhd edge, and then
 * LinkSplitEdges, which scans vhd for each vhe edge. Both drop Vertex points at the edge ends,
 * create crossing vertices through TryLinkNodes for the first and last overlapping node, and
 * record each crossed node in the edge's jwh list. A gap pass then links the nodes that lie
 * between two recorded crossings. BuildLinkGraph finally chains link pairs around each crossing,
 * using the neighbours that FindBoundingPoints picks on both edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SegmentConnector : SolverBase2 {
	public SegmentConnector() {
	}
	public override void Dispose()
	{ base.Dispose(); }
	/// <summary>
	/// Order matters here: the gap passes read the jwh lists that the two scans fill, and
	/// BuildLinkGraph reads the vertices that all three steps create.
	/// </summary>
	public override void BuildConnections()
	{ LinkCoincidentEdges(); LinkSplitEdges(); foreach (var node in vhd) {
				var edges = node.zuu.GetEnumerator();
				while (edges.MoveNext()) {
					if (edges.Current.jwh.Count > 1) {
						var links = edges.Current.jwh.GetEnumerator();
						links.MoveNext();
						// List<T>.Enumerator is a struct, so this assignment copies its position.
						// previous stays on the earlier jwh entry while links moves on, so each
						// pair of neighbouring crossings on the edge is visited once.
						var previous = links;
						while (links.MoveNext()) {
							var others = vhe.GetEnumerator();
							var currentIndex = -1;
							var previousIndex = -1;
							var index = -1;
							Node3 after = null;
							Node3 before = null;
							// Finds the vhe positions of both crossings; after is the node one
							// past the earlier crossing, and before is the node one short of the
							// later one.
							while (others.MoveNext()) {
								index += 1;
								if (others.Current == links.Current.Current) {
									currentIndex = index;
									before = vhe[currentIndex - 1];
								}

								if (others.Current == previous.Current.Current) {
									previousIndex = index;
									after = vhe[previousIndex + 1];
								}
							}

							var gap = currentIndex - previousIndex;
							// Example: with previousIndex 3 and currentIndex 7, gap is 4, so
							// vhe[4] is linked as after, vhe[6] as before, and the loop links
							// vhe[5]. With a gap of 2, after and before are the same node, vhe[4],
							// and the gap > 2 test stops it being tried twice.
							if (gap > 1) {
								// Picks the first edge of the vhe node whose Y span holds this
								// node's Y; if no edge qualifies, TryLinkNodes receives a finished
								// enumerator and links nothing.
								var leading = FindLeadingEdge(node, after);
								TryLinkNodes(node, after, edges, leading, LinkKind.Intermediate);
								// The neighbours just after the previous crossing and just before
								// the current one are linked first, then any segments between them.
								if (gap > 2) {
									leading = FindLeadingEdge(node, before);
									TryLinkNodes(node, before, edges, leading, LinkKind.Intermediate);
								}

								// Covers the positions strictly between after and before, so
								// together with the two calls above every node between the two
								// crossings is tried once.
								for (var step = previousIndex + 2; step < currentIndex - 1; step++) {
									leading = FindLeadingEdge(node, vhe[step]);
									TryLinkNodes(node, vhe[step], edges, leading, LinkKind.Intermediate);
								}
							}

							previous = links;
						}
					}
				}
			}

			// Mirrors the loop above with the roles swapped, but TryLinkNodes still takes the vhd
			// node and its edge first, so the crossing point keeps its X from the vhe node and its
			// Y and Z from the vhd node.
			foreach (var node in vhe) {
				var edges = node.zuu.GetEnumerator();
				while (edges.MoveNext()) {
					if (edges.Current.jwh.Count > 1) {
						var links = edges.Current.jwh.GetEnumerator();
						links.MoveNext();
						var previous = links;
						while (links.MoveNext()) {
							var others = vhd.GetEnumerator();
							var currentIndex = -1;
							var previousIndex = -1;
							var index = -1;
							Node3 after = null;
							Node3 before = null;
							while (others.MoveNext()) {
								index += 1;
								if (others.Current == links.Current.Current) {
									currentIndex = index;
									before = vhd[currentIndex - 1];
								}

								if (others.Current == previous.Current.Current) {
									previousIndex = index;
									after = vhd[previousIndex + 1];
								}
							}

							var gap = currentIndex - previousIndex;
							if (gap > 1) {
								var leading = FindLeadingEdgeOther(after, node);
								TryLinkNodes(after, node, leading, edges, LinkKind.Intermediate);
								if (gap > 2) {
									leading = FindLeadingEdgeOther(before, node);
									TryLinkNodes(before, node, leading, edges, LinkKind.Intermediate);
								}

								for (var step = previousIndex + 2; step < currentIndex - 1; step++) {
									leading = FindLeadingEdgeOther(vhd[step], node);
									TryLinkNodes(vhd[step], node, leading, edges, LinkKind.Intermediate);
								}
							}

							previous = links;
						}
					}
				}
			}

			BuildLinkGraph(); }
	/// <summary>
	/// For each vhd edge, finds the run of consecutive vhe nodes that IsOverlapX accepts and links
	/// only the first and last node of that run; the nodes in between are left to the gap pass.
	/// </summary>
	protected void LinkCoincidentEdges() {
		var nodes = vhd.GetEnumerator();
		while (nodes.MoveNext()) {
			var edges = nodes.Current.zuu.GetEnumerator();
			while (edges.MoveNext()) {
				var position = -1;
				var others = vhe.GetEnumerator();
				others.MoveNext();
				position += 1;
				var otherEdges = others.Current.zuu.GetEnumerator();
				var overlaps = IsOverlapX(others.Current, ref otherEdges, edges.Current, nodes.Current);
				// Stops at the first overlapping node; if no node overlaps, position ends at
				// vhe.Count and the edge is skipped.
				while (position < vhe.Count && !overlaps) {
					others.MoveNext();
					position += 1;
					if (position < vhe.Count) overlaps = IsOverlapX(others.Current, ref otherEdges, edges.Current, nodes.Current);
				}

				if (position < vhe.Count) {
					var start = new Coord3(nodes.Current.zuz(edges.Current.jwf));
					// Vertex points at both ends of the edge are given X parameters, like the
					// crossings on this edge, so they can serve as bounds in FindBoundingPoints.
					CreateVertex(start, edges.Current, start.X);
					var end = new Coord3(nodes.Current.zuz(edges.Current.jwe));
					CreateVertex(end, edges.Current, end.X);
					TryLinkNodes(nodes.Current, others.Current, edges, otherEdges, LinkKind.Coincident);
					// The stored enumerator is a copy fixed at this node, so its Current later
					// yields the crossed node; the Contains check keeps each crossing listed once.
					if (!edges.Current.jwh.Contains(others)) edges.Current.jwh.Add(others);
					if (!otherEdges.Current.jwh.Contains(nodes)) otherEdges.Current.jwh.Add(nodes);
					// Walks on while nodes keep overlapping and ends one past the run, so position
					// is stepped back to the run's last node. Example: if vhe[2] to vhe[4] overlap
					// and vhe[5] does not, position stops at 5 and last is vhe[4].
					overlaps = IsOverlapX(others.Current, ref otherEdges, edges.Current, nodes.Current);
					while (position < vhe.Count && overlaps) {
						others.MoveNext();
						position += 1;
						if (position < vhe.Count) overlaps = IsOverlapX(others.Current, ref otherEdges, edges.Current, nodes.Current);
					}

					position -= 1;
					var last = vhe[position];
					// otherEdges still holds the edge matched on the last overlapping node,
					// because IsOverlapX writes match only when it returns true. For a one-node
					// run, that edge's jwh already lists this node, so no second vertex is
					// created.
					TryLinkNodes(nodes.Current, last, edges, otherEdges, LinkKind.Coincident);
					// others has already moved past the run, so a fresh enumerator is advanced to
					// position to get an entry whose Current is the last node.
					var lastEntry = vhe.GetEnumerator();
					var index = -1;
					while (lastEntry.MoveNext()) {
						index += 1;
						if (index == position) break;
					}

					if (!edges.Current.jwh.Contains(lastEntry)) edges.Current.jwh.Add(lastEntry);
					if (!otherEdges.Current.jwh.Contains(nodes)) otherEdges.Current.jwh.Add(nodes);
				}
			}
		}
	}
	/// <summary>
	/// Mirrors LinkCoincidentEdges for vhe edges against vhd nodes using IsOverlapY. Here new jwh
	/// entries are inserted in sorted place, and only when TryLinkNodes actually created a vertex.
	/// </summary>
	protected void LinkSplitEdges() {
		var nodes = vhe.GetEnumerator();
		while (nodes.MoveNext()) {
			var edges = nodes.Current.zuu.GetEnumerator();
			while (edges.MoveNext()) {
				var position = -1;
				var others = vhd.GetEnumerator();
				others.MoveNext();
				position += 1;
				var otherEdges = others.Current.zuu.GetEnumerator();
				var overlaps = IsOverlapY(others.Current, ref otherEdges, edges.Current, nodes.Current);
				while (position < vhd.Count && !overlaps) {
					others.MoveNext();
					position += 1;
					if (position < vhd.Count) overlaps = IsOverlapY(others.Current, ref otherEdges, edges.Current, nodes.Current);
				}

				if (position < vhd.Count) {
					var start = new Coord3(nodes.Current.zuz(edges.Current.jwf));
					CreateVertex(start, edges.Current, start.Y);
					var end = new Coord3(nodes.Current.zuz(edges.Current.jwe));
					CreateVertex(end, edges.Current, end.Y);
					// The vhd node and its edge go first so that the crossing's X comes from the
					// vhe node, as in the other pass.
					var linked = TryLinkNodes(others.Current, nodes.Current, otherEdges, edges, LinkKind.Coincident);
					if (linked) {
						var index = 0;
						while (index < otherEdges.Current.jwh.Count) {
							var entry = otherEdges.Current.jwh[index];
							// Inserts keep jwh ordered by the crossing's X coordinate, which the
							// gap pass relies on when it compares neighbouring entries.
							if (entry.Current.zur.X > nodes.Current.zur.X) break;
							index += 1;
						}

						// Example: if the entries hold nodes at X 1, 4 and 7 and this node is at X
						// 5, index stops at 2 and the node goes between 4 and 7; a node with an
						// equal X goes after the existing entry.
						otherEdges.Current.jwh.Insert(index, nodes);
						index = 0;
						while (index < edges.Current.jwh.Count) {
							var entry = edges.Current.jwh[index];
							// The vhe edge's list is ordered by the Y of the crossed vhd node
							// instead.
							if (entry.Current.zur.Y > others.Current.zur.Y) break;
							index += 1;
						}

						edges.Current.jwh.Insert(index, others);
					}

					overlaps = IsOverlapY(others.Current, ref otherEdges, edges.Current, nodes.Current);
					while (position < vhd.Count && overlaps) {
						others.MoveNext();
						position += 1;
						if (position < vhd.Count) overlaps = IsOverlapY(others.Current, ref otherEdges, edges.Current, nodes.Current);
					}

					position -= 1;
					var last = vhd[position];
					var lastLinked = TryLinkNodes(last, nodes.Current, otherEdges, edges, LinkKind.Coincident);
					if (lastLinked) {
						// Same fresh-enumerator step as in LinkCoincidentEdges, giving an entry
						// fixed at the last overlapping vhd node.
						var lastEntry = vhd.GetEnumerator();
						var lastIndex = -1;
						while (lastEntry.MoveNext()) {
							lastIndex += 1;
							if (lastIndex == position) break;
						}

						var slot = 0;
						while (slot < otherEdges.Current.jwh.Count) {
							var entry = otherEdges.Current.jwh[slot];
							if (entry.Current.zur.X > nodes.Current.zur.X) break;
							slot += 1;
						}

						otherEdges.Current.jwh.Insert(slot, nodes);
						slot = 0;
						while (slot < edges.Current.jwh.Count) {
							var entry = edges.Current.jwh[slot];
							if (entry.Current.zur.Y > lastEntry.Current.zur.Y) break;
							slot += 1;
						}

						edges.Current.jwh.Insert(slot, lastEntry);
					}
				}
			}
		}
	}
	protected bool IsOverlapX(Node3 other, ref System.Collections.Generic.List<Edge2>.Enumerator match, Edge2 edge, Node3 node) {
		// True when other's fixed X falls within the edge's X span and one of other's edges
		// spans node's Y; match is then set to that edge.
		if (other.zur.X >= node.zuz(edge.jwf).X && other.zur.X <= node.zuz(edge.jwe).X) {
			var candidates = other.zuu.GetEnumerator();
			while (candidates.MoveNext()) {
				if (other.zuz(candidates.Current.jwf).Y <= node.zur.Y && other.zuz(candidates.Current.jwe).Y >= node.zur.Y) {
					match = candidates;
					return true;
				}
			}

			return false;
		} else return false;
	}
	protected bool IsOverlapY(Node3 other, ref System.Collections.Generic.List<Edge2>.Enumerator match, Edge2 edge, Node3 node) {
		// Same test with the axes swapped. The bounds are inclusive, so touching ends count, and a
		// span only matches when its jwf end has the smaller coordinate.
		if (other.zur.Y >= node.zuz(edge.jwf).Y && other.zur.Y <= node.zuz(edge.jwe).Y) {
			var candidates = other.zuu.GetEnumerator();
			while (candidates.MoveNext()) {
				if (other.zuz(candidates.Current.jwf).X <= node.zur.X && other.zuz(candidates.Current.jwe).X >= node.zur.X) {
					match = candidates;
					return true;
				}
			}

			return false;
		} else return false;
	}
	/// <summary>
	/// Returns an enumerator over other's edges, placed on the first edge whose Y span holds node's
	/// Y while one of node's edges spans other's X; the matched edge of node is discarded. If no
	/// edge qualifies, the loop runs past the end.
	/// </summary>
	protected System.Collections.Generic.List<Edge2>.Enumerator FindLeadingEdge(Node3 node, Node3 other) {
		var match = node.zuu.GetEnumerator();
		var candidates = other.zuu.GetEnumerator();
      candidates.MoveNext();
		var index = 0;
		while (index < other.zuu.Count && !(IsOverlapY(node, ref match, candidates.Current, other))) {
			candidates.MoveNext();
			index += 1;
		}

		var result = candidates;
		return result;
	}
	/// <summary>
	/// Same search with the roles turned: scans node's edges with IsOverlapX against other's edges.
	/// </summary>
	protected System.Collections.Generic.List<Edge2>.Enumerator FindLeadingEdgeOther(Node3 node, Node3 other) {
		var match = other.zuu.GetEnumerator();
		var candidates = node.zuu.GetEnumerator();
      candidates.MoveNext();
		var index = 0;
		while (index < node.zuu.Count && !(IsOverlapX(other, ref match, candidates.Current, node))) {
			candidates.MoveNext();
			index += 1;
		}

		var result = candidates;
		return result;
	}
	/// <summary>
	/// Adds a plain Vertex point to the edge's jwi list and to vhf. BuildLinkGraph never uses this
	/// kind as a centre, only as a corner.
	/// </summary>
	protected PointId CreateVertex(Coord3 point, Edge2 edge, double parameter) {
		var vertex = vhb.tfv();
		vhb[vertex].xfp = point;
		vhb[vertex].xfo = LinkKind.Vertex;
		edge.jwi.Add(Tuple.Create(vertex, parameter));
		vhf.Add(vertex);
		var result = vertex;
		return result;
	}
	protected bool TryLinkNodes(Node3 node, Node3 other, System.Collections.Generic.List<Edge2>.Enumerator edge, System.Collections.Generic.List<Edge2>.Enumerator otherEdge, LinkKind kind) {
		// A leading edge enumerator that has moved past its end found no edge, so nothing is linked.
		if (edge.Current == null || otherEdge.Current == null) return false;
		// Returns false when otherEdge's jwh already lists node.
		foreach (var entry in otherEdge.Current.jwh) {
			if (entry.Current == node) return false;
		}

		// The crossing point takes X from other and Y and Z from node.
		var point = new Coord3(other.zur.X, node.zur.Y, node.zur.Z);
		var vertex = vhb.tfv();
		vhb[vertex].xfp = point;
		vhb[vertex].xfo = kind;
		// The enumerators are stored by value and stay on these two edges; BuildLinkGraph reads
		// their Current.
		vhb[vertex].xfs = edge;
		vhb[vertex].xft = otherEdge;
		// Each edge stores the vertex with its own parameter, X for one and Y for the other,
		// which FindBoundingPoints compares.
		edge.Current.jwi.Add(Tuple.Create(vertex, point.X));
		otherEdge.Current.jwi.Add(Tuple.Create(vertex, point.Y));
		return true;
	}
	/// <summary>
	/// For each crossing vertex, finds its neighbours on both edges, reuses or creates a link pair
	/// to each one, then chains the pairs into a ring.
	/// </summary>
	protected void BuildLinkGraph() {
		var vertices = vhb.tgb();
		foreach (var vertex in vertices) {
			if (vhb[vertex].xfo == LinkKind.Coincident || vhb[vertex].xfo == LinkKind.Intermediate) {
				var corners = new List<PointId>();
				var incoming = new List<Link2>();
				var outgoing = new List<Link2>();
				// xfs is the vhd-side edge, parameterised by X, and xft is the vhe-side edge,
				// parameterised by Y, matching the parameters that TryLinkNodes stored.
				var first = FindBoundingPoints(Tuple.Create(vertex, vhb[vertex].xfp.X), vhb[vertex].xfs.Current, false);
				var second = FindBoundingPoints(Tuple.Create(vertex, vhb[vertex].xfp.Y), vhb[vertex].xft.Current, false);
				// The order is: lower neighbour on the first edge, upper on the second, upper on
				// the first, then lower on the second, alternating both edge and side; the ring
				// below follows this order.
				corners.Add(first.Item2);
				corners.Add(second.Item1);
				corners.Add(first.Item1);
				corners.Add(second.Item2);
				foreach (var corner in corners) {
					Link2 inward, outward;
					if (vhb.tgk(corner, vertex)) {
						inward = vhb.tgi(corner, vertex);
						outward = vhb.tgi(vertex, corner);
						incoming.Add(inward);
						outgoing.Add(outward);
					} else {
						inward = vhb.tfw(corner, vertex);
						outward = vhb.tfw(vertex, corner);
						incoming.Add(inward);
						outgoing.Add(outward);
					}

					// A plain Vertex corner has no ring of its own, so its inward and outward
					// links are joined to each other here.
					if (vhb[corner].xfo == LinkKind.Vertex) {
						vhb[inward].yrk = outward;
						vhb[outward].yrj = inward;
					}
				}

				var incomingLinks = incoming.GetEnumerator();
				var outgoingLinks = outgoing.GetEnumerator();
            var previous = incomingLinks;
				// next is a copy of outgoingLinks, so moving it reads the following outgoing link
				// without advancing the loop. With four corners, incoming i leads through yrj to
				// outgoing i+1, and outgoing i leads through yrk back to incoming i-1, with the
				// first and last entries wrapping to each other.
				while (incomingLinks.MoveNext() && outgoingLinks.MoveNext()) {
					var next = outgoingLinks;
					if (ReferenceEquals(incomingLinks.Current, incoming[0])) {
						next.MoveNext();
						vhb[incomingLinks.Current].yrj = next.Current;
						vhb[outgoingLinks.Current].yrk = incoming[incoming.Count - 1];
					} else if (ReferenceEquals(incomingLinks.Current, incoming[incoming.Count - 1])) {
						vhb[incomingLinks.Current].yrj = outgoing[0];
						vhb[outgoingLinks.Current].yrk = previous.Current;
					} else {
						next.MoveNext();
						vhb[incomingLinks.Current].yrj = next.Current;
						vhb[outgoingLinks.Current].yrk = previous.Current;
					}

					previous = incomingLinks;
				}
			}
		}
	}
	/// <summary>
	/// Takes the first stored entry at or beyond the reference, then the first stored entry beyond
	/// it and the last stored entry below it, and returns them as (upper, lower); with inclusive
	/// set, the match itself is the upper. Example: with jwi holding 0, 2, 5, 9 in that order and a
	/// reference of 5, the match is 5, upper is 9 and lower is 2. Selection follows stored order,
	/// and First or Last throws when a side has no entry.
	/// </summary>
	protected Tuple<PointId, PointId> FindBoundingPoints(Tuple<PointId, double> reference, Edge2 edge, bool inclusive) {
		var nearest = edge.jwi.ToList().Where(point => point.Item2 >= reference.Item2).First();
		var after = edge.jwi.ToList().Where(point => point.Item2 > nearest.Item2).First();
		var before = edge.jwi.ToList().Where(point => point.Item2 < nearest.Item2).Last();
		Tuple<PointId, double> upper;
		if (inclusive) {
			upper = nearest;
		} else {
			upper = after;
		}

		var lower = before;
		var bounds = Tuple.Create(upper.Item1, lower.Item1);
		return bounds;
	}
}
