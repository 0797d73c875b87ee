/// <summary>
/// Maps a PdfDictionary to an IDocumentReader through a single ResolveCatalog call.
/// </summary>
internal interface IDataSourceResolver
{
    IDocumentReader ResolveCatalog(PdfDictionary values);
}
