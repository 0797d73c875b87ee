/// <summary>
/// Embedded bitmap table of a font file (FontFile.Sbit); the readers only carry it along.
/// </summary>
internal sealed class SbitData
{
}
