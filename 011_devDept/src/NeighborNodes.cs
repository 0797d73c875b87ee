using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;

/// <summary>
/// Defines an iterator on the neighbor nodes of a ContourData.
/// </summary>
internal sealed class NeighborNodes : System.Collections.Generic.IEnumerable<GraphNode2>, System.Collections.IEnumerable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Random radomObject;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ContourData points;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int lastCount;
    /// <summary>
    /// Initializes a new instance of the NeighborNodes class.
    /// </summary>
    /// <param name="dataPoints">A ContourData object.</param>
    public NeighborNodes(ContourData dataPoints)
        : this(dataPoints, new Random(110503)) { }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int neighborCount = 1;
    /// <summary>
    /// Initializes a new instance of the NeighborNodes class.
    /// </summary>
    /// <param name="dataPoints">A ContourData object.</param>
    /// <param name="radomObject">An external object Random.</param>
    public NeighborNodes(ContourData dataPoints, Random radomObject)
    {
        points = dataPoints;
        this.radomObject = radomObject;
    }
    /// <summary>
    /// Reset the number of neighbors to check.
    /// </summary>
    public void Reset()
    {
        neighborCount = 1;
        lastCount = 0;
    }
    /// <summary>
    /// Iterative deepening.
    /// </summary>
    /// <remarks>
    /// Increments the number of neighbors to be checked
    /// when the number of nodes has changed.
    /// </remarks>
    public void UpdateLevel()
    {
        // The count is only raised again when the node count has changed since the last call, and
        // it never drops except through Reset.
        int localSize = points.Cells.Count;
        if (lastCount != localSize)
        {
            lastCount = localSize;
            // Grows neighborCount until 11*k^3 reaches the node count, e.g. 1000 nodes yields k =
            // 5 because 11*125 = 1375.
            while (11 * neighborCount * neighborCount * neighborCount < localSize) { neighborCount++; }
        }
    }
    /// <summary>
    /// Returns an IEnumerator on neigbors.
    /// </summary>
    public IEnumerator<GraphNode2> GetEnumerator()
    {
        // Each enumeration samples anew from the shared Random, so two passes can differ.
        return points.Cells.GetNearestNeighbors(neighborCount, radomObject).GetEnumerator();
    }
    /// <summary>
    /// Returns an IEnumerator on neigbors.
    /// </summary>
    System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator()
    { return GetEnumerator(); }
}
