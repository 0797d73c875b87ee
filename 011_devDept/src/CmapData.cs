/// <summary>
/// Character-to-glyph mapping table of a font file (FontFile.Cmap); the readers only carry it along.
/// </summary>
internal sealed class CmapData
{
}
