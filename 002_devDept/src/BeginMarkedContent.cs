/*
 * Represents one marked-content operator with a tag and properties given either as a name or as a
 * dictionary. It either replays the operator on a drawing context or serializes it as operands
 * followed by the BDC symbol.
 */
using System.IO;

internal sealed class BeginMarkedContent : IReportExporter
{
	public const string Symbol = "BDC";

	private readonly PdfName tag;

	private readonly PdfName propertiesName;

	private readonly PdfDictionary properties;

	/// <summary>
	/// Each constructor fills only one of propertiesName and properties and leaves the other null,
	/// and WriteTo relies on that to choose what to emit.
	/// </summary>
	public BeginMarkedContent(PdfName tag, PdfName properties)
	{
		this.tag = tag;
		this.propertiesName = properties;
	}

	public BeginMarkedContent(PdfName tag, PdfDictionary properties)
	{
		this.tag = tag;
		this.properties = properties;
	}

	public string GetName() => "BDC";

	public PdfName GetTag() => tag;

	/// <devdoc>
	///     Accesses the properties name.
	/// </devdoc>
	[DebugHidden]
	public PdfName PropertyObject {
		get	{ return this.propertiesName; }
	}

	/// <devdoc>
	///     Accesses the properties dictionary.
	/// </devdoc>
	[DebugHidden]
	public PdfDictionary PropertyList {
		get	{ return this.properties; }
	}

	public void Render(IPdfDrawingContext processor)
	{
		processor.DrawArc(GetTag(), PropertyObject, PropertyList);
	}

	public void WriteTo(Stream output)
	{
		ValueSerializer.WriteValue(GetTag(), output);
		StreamWriterExtensions.WriteSeparator(output);
		// A set name takes precedence; otherwise the dictionary field is written.
		if (PropertyObject != null) {
			ValueSerializer.WriteValue(PropertyObject, output);
		}
		else {
			ValueSerializer.WriteValue(PropertyList, output);
		}
		StreamWriterExtensions.WriteSeparator(output);
		StreamWriterExtensions.WriteText(output, Symbol, false);
		StreamWriterExtensions.WriteTerminator(output);
	}
}
