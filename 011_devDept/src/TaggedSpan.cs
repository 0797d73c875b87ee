internal class TaggedSpan
{
    public char Tag;
    public Vector33 Start;
    public Vector33 End;
    public double Length;
    public TaggedSpan() { }
}
