/// <summary>
/// Returns an IDocumentReader for a PdfDictionary through GetCatalog.
/// </summary>
internal interface IWorkspaceSource
{
    IDocumentReader GetCatalog(PdfDictionary values);
}
