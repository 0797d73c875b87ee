/*
 * Reads points from a two-dimensional Point4D grid along either dimension: byRows puts index on
 * the first dimension and GetCount returns that dimension's length, otherwise the second
 * dimension.
 */
using devDept.Geometry;

internal partial class GridAccessor
{
    public GridAccessor()
    {
    }
    private static Vector3 GetPoint(int index, bool byRows, int otherIndex, Point4D[,] grid)
    {
        return PointConverter.ToEuclidean(byRows ? grid[index, otherIndex] : grid[otherIndex, index]);
    }
    private static int GetCount(bool byRows, Point4D[,] grid)
    {
        if (!byRows)
        {
            return grid.GetLength(1);
        }
        return grid.GetLength(0);
    }
}
