internal sealed class LineCircleResult
{
    public int Index;
    public double Offset;
    public double Weight;
}
