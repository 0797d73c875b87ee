/*
 * Fixed paper sizes as rectangles anchored at the origin. The units are PDF points, 72 per inch:
 * Letter 612 by 792 is 8.5 by 11 inches, and A4 595.28 by 841.89 is 210 by 297 mm multiplied by
 * 72/25.4. The constructor rejects a null size with ArgumentNullException, and otherwise keeps the
 * rectangle, which GetSize returns.
 */
using System;

internal sealed class PaperSize2
{
	private readonly PdfRectangle bounds;

	public PaperSize2(PdfRectangle? size)
	{
		if (!size.HasValue)
		{
			throw new ArgumentNullException(StringTable.plg(-908907649));
		}
		bounds = size.GetValueOrDefault();
	}

	public static readonly PaperSize2 Letter = new PaperSize2(new PdfRectangle(0.0, 0.0, 612.0, 792.0));

	public static readonly PaperSize2 Legal = new PaperSize2(new PdfRectangle(0.0, 0.0, 612.0, 1008.0));

	public static readonly PaperSize2 A0 = new PaperSize2(new PdfRectangle(0.0, 0.0, 2383.9370078740158, 3370.3937007874015));

	public static readonly PaperSize2 A1 = new PaperSize2(new PdfRectangle(0.0, 0.0, 1683.779527559055, 2383.9370078740158));

	public static readonly PaperSize2 A2 = new PaperSize2(new PdfRectangle(0.0, 0.0, 1190.551181102362, 1683.779527559055));

	public static readonly PaperSize2 A3 = new PaperSize2(new PdfRectangle(0.0, 0.0, 841.8897637795275, 1190.551181102362));

	public static readonly PaperSize2 A4 = new PaperSize2(new PdfRectangle(0.0, 0.0, 595.275590551181, 841.8897637795275));

	public static readonly PaperSize2 A5 = new PaperSize2(new PdfRectangle(0.0, 0.0, 419.5275590551181, 595.275590551181));

	public static readonly PaperSize2 A6 = new PaperSize2(new PdfRectangle(0.0, 0.0, 297.6377952755905, 419.5275590551181));

	public PdfRectangle GetSize()
	{
		return bounds;
	}
}
