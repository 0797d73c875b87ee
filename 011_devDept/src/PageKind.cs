/// <summary>
/// The id byte that opens a binary section of a paged archive; Header (1) opens a section of
/// packed records.
/// </summary>
internal enum PageKind : byte
{
	Header = 1
}
