/*
 * Orders IndexTriple values by the X, Y or Z coordinate of the point found at each triple's
 * SecondIndex in the array given to the constructor. Each method returns 1, -1 or 0. Equal
 * coordinates give 0, and so does any comparison involving NaN, since both tests are then false.
 */
using devDept.Geometry;

internal sealed class PointIndexComparer
{
    private Point3D[] points;

    public PointIndexComparer(Point3D[] points)
    {
        this.points = points;
    }

    public int CompareX(IndexTriple first, IndexTriple second)
    {
        if (this.points[first.SecondIndex].X > this.points[second.SecondIndex].X)
        {
            return 1;
        }
        if (this.points[first.SecondIndex].X < this.points[second.SecondIndex].X)
        {
            return -1;
        }
        return 0;
    }

    public int CompareY(IndexTriple first, IndexTriple second)
    {
        if (this.points[first.SecondIndex].Y > this.points[second.SecondIndex].Y)
        {
            return 1;
        }
        if (this.points[first.SecondIndex].Y < this.points[second.SecondIndex].Y)
        {
            return -1;
        }
        return 0;
    }

    public int CompareZ(IndexTriple first, IndexTriple second)
    {
        if (this.points[first.SecondIndex].Z > this.points[second.SecondIndex].Z)
        {
            return 1;
        }
        if (this.points[first.SecondIndex].Z < this.points[second.SecondIndex].Z)
        {
            return -1;
        }
        return 0;
    }
}
