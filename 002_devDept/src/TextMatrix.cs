/*
 * Represents the PDF text matrix operator "Tm" as six decimal entries. Render sets both the text
 * matrix and the text line matrix to these entries, as Tm does. WriteTo writes the six numbers,
 * each followed by a separator, then the operator text and a terminator. ToString formats the same
 * values.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class TextMatrix : IReportExporter
{
	public const string Symbol = "Tm";

	private readonly decimal[] elements;

	/// <summary>
	/// Exactly six entries are required. The array is kept, not copied, so later changes made by
	/// the caller show through.
	/// </summary>
	public TextMatrix(decimal[] transformationMatrix)
	{
		if (transformationMatrix.Length != 6)
		{
			throw new ArgumentException(StringTable.plg(-909072779) + transformationMatrix);
		}
		elements = transformationMatrix;
	}

	[SpecialName]
	public string GetName()
	{
		return StringTable.plg(-909072708);
	}

	public decimal[] GetElements()
	{
		return elements;
	}

	public void Render(IPdfDrawingContext context)
	{
		PdfMatrix matrix = PdfMatrix.FromArray(GetElements());
		context.GetTextStyle().SetTextMatrix(matrix);
		context.GetTextStyle().SetLineMatrix(matrix);
	}

	public void WriteTo(Stream stream)
	{
		StreamWriterExtensions.WriteDecimal(stream, GetElements()[0]);
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteDecimal(stream, GetElements()[1]);
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteDecimal(stream, GetElements()[2]);
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteDecimal(stream, GetElements()[3]);
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteDecimal(stream, GetElements()[4]);
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteDecimal(stream, GetElements()[5]);
		StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteText(stream, StringTable.plg(-909072708), false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	public override string ToString()
	{
		return string.Format(StringTable.plg(-909074255), GetElements()[0], GetElements()[1], GetElements()[2], GetElements()[3], GetElements()[4], GetElements()[5], StringTable.plg(-909072708));
	}
}
