/// <summary>
/// A handle as stored in a drawing file: its code (Marker), the byte width of its value (Shift),
/// the value itself (Stamp, written most significant byte first) and a flag byte (Tag).
/// </summary>
internal sealed class TaggedValue
{
    public char Marker;
    public char Shift;
    public ulong Stamp;
    public char Tag;
}
