/// <summary>
/// Range whose indexes and offsets default to start 0, end -1.
/// </summary>
internal sealed class TextRange
{
    public int StartIndex;

    public int EndIndex;

    public int StartOffset;

    public int EndOffset;

    public TextRange()
    {
        StartIndex = 0;
        EndIndex = -1;
        StartOffset = 0;
        EndOffset = -1;
    }
}
