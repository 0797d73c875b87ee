/// <summary>
/// Naming table of a font file (FontFile.Names); the readers only carry it along.
/// </summary>
internal sealed class NameCollection
{
}
