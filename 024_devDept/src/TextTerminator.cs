/*
 * A singleton serializer for the symbol "T*". LoadFrom writes that text and a terminator to a
 * stream, and SaveTo resets the drawing context.
 */
using System.IO;

internal sealed class TextTerminator : IBlobSerializer
{
	public const string Symbol = "T*";

	private TextTerminator()
	{
	}

	public static readonly TextTerminator Instance = new TextTerminator();

	public string GetText()
	{
		return "T*";
	}

	public void SaveTo(IDrawingContext context)
	{
		context.Reset();
	}

	public void LoadFrom(Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, "T*", false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	public override string ToString()
	{
		return "T*";
	}
}
