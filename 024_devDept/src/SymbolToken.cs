using System;
using System.IO;

/// <summary>
/// Stateless, so the single Instance is shared and the constructor is private.
/// </summary>
internal sealed class SymbolToken : IBlobSerializer
{
	public const string Symbol = "Q";

	private SymbolToken()
	{
	}

	public static readonly SymbolToken Instance = new SymbolToken();

	public string GetText()
	{
		return StringTable.GetString(873858578);
	}

	public void SaveTo(IDrawingContext context)
	{
		// Restoring is allowed only when the context depth is above one. At depth one or less it
		// throws.
		if (context.GetDepth() > 1)
		{
			context.Restore();
			return;
		}

		throw new InvalidOperationException(StringTable.GetString(873882271));
	}

	public void LoadFrom(Stream stream)
	{
		StreamWriterExtensions.WriteText(stream, StringTable.GetString(873858578), false);
		StreamWriterExtensions.WriteTerminator(stream);
	}

	public override string ToString()
	{
		return StringTable.GetString(873858578);
	}
}
