/// <summary>
/// Formats a list host into a document view, optionally with report options.
/// </summary>
internal interface IReportFormatter
{
    IDocumentView Format(IListHost host);
    IDocumentView Format(IListHost host, ReportOptions options);
}
