/*
 * Acts as a cursor on one side of a three-sided GraphNode2 cell. Cell picks the cell, and Edge,
 * from 0 to 2, picks the slot used in that cell's elements, links and children arrays. Rotations
 * step Edge around the same cell through the two index tables, while twin moves follow links[Edge]
 * to the neighbouring cell's matching cursor; compound moves chain these steps. Each move has two
 * forms: the ref form writes the result into hr and leaves this cursor alone, and the
 * parameterless form moves this cursor. Setters write through to the shared GraphNode2, so every
 * cursor on that cell sees the change.
 */
using System.Diagnostics;

internal struct Edge3
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal GraphNode2 Cell;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int Edge;

    /// <summary>
    /// Cyclic successor of a side index: 0 to 1, 1 to 2, 2 to 0. PreviousIndex is its inverse, so
    /// one step of each returns to the start.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly int[] NextIndex = new int[3] { 1, 2, 0 };

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly int[] PreviousIndex = new int[3] { 2, 0, 1 };

    public GraphNode2 GetCell()
    {
        return this.Cell;
    }

    public void SetCell(GraphNode2 tr)
    {
        this.Cell = tr;
    }

    public override string ToString()
    {
        // Chooses between two resource strings; the second is a format filled with the cell's Id.
        if (this.Cell == null)
        {
            return StringResources.GetString(923196689);
        }
        return string.Format(StringResources.GetString(923196654), this.Cell.Id);
    }

    public void MoveToTwin(ref Edge3 hr)
    {
        // links[Edge] stores the neighbour's cell and side as an Edge3 value, so copying both
        // fields puts hr on the twin.
        hr.Cell = this.Cell.links[this.Edge].Cell;
        hr.Edge = this.Cell.links[this.Edge].Edge;
    }

    public void MoveToTwin()
    {
        // The old side is saved before Edge changes, and Edge is updated before Cell, so both
        // reads use the original cell's link entry.
        int num = this.Edge;
        this.Edge = this.Cell.links[num].Edge;
        this.Cell = this.Cell.links[num].Cell;
    }

    public void RotateNext(ref Edge3 hr)
    {
        hr.Cell = this.Cell;
        hr.Edge = NextIndex[this.Edge];
    }

    public void RotateNext()
    {
        this.Edge = NextIndex[this.Edge];
    }

    public void RotatePrevious(ref Edge3 hr)
    {
        hr.Cell = this.Cell;
        hr.Edge = PreviousIndex[this.Edge];
    }

    public void RotatePrevious()
    {
        this.Edge = PreviousIndex[this.Edge];
    }

    public void RotatePreviousTwin(ref Edge3 hr)
    {
        hr.Cell = this.Cell;
        // Rotates back one side, then crosses to that side's twin; the order matters because the
        // twin is looked up from the rotated side.
        hr.Edge = PreviousIndex[this.Edge];
        int edge = hr.Edge;
        hr.Edge = hr.Cell.links[edge].Edge;
        hr.Cell = hr.Cell.links[edge].Cell;
    }

    public void RotatePreviousTwin()
    {
        this.Edge = PreviousIndex[this.Edge];
        int edge = this.Edge;
        this.Edge = this.Cell.links[edge].Edge;
        this.Cell = this.Cell.links[edge].Cell;
    }

    public void TwinThenNext(ref Edge3 hr)
    {
        hr.Cell = this.Cell.links[this.Edge].Cell;
        hr.Edge = this.Cell.links[this.Edge].Edge;
        // The order here is the reverse: cross first, then step the twin's side within the
        // neighbouring cell.
        hr.Edge = NextIndex[hr.Edge];
    }

    public void TwinThenNext()
    {
        int edge = this.Edge;
        this.Edge = this.Cell.links[edge].Edge;
        this.Cell = this.Cell.links[edge].Cell;
        this.Edge = NextIndex[this.Edge];
    }

    public void TwinThenPrevious(ref Edge3 hr)
    {
        hr.Cell = this.Cell.links[this.Edge].Cell;
        hr.Edge = this.Cell.links[this.Edge].Edge;
        hr.Edge = PreviousIndex[hr.Edge];
    }

    public void TwinThenPrevious()
    {
        int edge = this.Edge;
        this.Edge = this.Cell.links[edge].Edge;
        this.Cell = this.Cell.links[edge].Cell;
        this.Edge = PreviousIndex[this.Edge];
    }

    public void NextTwin(ref Edge3 hr)
    {
        hr.Cell = this.Cell;
        hr.Edge = NextIndex[this.Edge];
        int edge = hr.Edge;
        hr.Edge = hr.Cell.links[edge].Edge;
        hr.Cell = hr.Cell.links[edge].Cell;
    }

    public void NextTwin()
    {
        this.Edge = NextIndex[this.Edge];
        int edge = this.Edge;
        this.Edge = this.Cell.links[edge].Edge;
        this.Cell = this.Cell.links[edge].Cell;
    }

    public void TwinNextTwin(ref Edge3 hr)
    {
        hr.Cell = this.Cell.links[this.Edge].Cell;
        hr.Edge = this.Cell.links[this.Edge].Edge;
        hr.Edge = NextIndex[hr.Edge];
        int edge = hr.Edge;
        hr.Edge = hr.Cell.links[edge].Edge;
        hr.Cell = hr.Cell.links[edge].Cell;
    }

    public void TwinNextTwin()
    {
        int edge = this.Edge;
        this.Edge = this.Cell.links[edge].Edge;
        this.Cell = this.Cell.links[edge].Cell;
        this.Edge = NextIndex[this.Edge];
        edge = this.Edge;
        this.Edge = this.Cell.links[edge].Edge;
        this.Cell = this.Cell.links[edge].Cell;
    }

    public void TwinPreviousTwin(ref Edge3 hr)
    {
        hr.Cell = this.Cell.links[this.Edge].Cell;
        hr.Edge = this.Cell.links[this.Edge].Edge;
        hr.Edge = PreviousIndex[hr.Edge];
        int edge = hr.Edge;
        hr.Edge = hr.Cell.links[edge].Edge;
        hr.Cell = hr.Cell.links[edge].Cell;
    }

    public void TwinPreviousTwin()
    {
        int edge = this.Edge;
        this.Edge = this.Cell.links[edge].Edge;
        this.Cell = this.Cell.links[edge].Cell;
        this.Edge = PreviousIndex[this.Edge];
        edge = this.Edge;
        this.Edge = this.Cell.links[edge].Edge;
        this.Cell = this.Cell.links[edge].Cell;
    }

    public TaggedPlanePoint GetNextVertex()
    {
        return this.Cell.elements[NextIndex[this.Edge]];
    }

    public TaggedPlanePoint GetPreviousVertex()
    {
        return this.Cell.elements[PreviousIndex[this.Edge]];
    }

    public TaggedPlanePoint GetVertex()
    {
        return this.Cell.elements[this.Edge];
    }

    public void CopyTo(ref Edge3 hr)
    {
        hr.Cell = this.Cell;
        hr.Edge = this.Edge;
    }

    public bool IsSameEdge(Edge3 other)
    {
        if (this.Cell == other.Cell)
        {
            return this.Edge == other.Edge;
        }
        return false;
    }

    internal void SetNextVertex(TaggedPlanePoint v)
    {
        this.Cell.elements[NextIndex[this.Edge]] = v;
    }

    internal void SetPreviousVertex(TaggedPlanePoint v)
    {
        this.Cell.elements[PreviousIndex[this.Edge]] = v;
    }

    internal void SetVertex(TaggedPlanePoint v)
    {
        this.Cell.elements[this.Edge] = v;
    }

    internal void LinkTwin(ref Edge3 hr)
    {
        // Writes the pairing in both directions, so a later MoveToTwin from either side reaches
        // the other.
        this.Cell.links[this.Edge].Cell = hr.Cell;
        this.Cell.links[this.Edge].Edge = hr.Edge;
        hr.Cell.links[hr.Edge].Cell = this.Cell;
        hr.Cell.links[hr.Edge].Edge = this.Edge;
    }

    internal void SetCellOfEdge(GraphNode2 t)
    {
        this.Cell.links[this.Edge].Cell = t;
        // Stores t with side 0 as this side's neighbour.
        this.Cell.links[this.Edge].Edge = 0;
    }

    internal void MarkCell()
    {
        this.Cell.isMarked = true;
    }

    internal void UnmarkCell()
    {
        this.Cell.isMarked = false;
    }

    internal bool IsCellMarked()
    {
        return this.Cell.isMarked;
    }

    internal void GetAttribute(ref CursorState d)
    {
        d = this.Cell.children[this.Edge];
    }

    internal void SetAttribute(ref CursorState d)
    {
        this.Cell.children[this.Edge] = d;
        // Besides storing d, this stores a copy of this cursor (Edge3 is a struct) in the owner's
        // slots at d.Side, so the attribute can reach back to this side.
        d.Edge.slots[d.Side] = this;
    }

    internal void SetAttributeOwner(Contour2 f)
    {
        this.Cell.children[this.Edge].Edge = f;
    }

    internal static bool IsBoundaryCell(GraphNode2 tr)
    {
        // A cell counts as boundary when side 0 has no neighbour. ClearBoundary nulls the cells of
        // sides 0 and 2 but leaves their stored side numbers.
        return tr.links[0].Cell == null;
    }

    internal static void ClearBoundary(GraphNode2 tr)
    {
        tr.links[0].Cell = null;
        tr.links[2].Cell = null;
    }
}
