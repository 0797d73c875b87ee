/// <summary>
/// Mutable scan-state bundle: Index and Length start at -1, the other numeric fields at zero, and
/// Token is left unset.
/// </summary>
internal sealed class TokenScanState
{
    public int Mode;
    public int Start;
    public int Index;
    public int Length;
    public int Count;
    public int Position;
    public long Offset;
    public ars Token;

    public TokenScanState()
    {
        Mode = 0;
        Position = 0;
        Start = 0;
        Count = 0;
        Index = -1;
        Length = -1;
        Offset = 0L;
    }
}
