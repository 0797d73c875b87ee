using System;

internal sealed class IndexGroups
{
    public int[][] Indices;

    /// <summary>
    /// Creates a single group from the triangle's vertex indices.
    /// </summary>
    /// <param name="triangle">Triangle whose vertex indices are stored.</param>
    public IndexGroups(devDept.Geometry.IndexTriangle triangle)
    {
        // Produces one group that holds the triangle's vertex indices.
        this.Indices = new int[][] { triangle.ToArray() };
    }

    /// <summary>
    /// Stores the caller's array without copying, so later changes to it show through.
    /// </summary>
    public IndexGroups(int[][] wires)
    {
        this.Indices = wires;
    }

    /// <summary>
    /// Deep copy: each inner array is copied so the clone shares no storage with obj.
    /// </summary>
    protected IndexGroups(IndexGroups obj)
    {
        int wiresLength = obj.Indices.Length;
        this.Indices = new int[wiresLength][];
        for (int i = 0; i < wiresLength; i++)
        {
            int[] tmpA = obj.Indices[i];
            int[] tmpB = new int[tmpA.Length];
            Array.Copy(tmpA, tmpB, tmpA.Length);
            this.Indices[i] = tmpB;
        }
    }

    public object Clone()
    {
        return new IndexGroups(this);
    }
}
