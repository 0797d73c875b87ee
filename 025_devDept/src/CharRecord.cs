/// <summary>
/// holds a single symbol.
/// </summary>
internal sealed class CharRecord : ContextHolderBase
{
    /// <summary>
    /// Symbol starts as the zero character; this constructor sets nothing itself.
    /// </summary>
    public char Symbol;

    public CharRecord()
    {
    }
}
