/// <summary>
/// holds the data of a record together with its context, children and parent.
/// </summary>
internal sealed class HashedRecordNode
{
    /// <summary>
    /// No relation between Start, End, Length and Position is enforced here, and Chars, Context,
    /// Children and Parent start null.
    /// </summary>
    public ulong Hash;
    public ulong Signature;
    public long Offset;
    public ulong Key;
    public long Start;
    public long End;
    public long Length;
    public long Position;
    public char[] Chars;
    public RenderState2 Context;
    public cga[] Children;
    public HashedRecordNode Parent;

    public HashedRecordNode()
    {
    }
}
