/// <summary>
/// Plain mutable record of header strings, format, offset, size, alignment and flag values, with no
/// validation.
/// </summary>
internal sealed class TableHeader2
{
	public ushort Tag;
	public ushort Revision;
	public string Title;
	public string Vendor;
	public string Author;
	public string Notes;
	public char Marker;
	public ushort Format;
	public uint Offset;
	public uint Size;
	public uint Alignment;
	public uint Flags1;
	public uint Flags2;
}
