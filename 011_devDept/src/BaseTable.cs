/// <summary>
/// Baseline table of a font layout table (FontFile.LayoutTable.Base); the readers only carry it along.
/// </summary>
internal sealed class BaseTable
{
}
