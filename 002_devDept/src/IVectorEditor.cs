/// <summary>
/// Editable color or shading description. It reports a color space and its alternate plus start and
/// end names, and it takes decimal components, color values, radius, offset, highlight and bounds.
/// </summary>
internal interface IVectorEditor
{
	ColorSpaceKind GetColorSpace();
	ColorSpaceKind GetAlternateColorSpace();
	PdfName GetStart();
	PdfName GetEnd();
	void SetStart(PdfName value);
	void SetEnd(PdfName value);
	void SetRadius(decimal x);
	void SetComponents(decimal p0, decimal p1, decimal p2);
	void SetColor(decimal p0, decimal p1, decimal p2, decimal p3);
	void SetOffset(decimal offset);
	void SetHighlight(decimal p0, decimal p1, decimal p2);
	void SetBounds(decimal p0, decimal p1, decimal p2, decimal p3);
}
