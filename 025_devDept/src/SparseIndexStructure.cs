using System;

/// <summary>
/// Stores the adjacency of a triangle mesh in compressed row form.
/// </summary>
internal sealed class SparseIndexStructure
{
    /// <summary>
    /// Stores the count of adjacent elements.
    /// </summary>
    int adjCount;

    /// <summary>
    /// Stores a pointer to the beginning of the adjacency array for a particular index.
    /// Plus, a single element at the end for convenience.
    /// </summary>
    int[] adjPtr;

    /// <summary>
    /// Stores the adjacency array.
    /// </summary>
    int[] adjacency;

    /// <summary>
    /// Gets the number of nodes.
    /// </summary>
    public readonly int Dimension;

    /// <summary>
    /// Initializes a new instance of the <see cref="SparseIndexStructure"/> class.
    /// </summary>
    /// <param name="triangles">The triangle mesh.</param>
    public SparseIndexStructure(Context3 triangles)
    {
        // There is one row per mesh point.
        this.Dimension = triangles.Points.Count;

        this.adjPtr = this.GenerateAdjacencyPointers(triangles);
        // The last pointer entry equals the total number of stored entries.
        this.adjCount = this.adjPtr[this.Dimension];
        this.adjacency = this.GenerateAdjacency(triangles, this.adjPtr);

        this.SortRows();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SparseIndexStructure"/> class.
    /// </summary>
    /// <param name="adjacencyPtr">The adjacency array index.</param>
    /// <param name="adjacency">The adjacency array.</param>
    public SparseIndexStructure(int[] adjacencyPtr, int[] adjacency)
    {
        // The pointer array has one more element than there are rows, so its final element gives
        // the entry count.
        this.Dimension = adjacencyPtr.Length - 1;

        this.adjCount = adjacencyPtr[this.Dimension];
        this.adjPtr = adjacencyPtr;
        this.adjacency = adjacency;

        // Rows must start at zero. The adjacency array must hold at least as many entries as the
        // pointers claim.
        if (adjacencyPtr[0] != 0)
            throw new ArgumentException(StringLookup.GetString(1159827797), StringLookup.GetString(1159827830));

        if (adjacency.Length < this.adjCount)
            throw new ArgumentException();
    }

    /// <summary>
    /// Gets the adjacency array index.
    /// </summary>
    public int[] GetRowStarts()
    {
        return this.adjPtr;
    }

    /// <summary>
    /// Gets the adjacency array.
    /// </summary>
    public int[] GetColumnIndices()
    {
        return this.adjacency;
    }

    /// <summary>
    /// Gets the bandwidth.
    /// </summary>
    public int ComputeBandwidth()
    {
        // Bandwidth counts the widest reach below and above the diagonal plus the diagonal itself.
        // For example, row 2 holding columns 0 and 3 gives 2 + 1 + 1 = 4.
        int lower = 0;
        int upper = 0;
        for (int i = 0; i < this.Dimension; i++)
        {
            for (int j = this.adjPtr[i]; j < this.adjPtr[i + 1]; j++)
            {
                int jpnt = this.adjacency[j];

                lower = Math.Max(lower, i - jpnt);
                upper = Math.Max(upper, jpnt - i);
            }
        }

        return lower + 1 + upper;
    }

    #region initialization

    /// <summary>
    /// Generates the adjacency array index.
    /// </summary>
    int[] GenerateAdjacencyPointers(Context3 triangles)
    {
        // Each row starts at 1 to reserve a slot for the node itself.
        int[] rowCountArray = new int[this.Dimension + 1];
        for (int i = 0; i < this.Dimension; i++)
        {
            rowCountArray[i] = 1;
        }

        foreach (SolverNode tri in triangles.Cells)
        {
            /* Case 1: A boundary face is represented	     */
            /* Set the 2 nodes connected to the face as adjacent   */

            /* Case 2: An interior face is represented	     */
            /* Set the face's 3 nodes as adjacent		     */

            int kmax = tri.Index;
            var tvert = tri.Handles;
            int ityp;
            int ap1 = tvert[0].Index;
            int ap2 = tvert[1].Index;
            int ap3 = tvert[2].Index;
            ityp = tri.Neighbors[2].CellNeighbor.Index;
            // A shared edge is counted only from the triangle with the smaller index. An edge with
            // no neighbor, which has a negative index, is always counted. This keeps each edge
            // counted exactly once per endpoint.
            if (ityp < 0 || kmax < ityp)
            {
                rowCountArray[ap1]++;
                rowCountArray[ap2]++;
            }

            ityp = tri.Neighbors[0].CellNeighbor.Index;
            if (ityp < 0 || kmax < ityp)
            {
                rowCountArray[ap2]++;
                rowCountArray[ap3]++;
            }

            ityp = tri.Neighbors[1].CellNeighbor.Index;
            if (ityp < 0 || kmax < ityp)
            {
                rowCountArray[ap3]++;
                rowCountArray[ap1]++;
            }
        }

        // Shifts the counts up one slot and turns them into running sums. For example, counts 3, 2
        // and 4 become the pointers 0, 3, 5 and 9.
        for (int i = this.Dimension; i > 0; i--)
        {
            rowCountArray[i] = rowCountArray[i - 1];
        }

        rowCountArray[0] = 0;
        for (int i = 1; i <= this.Dimension; i++)
        {
            rowCountArray[i] = rowCountArray[i - 1] + rowCountArray[i];
        }

        return rowCountArray;
    }

    /// <summary>
    /// Generates the adjacency array.
    /// </summary>
    int[] GenerateAdjacency(Context3 triangles, int[] adjacencyPtr)
    {
        // rowMarks holds the next free slot of each row and is advanced as entries are written.
        int[] rowMarks = new int[this.Dimension];
        Array.Copy(adjacencyPtr, rowMarks, this.Dimension);
        int[] adjacency = new int[adjacencyPtr[this.Dimension]];

        for (int i = 0; i < this.Dimension; i++)
        {
            // The diagonal entry goes first in each row, before the neighbor entries.
            adjacency[rowMarks[i]] = i;
            rowMarks[i]++;
        }

        foreach (SolverNode tri in triangles.Cells)
        {
            int kmax = tri.Index;
            var tvert = tri.Handles;
            int ityp;
            int ap1 = tvert[0].Index;
            int ap2 = tvert[1].Index;
            int ap3 = tvert[2].Index;

            /* Case 1: A boundary face is represented	     */
            /* Set the 2 nodes connected to the face as adjacent   */

            /* Case 2: An interior face is represented	     */
            /* Set the face's 3 nodes as adjacent		     */

            ityp = tri.Neighbors[2].CellNeighbor.Index;
            // This uses the same edge test as the counting pass. If the two tests differ, rows
            // overflow or leave gaps.
            if (ityp < 0 || kmax < ityp)
            {
                adjacency[rowMarks[ap1]++] = ap2;
                adjacency[rowMarks[ap2]++] = ap1;
            }

            ityp = tri.Neighbors[0].CellNeighbor.Index;
            if (ityp < 0 || kmax < ityp)
            {
                adjacency[rowMarks[ap2]++] = ap3;
                adjacency[rowMarks[ap3]++] = ap2;
            }

            ityp = tri.Neighbors[1].CellNeighbor.Index;
            if (ityp < 0 || kmax < ityp)
            {
                adjacency[rowMarks[ap1]++] = ap3;
                adjacency[rowMarks[ap3]++] = ap1;
            }
        }

        return adjacency;
    }

    #endregion

    /// <summary>
    /// Sorts the adjacent elements for each node.
    /// </summary>
    public void SortRows()
    {
        int n = this.Dimension;
        int[] rowmark = this.adjacency;
        for (int i = 0; i < n; i++)
        {
            int bot = this.adjPtr[i];
            int top = this.adjPtr[i + 1];

            // Each row is sorted in place within its own range, so the diagonal no longer stays
            // first.
            Array.Sort<int>(rowmark, bot, top - bot);
        }
    }
}
