/*
 * A singleton whose text form is one fixed string from StringTable.lha, returned by both GetText
 * and ToString; LoadFrom writes that same string to the given stream, followed by a terminator,
 * and SaveTo does nothing.
 */
using System.IO;

internal sealed class BxSymbol : IBlobSerializer
{
    public const string Symbol = "BX";

    private BxSymbol()
    {
    }

    public static readonly BxSymbol Instance = new BxSymbol();

    public string GetText()
    {
        return StringTable.lha(873885634);
    }

    public void SaveTo(IDrawingContext context)
    {
    }

    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873885634), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return StringTable.lha(873885634);
    }
}
