/// <summary>
/// One item of a BinaryRecordHeader's Items; the header only holds it.
/// </summary>
internal sealed class HeaderItem
{
}
