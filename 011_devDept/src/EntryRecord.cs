/// <summary>
/// A plain record with public fields. It checks nothing.
/// </summary>
internal sealed class EntryRecord
{
    public RecordEntry Category;
    public string Label;
    public DataHeader Detail;
    public EntryRecord()
    {
    }
}
