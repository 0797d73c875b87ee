/*
 * Holds a VertexState owner, two positions over Boundary lists and its own Coord3 context, which
 * constructors fill by copying from the argument. Every constructor stamps an id from the static
 * counter.
 */
using System.Collections.Generic;

internal sealed class ItemCursor
{
    public VertexState owner;
    public int id;
    public List<Boundary>.Enumerator firstRange;
    public List<Boundary>.Enumerator secondRange;
    public Coord3 context = new Coord3();

    public ItemCursor()
    {
        AssignId();
    }

    public ItemCursor(Coord3 context, VertexState owner)
    {
        this.context.CopyFrom(context);
        this.owner = owner;
        AssignId();
    }

    public ItemCursor(Coord3 context, VertexState owner, List<Boundary>.Enumerator firstRange, List<Boundary>.Enumerator secondRange)
    {
        this.firstRange = firstRange;
        this.secondRange = secondRange;
        this.context.CopyFrom(context);
        this.owner = owner;
        AssignId();
    }

    public static int nextId = 0;

    /// <summary>
    /// Ids rise by one across all instances in construction order: 0, 1, 2 and so on.
    /// </summary>
    public void AssignId()
    {
        id = nextId;
        nextId++;
    }
}
