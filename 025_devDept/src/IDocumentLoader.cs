/*
 * Validator that opens a Document2 from a path and saves one to a path or a stream.
 */
using System.IO;

internal interface IDocumentLoader : IValidator
{
  Document2 OpenDocument(string path);
  void SaveToPath(Document2 document, string path);
  void SaveToStream(Document2 document, Stream stream);
}
