/// <summary>
/// Writes header and body records for a draw context, reads and seeks records by handle, and
/// toggles active and enabled flags.
/// </summary>
internal interface IRecordWriter2
{
    void WriteHeader(DrawContext context, FloatSource source);

    void WriteBody(DrawContext context, BlockReader reader);

    NativeSessionHandle ReadRecord();

    void SeekRecord(NativeSessionHandle handle);

    void SetActive(DrawContext context, bool active);

    void SetEnabled(DrawContext context, bool enabled);
}
