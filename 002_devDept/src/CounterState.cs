/// <summary>
/// Holds a public position and depth that start at 0, each paired with a last value that starts at
/// -1.
/// </summary>
internal sealed class CounterState
{
    public int Position;
    public int LastPosition;
    public int Depth;
    public int LastDepth;

    public CounterState()
    {
        Position = 0;
        LastPosition = -1;
        Depth = 0;
        LastDepth = -1;
    }
}
