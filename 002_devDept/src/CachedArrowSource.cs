/// <summary>
/// Wraps a Container and forwards __nceea74903f47e916cd254066 to it. Read decodes the Container
/// record first, since arguments evaluate left to right, then six values cast to short, which the
/// constructor accepts but does not keep.
/// </summary>
internal sealed class CachedArrowSource : ICounter
{
    private Container container;

    public CachedArrowSource(Container container, short first, short second, short third, short fourth, short fifth, short sixth)
    {
        this.container = container;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int __nceea74903f47e916cd254066()
    {
        return this.container.__nceea74903f47e916cd254066();
    }

    public static CachedArrowSource Read(DataSource source)
    {
        BinaryReader2 reader = source.__nf763dc8f4f2d6ebe4c0b7b34();
        return new CachedArrowSource(Container.ReadRecord(source), (short)reader.wxm(), (short)reader.wxm(), (short)reader.wxm(), (short)reader.wxm(), (short)reader.wxm(), (short)reader.wxm());
    }
}
