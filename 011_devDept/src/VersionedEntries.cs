/// <summary>
/// Version information of a font layout table (FontFile.LayoutTable.VersionInfo, created with the table); the readers only carry it along.
/// </summary>
internal sealed class VersionedEntries
{
}
