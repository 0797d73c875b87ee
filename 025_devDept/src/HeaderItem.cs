/// <summary>
/// One item of a RecordHeader's Items; the header only holds it.
/// </summary>
internal sealed class HeaderItem
{
}
