/// <summary>
/// An object read from a document: the key it is stored under, the byte position it starts at and
/// the value it holds.
/// </summary>
internal sealed class ResourceHandle
{
    private readonly long position;

    private readonly PageKey key;

    private readonly Expression2 value;

    public ResourceHandle(long position, PageKey key, Expression2 value)
    {
        this.position = position;
        this.key = key;
        this.value = value;
    }

    public long GetPosition()
    {
        return position;
    }

    public PageKey GetKey()
    {
        return key;
    }

    public Expression2 GetValue()
    {
        return value;
    }
}
