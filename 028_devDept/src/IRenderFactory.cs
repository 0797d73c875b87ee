/// <summary>
/// Creates a record source for a link.
/// </summary>
internal interface IRenderFactory
{
    IRecordSource Create(LinkRecord link);
}
