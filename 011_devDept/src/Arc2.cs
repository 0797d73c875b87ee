/// <summary>
/// Plain holder of two unsigned counts and two Vector2 buffers, set directly or through the
/// four-argument constructor.
/// </summary>
sealed class Arc2
{
    public uint RowCount;

    public uint ColumnCount;

    public Vector2 RowBuffer = new(2);

    public Vector2 ColumnBuffer = new(2);

    public Arc2() { }

    public Arc2(uint rowCount, uint columnCount, Vector2 rowBuffer, Vector2 columnBuffer)
    {
        RowCount = rowCount;
        ColumnCount = columnCount;
        RowBuffer = rowBuffer;
        ColumnBuffer = columnBuffer;
    }
}
