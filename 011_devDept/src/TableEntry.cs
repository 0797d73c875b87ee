/// <summary>
/// Extra table data of a preset record (PresetRecord.Extra); the readers only carry it along.
/// </summary>
internal sealed class TableEntry
{
}
