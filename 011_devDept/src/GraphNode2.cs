/*
 * A graph node with three fixed slots each for points, links and child states. It exposes level,
 * rank and weight through the IIndexedValues get/set overloads. Neighbour lookups go through the
 * links and children slots and report "absent" as null or -1 whenever the referenced cell's Id or
 * edge's hashValue is -1. Id is kept separately and drives hashing and formatting.
 */
using System;

internal sealed class GraphNode2 : IIndexedValues
{
    internal int Id;

    internal int level;

    internal Edge3[] links = null;

    internal TaggedPlanePoint[] elements = null;
    internal CursorState[] children = null;

    internal int rank;

    internal double weight;
    internal bool isMarked;

    public GraphNode2() : base()
    {
        // Each array has length 3, so index arguments outside 0..2 throw.
        this.elements = new TaggedPlanePoint[3];
        this.children = new CursorState[3];

        this.links = new Edge3[3];
    }

    /// <summary>
    /// Index, Count and Tolerance read and write level, rank and weight respectively; they never
    /// touch Id.
    /// </summary>
    public int Index() { return level; }

    public void Index(int value) { level = value; }

    public int Count() { return rank; }

    public void Count(int value) { rank = value; }

    public double Tolerance() { return weight; }

    public void Tolerance(double value) { weight = value; }

    public TaggedPlanePoint GetPoint(int index) { return elements[index]; }

    public int ComputeOffset(int index) { return elements[index].Id; }
    public IIndexedValues SliceAt(int index)
    {
        // A linked cell whose Id is -1 marks the slot as empty, so null is returned instead of the
        // cell.
        if (links[index].Cell.Id != -1)
        {
            return links[index].Cell;
        }
        return null;
    }
    public int ComputeStride(int index)
    {
        if (links[index].Cell.Id != -1)
        {
            // Returns the neighbour's level, the same value its Index() gives, or -1 for an empty
            // slot.
            return links[index].Cell.level;
        }
        return -1;
    }

    /// <summary>
    /// An edge whose hashValue is -1 counts as absent.
    /// </summary>
    public IElementSource GetView(int index)
    {
        if (children[index].Edge.hashValue != -1)
        {
            return children[index].Edge;
        }
        return null;
    }

    public override int GetHashCode()
    {
        // The hash code is Id alone, so nodes with the same Id hash alike.
        return this.Id;
    }

    public override string ToString()
    {
        return string.Format(StringResources.GetString(923196624), this.Id);
    }
} // internal sealed class GraphNode2 : IIndexedValues
