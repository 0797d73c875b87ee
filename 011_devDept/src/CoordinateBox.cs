/// <summary>
/// Plain holder of minimum and maximum X and Y plus row and column counts.
/// </summary>
internal sealed class CoordinateBox
{
    public double MinX;
    public double MinY;
    public double MaxX;
    public double MaxY;
    public int Rows;
    public int Columns;

    public CoordinateBox()
    {
    }

}
