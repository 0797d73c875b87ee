internal sealed class Segment4
{
    public MaterialDesc Source;

    public Vector33 Start;

    public Vector33 Finish;

    public double Length;

    public Segment4()
    {
    }
}
