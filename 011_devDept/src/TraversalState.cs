/*
 * Mutable state for a traversal over a buffer's data, using a cursor, a target count and a
 * position range. It exposes two end tests: one based on counts, and one based on an explicit flag
 * or reaching the end position.
 */
using System;
using devDept.Geometry;

internal sealed class TraversalState
{
    public BufferAttribute Graph;
    public ColumnSource Cursor;
    public ColumnSource BaseCursor;
    public int Capacity;
    public long Target;
    public ulong Progress;
    public long Position;
    public long EndPosition;
    public bool IsDone;

    public TraversalState(BufferAttribute graph, ColumnSource cursor, int capacity, long target)
    {
        Graph = graph;
        Cursor = cursor;
        // BaseCursor keeps the starting cursor in case Cursor is later reassigned.
        BaseCursor = cursor;
        Capacity = capacity;
        Target = target;
        Progress = 0UL;
        Position = 0L;
        EndPosition = 0L;
        IsDone = false;
    }

    public bool HasReachedEnd()
    {
        // The traversal has reached its end once the cursor expects at least Target items, or,
        // failing that, once the active location count equals the stride.
        if (Cursor.ExpectedCount() >= (ulong)Target)
        {
            return true;
        }

        return Graph.Data.activeLocationsCount() == Graph.Data.stride();
    }

    public bool IsFinished()
    {
        if (IsDone)
        {
            return true;
        }

        // Position and EndPosition both start at 0, so a new state reports finished until
        // EndPosition is moved.
        return Position == EndPosition;
    }
}
