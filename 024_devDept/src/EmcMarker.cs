/*
 * Singleton whose GetText, ToString and LoadFrom share one string-table entry; LoadFrom writes it
 * plus a terminator to the stream, and SaveTo calls FillPath on the context.
 */
using System.IO;

internal sealed class EmcMarker : IBlobSerializer
{
	public const string Symbol = "EMC";

	public static readonly EmcMarker Instance = new EmcMarker();

	private EmcMarker()
	{
	}

	public string GetText()
	{
		return StringTable.Get(873885035);
	}

	public void SaveTo(IDrawingContext context)
	{
		context.FillPath();
	}

	public void LoadFrom(Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, StringTable.Get(873885035), false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	public override string ToString()
	{
		return StringTable.Get(873885035);
	}
}
