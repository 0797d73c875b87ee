/*
 * Singleton IDocumentStore whose GetName, ToString and saved content all use the same resolved
 * string. Load does nothing, and Save writes that string and then calls Serializer.ixa.
 */
using System.IO;

internal sealed class BoxSymbol : IDocumentStore
{
    public const string Symbol = "BX";

    /// <summary>
    /// The private constructor keeps Instance as the only object of this type.
    /// </summary>
    private BoxSymbol()
    {
    }

    public static readonly BoxSymbol Instance = new BoxSymbol();

    public string GetName()
    {
        return StringResolver.GetString(-436626985);
    }

    public void Load(IEntityEditor editor)
    {
    }

    public void Save(Stream stream)
    {
        Serializer.iwx(stream, StringResolver.GetString(-436626985), false);
        Serializer.ixa(stream);
    }

    public override string ToString()
    {
        return StringResolver.GetString(-436626985);
    }
}
