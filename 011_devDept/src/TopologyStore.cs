/*
 * Stores nodes and groups whose variable-length slots live in shared flat lists. Each record keeps
 * a start offset (matchIndex, Left, Right) and a count, and slot access adds the slot number to
 * that offset. Allocation appends to the end of the lists, with new slots set to −1. Clear empties
 * every list except patterns.
 */
using System.Collections.Generic;

internal sealed class TopologyStore
{
	private IList<MatchState> nodes;

	private IList<NodeRecord> groups;

	private IList<int> nodeLinks;

	private IList<int> groupLinks;

	private IList<int> groupEdges;

	private IList<BitSet> patterns;

	public void Clear()
	{
		nodes.Clear();
		groups.Clear();
		nodeLinks.Clear();
		groupLinks.Clear();
		groupEdges.Clear();
	}

	public BitSet AddPattern()
	{
		BitSet pattern = new BitSet();
		patterns.Add(pattern);
		return pattern;
	}

	public int GetNodeSection(int node)
	{
		return nodes[node].matchCount;
	}

	public int GetGroupIndex(int group)
	{
		return groups[group].Index;
	}

	public int GetNodeLink(int node, int slot)
	{
		return nodeLinks[nodes[node].matchIndex + slot];
	}

	public int GetGroupLink(int group, int slot)
	{
		return groupLinks[groups[group].Left + slot];
	}

	public int NodeCount()
	{
		return nodes.Count;
	}

	public int GroupCount()
	{
		return groups.Count;
	}

	public int EdgeCount()
	{
		return groupEdges.Count;
	}

	public int GetGroupParent(int group)
	{
		return groups[group].Parent;
	}

	/// <summary>
	/// The new state always goes at the end of nodes, so its index is the number of earlier AddNode
	/// calls, and node is not read. Slots are allocated only when linkCount differs from the new
	/// state's matchCount.
	/// </summary>
	public bool AddNode(int node, int linkCount, int extent)
	{
		MatchState state = new MatchState();
		nodes.Add(state);
		if (state.matchCount != linkCount)
		{
			state.matchCount = linkCount;
			state.candidateCount = extent;
			state.matchIndex = nodeLinks.Count;
			while (state.matchIndex + linkCount > nodeLinks.Count)
			{
				nodeLinks.Add(0);
			}
			for (int i = state.matchIndex; i < state.matchIndex + linkCount; i++)
			{
				nodeLinks[i] = -1;
			}
		}
		return true;
	}

	public void SetNodeAnchor(int node, int anchor)
	{
		nodes[node].candidateIndex = anchor;
	}

	public void SetNodeExtent(int node, int extent)
	{
		nodes[node].candidateCount = extent;
	}

	/// <summary>
	/// Out-of-range nodes give −1 here and 0 from GetNodeExtent. The other accessors index the
	/// lists directly.
	/// </summary>
	public int GetNodeAnchor(int node)
	{
		int result = -1;
		if (node >= 0 && node < nodes.Count)
		{
			result = nodes[node].candidateIndex;
		}
		return result;
	}

	public bool IsGroupActive(int group)
	{
		bool result = false;
		if (group >= 0 && group < groups.Count)
		{
			result = groups[group].Index != 0;
		}
		return result;
	}

	/// <summary>
	/// This overload always appends. The BitSet overload places the record at index group, padding
	/// with empty records and reusing one whose Index already equals linkCount.
	/// </summary>
	public void AddGroup(int group, int linkCount, int edgeCount, long mask, int level)
	{
		NodeRecord record = new NodeRecord();
		groups.Add(record);
		if (record.Index != linkCount)
		{
			record.Index = linkCount;
			record.Parent = linkCount;
			record.Count = edgeCount;
			record.Level = level;
			record.Cost = mask;
			record.Left = groupLinks.Count;
			record.Right = groupEdges.Count;
			while (record.Left + linkCount > groupLinks.Count)
			{
				groupLinks.Add(0);
			}
			if (edgeCount > 0)
			{
				while (record.Right + edgeCount > groupEdges.Count)
				{
					groupEdges.Add(0);
				}
			}
			for (int i = record.Left; i < record.Left + linkCount; i++)
			{
				groupLinks[i] = -1;
			}
			for (int j = record.Right; j < record.Right + edgeCount; j++)
			{
				groupEdges[j] = -1;
			}
		}
	}

	public void AddGroup(int group, int linkCount, int edgeCount, BitSet mask, int level)
	{
		while (groups.Count <= group)
		{
			groups.Add(new NodeRecord());
		}
		NodeRecord record = groups[group];
		if (record.Index != linkCount)
		{
			record.Index = linkCount;
			record.Parent = linkCount;
			record.Count = edgeCount;
			record.Level = level;
			record.Payload = new BitSet(mask);
			record.Left = groupLinks.Count;
			record.Right = groupEdges.Count;
			while (record.Left + linkCount > groupLinks.Count)
			{
				groupLinks.Add(0);
			}
			if (edgeCount > 0)
			{
				while (record.Right + edgeCount > groupEdges.Count)
				{
					groupEdges.Add(0);
				}
			}
			for (int i = record.Left; i < record.Left + linkCount; i++)
			{
				groupLinks[i] = -1;
			}
			for (int j = record.Right; j < record.Right + edgeCount; j++)
			{
				groupEdges[j] = -1;
			}
		}
	}

	public void SetGroupEdge(int group, int slot, int value)
	{
		NodeRecord record = groups[group];
		groupEdges[record.Right + slot] = value;
	}

	public bool SetNodeLink(int node, int slot, int value)
	{
		MatchState state = nodes[node];
		nodeLinks[state.matchIndex + slot] = value;
		return true;
	}

	/// <summary>
	/// Parent starts at linkCount and drops by one for each write that changes a slot's value.
	/// Three slots each changed once from −1 leave it at 0. Rewriting the same value does not
	/// count.
	/// </summary>
	public bool SetGroupLink(int group, int slot, int value)
	{
		NodeRecord record = groups[group];
		if (groupLinks[record.Left + slot] != value)
		{
			record.Parent--;
		}
		groupLinks[record.Left + slot] = value;
		return true;
	}

	public int FindGroupLinkIndex(int group, int value)
	{
		NodeRecord record = groups[group];
		int linkCount = record.Index;
		int result = -1;
		for (int i = 0; i < linkCount; i++)
		{
			if (groupLinks[i + record.Left] == value)
			{
				result = i;
				break;
			}
		}
		return result;
	}

	public int FindNodeLinkIndex(int node, int value)
	{
		MatchState state = nodes[node];
		for (int i = 0; i < state.matchCount; i++)
		{
			if (nodeLinks[i + state.matchIndex] == value)
			{
				return i;
			}
		}
		return -1;
	}

	public int GetNodeExtent(int node)
	{
		int result = 0;
		if (node >= 0 && node < nodes.Count)
		{
			result = nodes[node].candidateCount;
		}
		return result;
	}

	/// <summary>
	/// edge counts set mask bits up to slot i, using Cost for at most 64 links and Payload
	/// otherwise. It starts at −1 and is wrapped by adding Count. Example: Count 2, only bit 1 set,
	/// and the match at slot 0 gives edge −1, then 1, so groupEdges[Right+1] is returned.
	/// </summary>
	public int FindGroupEdge(int value, int group)
	{
		NodeRecord record = groups[group];
		if (record.Count <= 0)
		{
			return -1;
		}
		int linkCount = record.Index;
		int edge = -1;
		for (int i = 0; i < linkCount; i++)
		{
			int bit = i;
			if (linkCount <= 64)
			{
				if ((record.Cost & (1L << bit)) != 0)
				{
					edge++;
				}
			}
			else if (record.Payload.IsBitSet(bit))
			{
				edge++;
			}
			while (edge < 0)
			{
				edge += record.Count;
			}
			if (groupLinks[record.Left + i] == value)
			{
				return groupEdges[record.Right + edge % record.Count];
			}
		}
		return -1;
	}

	public NodeRecord GetGroup(int group)
	{
		return groups[group];
	}

	public int PatternCount()
	{
		return patterns.Count;
	}

	public TopologyStore()
	{
		nodes = new List<MatchState>();
		groups = new List<NodeRecord>();
		nodeLinks = new List<int>();
		groupLinks = new List<int>();
		groupEdges = new List<int>();
		patterns = new List<BitSet>();
	}
}
