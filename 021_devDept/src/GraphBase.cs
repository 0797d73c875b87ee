/*
 * Base for graph builders that share one MeshGraph and derive closed vertex loops from it.
 * Subclasses implement Build, and Classify sorts incoming segment sets into two lists by
 * direction. CollectComponents consumes pendingHandles, walking the graph's edges into loops
 * stored in components. GetComponentValues and GetEdgeValuePairs then read the coordinates held in
 * the graph's node data for those loops and for every edge.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal abstract class GraphBase : IDisposable
{

    #region Data members

    public abstract void Build();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected MeshGraph graph = new MeshGraph();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<List<LinkLists>> components = new List<List<LinkLists>>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<SegmentSet> upperItems = new List<SegmentSet>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<SegmentSet> lowerItems = new List<SegmentSet>();

    /// <summary>
    /// Vertices not yet placed in a loop; CollectComponents removes each vertex it records and
    /// stops when this list is empty.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected List<LinkLists> pendingHandles = new List<LinkLists>();

    #endregion

    #region Constructor

    public GraphBase()
    {
    }

    #endregion

    #region Virtual methods

    public virtual void Dispose()
    {
    }

    #endregion

    #region Public methods

    /// <summary>
    /// A set goes to upperItems when its direction passes IsYZValid, otherwise to lowerItems when
    /// it passes IsXZValid. Empty sets, and sets failing both tests, are not stored; when both
    /// tests pass, upperItems wins.
    /// </summary>
    public void Classify(SegmentSet xedge)
    {
        bool check1 = xedge.Direction.IsYZValid() && !xedge.IsEmpty();
        if( check1 )
            upperItems.Add(xedge);
        else
        {
            bool check2 = xedge.Direction.IsXZValid() && !xedge.IsEmpty();
            if (check2)
                lowerItems.Add(xedge);
            else
                xedge.IsEmpty();
        }
    }

    public void CollectComponents()
    {
        while (pendingHandles.Count > 0)
        {
            LinkLists initialVertex;
            EndpointPair2 hDaX;
            List<LinkLists> loopVertices = new List<LinkLists>();

            initialVertex = pendingHandles[0];
            LinkLists iVertex = initialVertex;

            // From each recorded vertex the walk takes its first outgoing edge, so that vertex
            // needs at least one. It then follows Next links, moving to each edge's Second
            // endpoint, until it reaches a vertex whose owner is Interior. A loop ends only on
            // returning to its start vertex, so a walk that never gets back there does not
            // terminate.
            do
            {
                loopVertices.Add(initialVertex);

                pendingHandles.Remove(initialVertex);

                List<EndpointPair2> coedgesList = graph.GetOutgoingEdges(initialVertex);
                hDaX = coedgesList[0];

                do
                {
                    initialVertex = graph.GetEdgeTail(hDaX);
                    hDaX = graph[hDaX].Next;

                } while (graph[initialVertex].owner != VertexState.Interior);

            } while (initialVertex != iVertex);

            components.Add(loopVertices);
        }
    }

    public List<List<Coord3>> GetComponentValues()
    {
        List<List<Coord3>> verticesListY5 = new List<List<Coord3>>();

        foreach (List<LinkLists> lv in components)
        {
            List<Coord3> internalVerticesListY5 = new List<Coord3>();

            foreach (LinkLists v in lv)
            {
                internalVerticesListY5.Add(graph[v].context);
            }
            verticesListY5.Add(internalVerticesListY5);
        }

        // Returns a new outer list; the inner lists are the same ones built above.
        return new List<List<Coord3>>(verticesListY5);
    }

    /// <summary>
    /// Builds one two-element list per edge of the graph: the coordinates of its First endpoint,
    /// then those of its Second.
    /// </summary>
    public List<List<Coord3>> GetEdgeValuePairs()
    {
        List<List<Coord3>> verticesListY5;
        List<Coord3> internalVerticesListY5;

        verticesListY5 = new List<List<Coord3>>();
        LinkLists v1;
        LinkLists v2;
        foreach (EndpointPair2 coed in graph.GetAllEdges())
        {
            internalVerticesListY5 = new List<Coord3>();

            v1 = graph.GetEdgeHead(coed);
            v2 = graph.GetEdgeTail(coed);
            internalVerticesListY5.Add(graph[v1].context);
            internalVerticesListY5.Add(graph[v2].context);

            verticesListY5.Add(internalVerticesListY5);
        }

        List<List<Coord3>> result = verticesListY5;

        return result;
    }

    public override string ToString()
    {
        string text = string.Concat(StringResolver.Lookup(965904913), upperItems.Count, StringResolver.Lookup(965903855), lowerItems.Count, StringResolver.Lookup(965903856));
        return text;
    }

    public void CountMarkedHandles()
    {
        int count = 0;
        int inner = 0;
        int outer = 0;

        foreach (LinkLists v in graph.GetAllHandles())
        {
            if (graph[v].owner == VertexState.Interior)
                inner++;
            else
                outer++;

            count++;
        }
    }
    #endregion

}
