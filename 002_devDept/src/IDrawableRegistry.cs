/// <summary>
/// Registry filled from PdfDictionary items and queried by PdfName for streams, dictionaries,
/// readers and segments.
/// </summary>
internal interface IDrawableRegistry
{
	void AddItem(PdfDictionary item);
	void Clear();
	IDocumentReader GetVertex(PdfName name);
	PdfStream GetBlob(PdfName name);
	PdfDictionary GetCurve(PdfName name);
	IDocumentReader GetReader(PdfReference reference);
	bool TryGetSegment(PdfName name, out abp segment);
	PdfDictionary GetFace(PdfName name);
}
