/*
 * Keeps a directed graph whose nodes and edges are dictionary keys mapped to per-item data. Each
 * node object carries its own outgoing (Primary) and incoming (Secondary) edge lists, which
 * AddEdge fills and the removal methods clear. GetNodes and GetEdges return fresh lists of the
 * keys, while GetEdgesOf hands back the node's live Primary list.
 */
using System.Collections.Generic;

internal sealed class GraphModel
{
	public Dictionary<EndpointPair2, EdgeInfo> EdgeData = new Dictionary<EndpointPair2, EdgeInfo>();
	public Dictionary<LinkLists, ItemCursor> NodeData = new Dictionary<LinkLists, ItemCursor>();

	public GraphModel()
	{
	}

	public LinkLists AddNode()
	{
		ItemCursor data = new ItemCursor();
		LinkLists node = new LinkLists();
		NodeData.Add(node, data);
		return node;
	}

	public EndpointPair2 AddEdge(LinkLists from, LinkLists to)
	{
		EdgeInfo info = new EdgeInfo();
		EndpointPair2 edge = new EndpointPair2(from, to);
		EdgeData.Add(edge, info);
		from.Primary.Add(edge);
		to.Secondary.Add(edge);
		return edge;
	}

	public List<LinkLists> GetNodes()
	{
		List<LinkLists> result = new List<LinkLists>();

		foreach (KeyValuePair<LinkLists, ItemCursor> pair in NodeData)
			result.Add(pair.Key);

		return result;
	}

	public List<EndpointPair2> GetEdgesOf(LinkLists node)
	{
		return node.Primary;
	}

	public List<EndpointPair2> GetEdges()
	{
		List<EndpointPair2> result = new List<EndpointPair2>();

		foreach (KeyValuePair<EndpointPair2, EdgeInfo> pair in EdgeData)
			result.Add(pair.Key);

		return result;
	}

	/// <summary>
	/// Removes every edge touching the node from EdgeData, then empties both of its lists; the node
	/// itself stays in NodeData.
	/// </summary>
	public void DetachNode(LinkLists node)
	{
		foreach (EndpointPair2 edge in node.Secondary)
			EdgeData.Remove(edge);

		foreach (EndpointPair2 edge in node.Primary)
			EdgeData.Remove(edge);

		node.Primary.Clear();
		node.Secondary.Clear();
	}

	public void RemoveNode(LinkLists node)
	{
		node.Secondary.Clear();
		node.Primary.Clear();
		NodeData.Remove(node);
	}

	public void RemoveEdge(LinkLists from, LinkLists to)
	{
		List<EndpointPair2> edges = GetEdgesOf(from);

		// Removing from the list being enumerated works only because the loop breaks straight
		// after; only the first edge to that target is removed.
		foreach (EndpointPair2 edge in edges)
		{
			if (ReferenceEquals(edge.Second, to))
			{
				edges.Remove(edge);
				EdgeData.Remove(edge);
				break;
			}
		}
	}
}
