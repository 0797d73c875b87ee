/*
 * A single shared document store that writes only its name followed by an end marker; loading does
 * nothing. The name, ToString and the saved text all use the same resolved string.
 */
using System.IO;

internal sealed class SymbolMarker : IDocumentStore
{
	public const string Symbol = "EX";

	public static readonly SymbolMarker Instance = new SymbolMarker();

	private SymbolMarker()
	{
	}

	public string GetName()
	{
		return StringResolver.GetString(-436626978);
	}

	public void Load(IEntityEditor editor)
	{
	}

	public void Save(Stream stream)
	{
		Serializer.WriteString(stream, StringResolver.GetString(-436626978), false);
		Serializer.WriteEnd(stream);
	}

	public override string ToString()
	{
		return StringResolver.GetString(-436626978);
	}
}
