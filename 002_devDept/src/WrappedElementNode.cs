/// <summary>
/// An element node backed by an ExtensionBlock. Count, sizes and offsets come from the block, with
/// sizes taken from its indices. CloneUnder copies the block, shares the dependency and mapping
/// collections with the copy, and recursively clones children under the new node. FromSource reads
/// the block with a false flag.
/// </summary>
sealed class WrappedElementNode : ElementNode
{
    private ExtensionBlock block;

    public WrappedElementNode(ExtensionBlock block)
    {
        this.block = block;
    }

    public override int GetCount()
    {
        return block.GetCount();
    }

    public override int[] GetSizes()
    {
        return block.GetIndices();
    }

    public override int[] GetOffsets()
    {
        return block.GetOffsets();
    }

    public override ElementNode CloneUnder(ElementNode parent)
    {
        WrappedElementNode node = new WrappedElementNode(block.Clone());
        node.SetDependencies(GetDependencies());
        node.SetMappings(GetMappings());
        node.SetParent(parent);
        foreach (ElementNode item in GetChildren())
        {
            node.AddChild(item.CloneUnder(node));
        }

        return node;
    }

    public static WrappedElementNode FromSource(DataSource source)
	{
		return new WrappedElementNode(ExtensionBlock.Read(source, false));
	}
}
