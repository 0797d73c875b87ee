/// <summary>
/// A mutable holder of a row, a column and a long offset. The parameterless constructor zeroes all
/// three, and the other constructor takes them in the order row, offset, column.
/// </summary>
internal sealed class SegmentEntry
{
    private int row;
    private int column;
    private long offset;
    public SegmentEntry()
    {
        row = 0;
        column = 0;
        offset = 0;
    }

    public SegmentEntry(int row, long offset, int column)
    {
        this.row = row;
        this.column = column;
        this.offset = offset;
    }

    public int GetRow()
    {
        return row;
    }

    public void SetRow(int value)
    {
        row = value;
    }

    public int GetColumn()
    {
        return column;
    }

    public void SetColumn(int value)
    {
        column = value;
    }

    public long GetOffset()
    {
        return offset;
    }

    public void SetOffset(long value)
    {
        offset = value;
    }
}
