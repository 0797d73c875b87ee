/// <summary>
/// One operation of a page content stream (path, text, colour or state operator). Each operation
/// names its own run and write methods, so the interface only groups them.
/// </summary>
internal interface ExportBase
{
}
