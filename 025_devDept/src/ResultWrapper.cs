/// <summary>
/// wraps a node that was read from a reader and forwards its queries to it.
/// </summary>
internal sealed class ResultWrapper : GraphNode
{
    /// <summary>
    /// All queries read through this node; the wrapper keeps no counts, keys or ranges of its own.
    /// </summary>
    private bki source;

    /// <summary>
    /// initializes a new instance of the <see cref="ResultWrapper"/> class.
    /// </summary>
    /// <param name="source">the wrapped node.</param>
    public ResultWrapper(bki source)
    {
        this.source = source;
    }

    /// <summary>
    /// gets the count of the source.
    /// </summary>
    /// <returns>the count.</returns>
    public override int GetCount()
    {
        return this.source.GetCount();
    }

    /// <summary>
    /// gets the keys of the source.
    /// </summary>
    /// <returns>the keys.</returns>
    public override int[] GetIndices()
    {
        return this.source.__ndac96722166370daa9619ed0();
    }

    /// <summary>
    /// gets the ranges of the source.
    /// </summary>
    /// <returns>the ranges.</returns>
    public override int[] GetRanges()
    {
        return this.source.GetRanges();
    }

    /// <summary>
    /// clones the node.
    /// </summary>
    /// <param name="recursion">the parent for the clone.</param>
    /// <returns>the clone.</returns>
    public override GraphNode Clone(GraphNode recursion)
    {
        // The wrapped node is cloned first, then dependencies, mappings and the given parent are
        // set on the clone before any child is added.
        var clone = new ResultWrapper(this.source.__ncbe8ecc29c1b9824c8ce0beb());
        clone.SetDependencies(this.GetDependencies());
        clone.SetMappings(this.GetMappings());
        clone.SetParent(recursion);

        //// clone the children
        foreach (GraphNode resource in this.GetChildren())
        {
            // Each child is cloned with the new wrapper as its parent, so the copied subtree
            // points at the clone and not at this node.
            clone.AddChild(resource.Clone(clone));
        }

        return clone;
    }

    /// <summary>
    /// Reading is left to bki.wtf; this method only wraps what it returns.
    /// </summary>
    public static ResultWrapper FromSource(Reader reader)
    {
        return new ResultWrapper(bki.wtf(reader));
    }
}
