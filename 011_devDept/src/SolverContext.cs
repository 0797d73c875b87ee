/// <summary>
/// Plain data holder for a solver run: source header, matrix sizes, nonzero count, status, output,
/// pivot, tolerance and options.
/// </summary>
internal sealed class SolverContext : System.Object
{
    public NativeHeader Source;
    public uint RowCount;
    public uint ColumnCount;
    public uint NonZeroCount;
    public int Status;
    public Frame2 Output;
    public char Pivot;
    public double Tolerance;
    public TextStyle2 Options = new TextStyle2();
}
