/// <summary>
/// holds a single symbol.
/// </summary>
internal sealed class SymbolRecord : ContextHolderBase
{
    /// <summary>
    /// Symbol starts as the zero character; this constructor sets nothing itself.
    /// </summary>
    public char Symbol;

    public SymbolRecord()
    {
    }
}
