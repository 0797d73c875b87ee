/// <summary>
/// Bounding box table of a font file (FontFile.Bounds); the readers only carry it along.
/// </summary>
internal sealed class FontBounds
{
}
