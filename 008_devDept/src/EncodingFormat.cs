/// <summary>
/// Platform of a TrueType character-map subtable, as stored in the font's cmap table.
/// </summary>
internal enum EncodingFormat
{
	Macintosh = 1,
	Windows = 3,
}
