/*
 * Disposable store of PdfReference values keyed by Expression2, with an optional default on
 * lookup.
 */
using System;

internal interface IAttributeStore : IDisposable
{
	System.IO.Stream GetStream();
	PdfReference GetItem(Expression2 key);
	PdfReference GetItem(Expression2 key, PdfReference defaultValue);
	PdfReference GetCurrent();
	void SetTolerance(decimal tolerance);
	void Replace(PdfReference left, PdfReference right);
}
