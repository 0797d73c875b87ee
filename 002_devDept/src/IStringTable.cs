/// <summary>
/// Maps indexes to font names, family names and glyph indexes, and maps names back to indexes.
/// </summary>
internal interface IStringTable
{
	bool IsAvailable();
	string GetFontName(int index);
	string GetFamilyName(int index);
	int GetGlyphIndex(int index);
	int GetIndexOf(string name);
}
