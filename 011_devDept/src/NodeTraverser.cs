/*
 * Flood-fills a region of cells. It starts from one cell, follows each of a cell's three edges to
 * the unmarked neighbour across it when the edge attribute passes a depth-dependent test, and
 * applies a visitor to every cell reached, including the start. One shared list serves as the work
 * queue and as the record of marked cells. Cells are therefore marked before they are queued, and
 * all marks are cleared once the walk ends.
 */
using System;
using System.Collections.Generic;

internal sealed class NodeTraverser
{
    private List<GraphNode2> __m_nearbyems;
    public NodeTraverser(ContourData _data)
    {
        __m_nearbyems = new List<GraphNode2>();
    }
    /// <summary>
    /// Copies the start cell's rank and weight onto every cell in its region, so the whole region
    /// ends up matching the start.
    /// </summary>
    public void Traverse(GraphNode2 _em, int _depth)
    {
        TraverseWith(_em, delegate (GraphNode2 _em2)
        {
            _em2.rank = _em.rank;
            _em2.weight = _em.weight;
        }, _depth);
    }
    public void TraverseWith(GraphNode2 _em, Action<GraphNode2> _visit, int _depth)
    {
        // Cells at level -1 and boundary cells start no walk, and the visitor is never called.
        if (_em.level == -1 || Edge3.IsBoundaryCell(_em))
        {
            return;
        }
        __m_nearbyems.Add(_em);
        _em.isMarked = true;
        if (_depth == 0)
        {
            // At depth 0 the walk only crosses edges whose attribute hashValue is -1. At any other
            // depth it crosses edges whose recordCount differs from the depth.
            ProcessNeighbors(_visit, _q => _q.hashValue == -1);
        }
        else
        {
            ProcessNeighbors(_visit, _q => _q.recordCount != _depth);
        }
        __m_nearbyems.Clear();
    }
    private void ProcessNeighbors(Action<GraphNode2> _action, Func<Contour2, bool> _predicate)
    {
        Edge3 __l_ppt;
        __l_ppt = default(Edge3);
        Edge3 __l0;
        __l0 = default(Edge3);
        CursorState __l_sp;
        __l_sp = default(CursorState);
        // Count is read again on every pass, so neighbours appended inside the loop are processed
        // in the same loop, in breadth-first order.
        for (int __l_i = 0; __l_i < __m_nearbyems.Count; __l_i++)
        {
            __l_ppt.Cell = __m_nearbyems[__l_i];
            _action(__l_ppt.Cell);
            __l_ppt.Edge = 0;
            // Visit the three neighbouring cells of the current one
            while (__l_ppt.Edge < 3)
            {
                __l_ppt.MoveToTwin(ref __l0);
                __l_ppt.GetAttribute(ref __l_sp);
                if (__l0.Cell.level != -1
                    && !__l0.IsCellMarked()
                    && _predicate(__l_sp.Edge))
                {
                    // Mark as added
                    __l0.MarkCell();
                    __m_nearbyems.Add(__l0.Cell);
                }
                __l_ppt.Edge++;
            }
        }
        // Clearing the marks leaves every cell unmarked, so a later traversal can reach it again.
        foreach (GraphNode2 _em in __m_nearbyems)
        {
            // Unmark as added
            _em.isMarked = false;
        }
        __m_nearbyems.Clear();
    }
}
