/// <summary>
/// Mutable holder with public fields and no logic: four strings and several unsigned numeric values
/// that describe a record.
/// </summary>
internal sealed class RecordInfo
{
    public string Name;
    public string Description;
    public string Label;
    public string Comment;
    public uint Id;
    public uint Length;
    public uint Offset;
    public uint Size;
    public ushort Kind;
    public uint Index;
}
