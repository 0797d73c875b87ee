using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The cells of one triangulation. A released cell is killed (Edge3.IsBoundaryCell turns true) and
/// its slot is handed out again by the next Get, so a cell's Id is its slot and stays unique among
/// live cells. Count and enumeration cover live cells only.
/// </summary>
internal sealed class CellPool : IEnumerable<GraphNode2>
{
    private readonly List<GraphNode2> slots = new List<GraphNode2>();

    private readonly Stack<int> freeSlots = new Stack<int>();

    private int count;

    public CellPool()
    {
    }

    public int Count
    {
        get { return count; }
    }

    /// <summary>
    /// Returns a cell whose level equals its Id, unmarked, with region 0 and no area bound. Its
    /// links, vertices and edge records are for the caller to set.
    /// </summary>
    public GraphNode2 Get()
    {
        GraphNode2 cell;
        if (freeSlots.Count > 0)
        {
            cell = slots[freeSlots.Pop()];
        }
        else
        {
            cell = new GraphNode2();
            cell.Id = slots.Count;
            slots.Add(cell);
        }
        cell.level = cell.Id;
        cell.isMarked = false;
        cell.rank = 0;
        cell.weight = 0.0;
        count++;
        return cell;
    }

    /// <summary>
    /// A new, empty pool for another triangulation; it shares no cell with this one.
    /// </summary>
    public CellPool CreateCopy()
    {
        return new CellPool();
    }

    public void Release(GraphNode2 cell)
    {
        Edge3.ClearBoundary(cell);
        freeSlots.Push(cell.Id);
        count--;
    }

    /// <summary>
    /// Picks k live cells at random (a cell may come more than once). Nothing is returned when the
    /// pool has no live cell.
    /// </summary>
    public IEnumerable<GraphNode2> GetNearestNeighbors(int k, Random random)
    {
        if (count == 0)
        {
            yield break;
        }
        for (int i = 0; i < k; i++)
        {
            GraphNode2 cell;
            do
            {
                cell = slots[random.Next(slots.Count)];
            }
            while (Edge3.IsBoundaryCell(cell));
            yield return cell;
        }
    }

    public IEnumerator<GraphNode2> GetEnumerator()
    {
        foreach (GraphNode2 cell in slots)
        {
            if (!Edge3.IsBoundaryCell(cell))
            {
                yield return cell;
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
