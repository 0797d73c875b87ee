/*
 * Singleton operator that ends a text block. Draw resets both the text matrix and the line matrix
 * of the visitor's text state to identity, and Serialize writes the operator text followed by a
 * closing byte.
 */
using System.Runtime.CompilerServices;

internal sealed class EndToken : ExportBase
{
    public const string Symbol = "ET";

    private EndToken()
    {
    }

    public static readonly EndToken Instance = new EndToken();

    [SpecialName]
    public string GetDisplayName()
    {
        return ResourceStrings.GetString(984699749);
    }

    public void Draw(Visitor visitor)
    {
        visitor.GetTextState().SetTextMatrix(Catalog.Identity);
        visitor.GetTextState().SetLineMatrix(Catalog.Identity);
    }

    public void Serialize(System.IO.Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984699749), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return ResourceStrings.GetString(984699749);
    }
}
