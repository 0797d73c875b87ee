/// <summary>
/// One item of a BindableRecordHeader's Items; the header only holds it.
/// </summary>
internal sealed class HeaderItem
{
}
