/// <summary>
/// Holds three public fields, which start at their default values; nothing here checks them.
/// </summary>
internal sealed class RequestContext
{
    public DocumentSummaryInfo Source;

    public Frame2 Options;

    public string Label;
}
