using System;
using System.Diagnostics;

/// <summary>
/// Holds a graph together with chain lists and the loops traced from it. AddConstraint sorts
/// non-empty SegmentChains by direction into two lists. FindComponents drains pendingNodes into
/// closed loops stored in components. The Get methods turn loops and edges into point lists read
/// from graph[...].thz. Derived classes supply Initialize, which is expected to fill the shared
/// protected state.
/// </summary>
internal abstract class OptimizationPass : IDisposable
{
    public abstract void Initialize();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected yi graph = new yi();

    /// <summary>
    /// One list per traced loop, holding that loop's nodes in walk order; filled only by
    /// FindComponents.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected System.Collections.Generic.List<System.Collections.Generic.List<PortLists>> components = new System.Collections.Generic.List<System.Collections.Generic.List<PortLists>>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected System.Collections.Generic.List<SegmentChain> forwardConstraints = new System.Collections.Generic.List<SegmentChain>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected System.Collections.Generic.List<SegmentChain> secondaryConstraints = new System.Collections.Generic.List<SegmentChain>();

    /// <summary>
    /// Start nodes still to be traced. FindComponents removes every node it adds to a loop, so a
    /// node ends up in at most one loop.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected System.Collections.Generic.List<PortLists> pendingNodes = new System.Collections.Generic.List<PortLists>();
    public OptimizationPass()
    {
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Chains that are empty or lie along neither axis are dropped; the final IsEmpty call's result
    /// is not used.
    /// </summary>
    public void AddConstraint(SegmentChain FacetInfo)
    {
        if (FacetInfo.Direction.IsAlongX() && !FacetInfo.IsEmpty())
        {
            forwardConstraints.Add(FacetInfo);
        }
        else if (FacetInfo.Direction.IsAlongY() && !FacetInfo.IsEmpty())
        {
            secondaryConstraints.Add(FacetInfo);
        }
        else
        {
            FacetInfo.IsEmpty();
        }
    }

    /// <summary>
    /// Each pass starts at the first pending node and follows first outgoing edges, then each
    /// edge's nhn link. Only nodes whose thy equals bis.zua join the loop, apart from the start
    /// node. The walk ends when it reaches the start node again. Every node passed needs at least
    /// one outgoing edge, and a walk that never returns to its start does not end.
    /// </summary>
    public void FindComponents()
    {
        while (pendingNodes.Count > 0)
        {
            System.Collections.Generic.List<PortLists> rim = new System.Collections.Generic.List<PortLists>();
            PortLists wakePoint = pendingNodes[0];
            PortLists vert = wakePoint;
            do
            {
                rim.Add(wakePoint);
                // Removing a node that is already gone does nothing, so revisiting one is
                // harmless.
                pendingNodes.Remove(wakePoint);
                SegmentPair after = graph.OutgoingEdges(wakePoint)[0];
                do
                {
                    wakePoint = graph.Origin(after);
                    after = graph[after].nhn;
                }
                while (graph[wakePoint].thy != bis.zua);
            }
            while (!ReferenceEquals(wakePoint, vert));
            components.Add(rim);
        }
    }

    public System.Collections.Generic.List<System.Collections.Generic.List<Vector32>> GetComponentPoints()
    {
        System.Collections.Generic.List<System.Collections.Generic.List<Vector32>> list = new System.Collections.Generic.List<System.Collections.Generic.List<Vector32>>();
        foreach (System.Collections.Generic.List<PortLists> item in components)
        {
            System.Collections.Generic.List<Vector32> list2 = new System.Collections.Generic.List<Vector32>();
            foreach (PortLists item2 in item)
            {
                list2.Add(graph[item2].thz);
            }
            list.Add(list2);
        }
        // Returns a new outer list, so adding or removing loops in it leaves later calls
        // unaffected.
        return new System.Collections.Generic.List<System.Collections.Generic.List<Vector32>>(list);
    }

    public System.Collections.Generic.List<System.Collections.Generic.List<Vector32>> GetEdgePoints()
    {
        System.Collections.Generic.List<Vector32> list = null;
        System.Collections.Generic.List<System.Collections.Generic.List<Vector32>> list2 = new System.Collections.Generic.List<System.Collections.Generic.List<Vector32>>();
        foreach (SegmentPair item in graph.AllEdges())
        {
            list = new System.Collections.Generic.List<Vector32>();
            PortLists vertex = graph.Destination(item);
            PortLists vertex2 = graph.Origin(item);
            // Each pair lists the destination point first, then the origin.
            list.Add(graph[vertex].thz);
            list.Add(graph[vertex2].thz);
            list2.Add(list);
        }
        return list2;
    }

    public override string ToString()
    {
        return StringResources.GetString(922952664) + forwardConstraints.Count.ToString() + StringResources.GetString(922952650) + secondaryConstraints.Count.ToString() + StringResources.GetString(922952633);
    }

    public void CountNodeStates()
    {
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        foreach (PortLists item in graph.Vertices())
        {
            if (graph[item].thy == bis.zua)
            {
                num2++;
            }
            else
            {
                num3++;
            }
            num++;
        }
    }
    }
