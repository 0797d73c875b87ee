/// <summary>
/// Wraps a NodeData source and forwards count, index and range queries to it. Clone copies the
/// source, hands dependencies and mappings to the copy through its setters, and recursively clones
/// each child under the copy.
/// </summary>
internal sealed class NodeProxy : GraphNode
{
	NodeData _source;

	public NodeProxy(NodeData source)
	{
		_source = source;
	}

	public override int GetCount()
	{
		return _source.GetCount();
	}

	public override int[] GetIndices()
	{
		return _source.GetOffsets();
	}

	public override int[] GetRanges()
	{
		return _source.GetRanges();
	}

	public override GraphNode Clone(GraphNode parent)
	{
		NodeProxy copy = new NodeProxy(_source.Clone());
		copy.SetDependencies(GetDependencies());
		copy.SetMappings(GetMappings());
		copy.SetParent(parent);
		foreach (GraphNode child in GetChildren())
		{
			copy.AddChild(child.Clone(copy));
		}
		return copy;
	}

	public static NodeProxy Create(Reader reader)
	{
		return new NodeProxy(NodeData.Read(reader));
	}
}
