/// <summary>
///   Position and state of a parsing step
/// </summary>
internal sealed class ParseContext
{
    /// <summary>
    /// Start and End begin at -1, meaning no range has been set yet.
    /// </summary>
    public int Flags;
    public int Position;
    public int Start;
    public int End;
    public int Level;
    public int Index;
    public long Offset;
    public BitSet Node;

    public ParseContext()
    {
        Flags = 0;
        Index = 0;
        Position = 0;
        Level = 0;
        Start = -1;
        End = -1;
        Offset = 0L;
    }
}
