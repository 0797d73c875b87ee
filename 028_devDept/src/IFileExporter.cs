/*
 * Exports a path into a document view and saves views to a path or writer; it also validates
 * names.
 */
using System.IO;

internal interface IFileExporter : INameValidator
{
    IDocumentView Export(string path);
    void Save(IDocumentView view, string path);
    void Save(IDocumentView view, StreamWriter writer);
}
