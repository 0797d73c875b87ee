/// <summary>
/// One entry of a font layout table (FontFile.LayoutTable.Entries); the readers only carry it along.
/// </summary>
internal sealed class LayoutEntry
{
}
