/// <summary>
/// Receives items one at a time, together with a record set and a write result.
/// </summary>
internal interface IElementSink<in T>
{
    void Emit(T item, IRecordSet records, WriteResult result);
}
