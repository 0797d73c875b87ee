/// <summary>
/// Glyph placement data of a character map table (FontFile.CharacterMapTable.Placement); the readers only carry it along.
/// </summary>
internal sealed class GlyphPlacement
{
}
