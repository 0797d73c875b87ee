/*
 * A single shared IBlobSerializer whose text and ToString come from one string table entry; SaveTo
 * only turns antialiasing off, and LoadFrom writes that text and a terminator to the stream.
 */
using System.IO;

internal sealed class TextSymbol : IBlobSerializer
{
	public const string Symbol = "S";

	private TextSymbol()
	{
	}

	public static readonly TextSymbol Instance = new TextSymbol();

	public string GetText()
	{
		return StringTable.GetString(873858562);
	}

	public void SaveTo(IDrawingContext context)
	{
		context.SetAntialias(false);
	}

	public void LoadFrom(Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, StringTable.GetString(873858562), false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	public override string ToString()
	{
		return StringTable.GetString(873858562);
	}
}
