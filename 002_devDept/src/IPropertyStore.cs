/// <summary>
/// Store of longs and PdfObjects by key; SetObject takes no key, only an overwrite flag.
/// </summary>
internal interface IPropertyStore
{
    bool TryGetLong(CompositeKey key, out long value);
    void SetLong(CompositeKey key, long value);
    bool TryGetObject(CompositeKey key, out PdfObject value);
    void SetObject(PdfObject value, bool overwrite);
}
