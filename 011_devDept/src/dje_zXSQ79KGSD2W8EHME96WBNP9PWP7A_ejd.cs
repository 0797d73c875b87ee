/// <summary>
/// Payload of a list entry and root of a header record (ListEntry.Payload, HeaderRecord.Root); the readers only carry it along.
/// </summary>
internal sealed class dje_zXSQ79KGSD2W8EHME96WBNP9PWP7A_ejd
{
}
