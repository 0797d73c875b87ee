/// <summary>
/// Extra information attached to an object record header; the readers only carry it along.
/// </summary>
internal sealed class HeaderInfo
{
}
