/// <summary>
/// Reader contract in which TryGetIndex returns an int plus an out index, unlike TryGetName, which
/// returns a bool.
/// </summary>
internal interface IDocumentReader
{
    PdfName GetHeader();
    bool IsReady();
    decimal GetVersion();
    ViewOptions GetViewOptions();
    int TryGetIndex(IStreamReader reader, out int index);
    bool TryGetName(int index, out string name);
    BuildResult GetItem(int index);
    PdfMatrix GetContext();
}
