/*
 * A directed graph whose node and edge objects are themselves the dictionary keys: NodeData and
 * EdgeData map each one to its data object, and each node also keeps its own Inputs and Outputs
 * edge lists. AddEdge appends an edge to start.Inputs, which is why GetOutgoingEdges returns
 * Inputs for edges leaving a node. DetachNode drops a node's edges from EdgeData and clears its
 * lists. RemoveNode clears the lists and drops only the node entry.
 */
using System.Collections.Generic;

#region ConnectivityGraph

internal sealed class ConnectivityGraph
{
	public Dictionary<SegmentPair, BranchPair> EdgeData = new Dictionary<SegmentPair, BranchPair>();
	public Dictionary<PortLists, VertexData> NodeData = new Dictionary<PortLists, VertexData>();

	public ConnectivityGraph()
	{
	}

	public PortLists AddNode()
	{
		VertexData vertexData = new VertexData();
		PortLists node = new PortLists();
		NodeData.Add(node, vertexData);
		return node;
	}

	/// <summary>
	/// The edge is stored in start.Inputs, not Outputs; GetOutgoingEdges and RemoveEdge both rely
	/// on that placement.
	/// </summary>
	public SegmentPair AddEdge(PortLists start, PortLists end)
	{
		BranchPair edgeData = new BranchPair();
		SegmentPair edge = new SegmentPair(start, end);
		EdgeData.Add(edge, edgeData);
		start.Inputs.Add(edge);
		end.Outputs.Add(edge);
		return edge;
	}

	public List<PortLists> GetNodes()
	{
		List<PortLists> list = new List<PortLists>();
		foreach (KeyValuePair<PortLists, VertexData> current in NodeData)
		{
			list.Add(current.Key);
		}
		return list;
	}

	public List<SegmentPair> GetOutgoingEdges(PortLists node)
	{
		return node.Inputs;
	}

	public List<SegmentPair> GetAllEdges()
	{
		List<SegmentPair> list = new List<SegmentPair>();
		foreach (KeyValuePair<SegmentPair, BranchPair> current in EdgeData)
		{
			list.Add(current.Key);
		}
		return list;
	}

	public void DetachNode(PortLists node)
	{
		foreach (SegmentPair current in node.Outputs)
		{
			EdgeData.Remove(current);
		}
		foreach (SegmentPair current2 in node.Inputs)
		{
			EdgeData.Remove(current2);
		}
		node.Inputs.Clear();
		node.Outputs.Clear();
	}

	public void RemoveNode(PortLists node)
	{
		node.Outputs.Clear();
		node.Inputs.Clear();
		NodeData.Remove(node);
	}

	/// <summary>
	/// Compares each edge's Second with end and removes only the first match, from start's list and
	/// from EdgeData. The break is needed because the list is changed inside the foreach.
	/// </summary>
	public void RemoveEdge(PortLists start, PortLists end)
	{
		List<SegmentPair> edges = GetOutgoingEdges(start);
		foreach (SegmentPair current2 in edges)
		{
			if (current2.Second == end)
			{
				edges.Remove(current2);
				EdgeData.Remove(current2);
				break;
			}
		}
	}
}
#endregion //ConnectivityGraph
