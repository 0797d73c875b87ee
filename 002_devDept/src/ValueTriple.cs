/// <summary>
/// Grid info storing three integers, read back in constructor order as column count, start row and
/// start column, with scale and index kept in plain settable fields. Every other member returns a
/// fixed value: zero rows, not empty, -1 for end row, end column and size, and null for elements
/// and sub-grids, while SetRowCount does nothing.
/// </summary>
internal sealed class ValueTriple : IGridInfo
{
    public ValueTriple(int a, int b, int c)
    {
        this.Values = new int[]{a, b, c};
    }

    internal int[] Values;

    public int GetRowCount()
    {
        return 0;
    }

    public void SetRowCount(int a)
    {
    }

    public int GetColumnCount()
    {
        return this.Values[0];
    }

    public int GetStartRow()
    {
        return this.Values[1];
    }

    public int GetStartColumn()
    {
        return this.Values[2];
    }

    public ShapeElement GetElement(int a)
    {
        return null;
    }

    public bool IsEmpty()
    {
        return false;
    }

    public int GetEndRow()
    {
        return -1;
    }

    public int GetEndColumn()
    {
        return -1;
    }

    public int GetSize()
    {
        return -1;
    }

    public IGridInfo GetSubGrid(int a)
    {
        return null;
    }

    public IViewportProvider GetSubGridOf(int a)
    {
        return null;
    }

    public double GetScale()
    {
        return this.Scale;
    }

    public void SetScale(double a)
    {
        this.Scale = a;
    }

    public int GetLevel()
    {
        return this.Index;
    }

    public void SetIndex(int a)
    {
        this.Index = a;
    }

    internal int Index;

    internal double Scale;
}
