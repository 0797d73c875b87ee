/// <summary>
/// One entry of a section table (SectionTable.entries); the readers only carry it along.
/// </summary>
internal sealed class VpElement
{
}
