/// <summary>
/// One entry of TokenTable: a token number and the small kind value it was built with. The
/// dispatch tables key their handlers by the token.
/// </summary>
internal sealed class FieldHandle
{
    private readonly int token;

    private readonly byte kind;

    public FieldHandle(int token, byte kind)
    {
        this.token = token;
        this.kind = kind;
    }

    public int GetToken()
    {
        return token;
    }
}
