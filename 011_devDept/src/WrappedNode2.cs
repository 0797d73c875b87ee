/*
 * Presents a Block2 as a GraphNode, taking count, shape and strides from the block's Count,
 * Indices and Offsets.
 */
using System;

sealed class WrappedNode2 :
    GraphNode
{
    private Block2 block;
    public WrappedNode2(Block2 source)
    {
        block = source;
    }

    [System.Runtime.CompilerServices.SpecialName]
    override public int Count()
    {
        return block.Count();
    }

    [System.Runtime.CompilerServices.SpecialName]
    override public int[] GetShape()
    {
        return block.Indices();
    }

    [System.Runtime.CompilerServices.SpecialName]
    override public int[] GetStrides()
    {
        return block.Offsets();
    }

    /// <summary>
    /// Copies the subtree: the block is cloned, dependencies and mappings are handed over from this
    /// node, and the parent is set. Each child is then cloned recursively with the new copy as its
    /// parent.
    /// </summary>
    override public GraphNode CloneWith(
        GraphNode parent)
    {
        WrappedNode2 copy = new WrappedNode2(block.Clone());
        copy.SetDependencies(
            GetDependencies());
        copy.SetMappings(
            GetMappings());
        copy.SetParent(parent);
        foreach (GraphNode child in GetChildren())
        {
            copy.AddChild(
                child.CloneWith(copy));
        }

        return copy;
    }

    /// <summary>
    /// Reads the block from source with the flag false and wraps it.
    /// </summary>
    static public WrappedNode2 FromSource(ParameterBlock source)
    {
        return new WrappedNode2(Block2.Read(source, false));
    }
}
