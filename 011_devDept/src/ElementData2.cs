/// <summary>
/// Field-only holder: an Anchor with its ushort index, two Vector33 values, three more ushort
/// indices, a ushort flags word and eight doubles.
/// </summary>
internal sealed class ElementData2
{
    public Anchor Source;

    public ushort SourceIndex;

    public Vector33 Target;

    public Vector33 Reference;

    public double Weight;

    public double Offset;

    public double Ratio;

    public double Tolerance;

    public double Scale;

    public ushort FirstIndex;

    public ushort SecondIndex;

    public ushort ThirdIndex;

    public double MinValue;

    public double MaxValue;

    public ushort Flags;

    public double Limit;
}
