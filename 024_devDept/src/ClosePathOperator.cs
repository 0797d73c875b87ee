/*
 * Represents the "h" operator as one shared instance: LoadFrom writes the token plus a terminator
 * to a stream, and SaveTo returns the context's current path to its recorded start point.
 */
using System.IO;

internal sealed class ClosePathOperator : IBlobSerializer
{
	public const string Symbol = "h";

	public static readonly ClosePathOperator Instance = new ClosePathOperator();

	private ClosePathOperator()
	{
	}

	public string GetText()
	{
		return "h";
	}

	public void SaveTo(IDrawingContext context)
	{
		DoublePoint? start = context.GetOpacity();
		if (start.HasValue)
		{
			context.SetCurrentPath(start.Value);
		}
	}

	public void LoadFrom(Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, "h", false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	public override string ToString()
	{
		return "h";
	}
}
