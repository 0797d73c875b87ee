using System.Collections.Generic;

/// <summary>
/// holds a node together with an edge of a circular edge list.
/// </summary>
internal sealed class Face2
{
    /// <summary>
    /// represents an empty instance.
    /// </summary>
    public static readonly Face2 Empty;

    /// <summary>
    /// the index taken from the node.
    /// </summary>
    internal int Index;

    internal int unusedIndex;

    /// <summary>
    /// the node.
    /// </summary>
    internal NodeBase owner;

    /// <summary>
    /// the linked edge.
    /// </summary>
    internal Edge3 parent;

    /// <summary>
    /// the enabled flag.
    /// </summary>
    internal bool isEnabled;

    /// <summary>
    /// initializes static members of the <see cref="Face2"/> class.
    /// </summary>
    static Face2()
    {
        // Index is set to -1 afterwards; the constructor leaves it at 0 when there is no node.
        Empty = new Face2(null);
        Empty.Index = -1;
    }

    /// <summary>
    /// initializes a new instance of the <see cref="Face2"/> class.
    /// </summary>
    /// <param name="type">the node.</param>
    public Face2(NodeBase type)
        : this(type, null)
    {
    }

    /// <summary>
    /// initializes a new instance of the <see cref="Face2"/> class.
    /// </summary>
    /// <param name="type">the node.</param>
    /// <param name="linkedIterator">the linked edge.</param>
    public Face2(NodeBase type, Edge3 linkedIterator)
    {
        // New instances start enabled; Index is read from the node only when one is given.
        this.owner = type;
        this.parent = linkedIterator;
        this.isEnabled = true;

        if (type != null)
        {
            this.Index = type.xpg();
        }
    }

    /// <summary>
    /// gets the index.
    /// </summary>
    /// <returns>the index.</returns>
    public int GetIndex()
    {
        return this.Index;
    }

    /// <summary>
    /// sets the index.
    /// </summary>
    /// <param name="value">the value for the index.</param>
    public void SetIndex(int value)
    {
        this.Index = value;
    }

    /// <summary>
    /// gets the linked edge.
    /// </summary>
    /// <returns>the linked edge.</returns>
    public Edge3 GetParent()
    {
        return this.parent;
    }

    /// <summary>
    /// sets the linked edge.
    /// </summary>
    /// <param name="value">the value for the edge.</param>
    public void SetParent(Edge3 value)
    {
        this.parent = value;
    }

    /// <summary>
    /// gets the enabled flag.
    /// </summary>
    /// <returns>the enabled flag.</returns>
    public bool GetEnabled()
    {
        return this.isEnabled;
    }

    /// <summary>
    /// sets the enabled flag.
    /// </summary>
    /// <param name="value">the value for the enabled flag.</param>
    public void SetEnabled(bool value)
    {
        this.isEnabled = value;
    }

    /// <summary>
    /// enumerates the edges of the circular list, starting at the linked edge.
    /// </summary>
    /// <returns>all edges of the list.</returns>
    public IEnumerable<Edge3> EnumerateParents()
    {
        // Runs only when enumeration starts, so the edge used is the one linked at that time; a
        // missing edge throws there, not at the call.
        var linkedIterator = this.GetParent();
        // The loop ends on reaching an edge with the same uxr() value as the start; if the list
        // never returns to one, enumeration never ends.
        var key = linkedIterator.uxr();

        // The do-while always yields the start edge, even for a loop of a single edge.
        do
        {
            yield return linkedIterator;
            linkedIterator = linkedIterator.uyb();
        }
        while (linkedIterator.uxr() != key);
    }

    /// <summary>
    /// formats the instance.
    /// </summary>
    /// <returns>the formatted text.</returns>
    public override string ToString()
    {
        return string.Format(StringLookup.GetString(1159851952), this.Index);
    }
}
