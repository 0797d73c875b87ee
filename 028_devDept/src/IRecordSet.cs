/// <summary>
/// Cursor over keys: check whether more remain, read the current one, or try a typed cast.
/// </summary>
internal interface IRecordSet
{
    bool HasMore();
    IKey Current();
    bool TryGetCurrent<T>(out T value) where T : class, IKey;
}
