/// <summary>
/// Mutable holder with public fields and no logic; its two char arrays start with fixed lengths of
/// 7 and 9.
/// </summary>
internal sealed class TableHeader
{
    public uint Version;
    public char Kind;
    public uint Width;
    public uint Height;
    public uint Ascent;
    public uint Descent;
    public uint Weight;
    public uint Flags;
    public uint Checksum;
    public uint Reserved;
    public char[] Name = new char[7];
    public char[] Tag = new char[9];
}
