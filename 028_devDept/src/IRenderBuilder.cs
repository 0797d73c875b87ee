/// <summary>
/// Builds a record source from a link.
/// </summary>
internal interface IRenderBuilder
{
    IRecordSource Build(LinkRecord link);
}
