/// <summary>
/// Four text encoding families: Unicode, Macintosh, ISO and Windows.
/// </summary>
internal enum TextEncoding
{
	Unicode,
	Macintosh,
	Iso,
	Windows
}
