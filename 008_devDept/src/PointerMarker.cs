/*
 * Stateless export item used through its single Instance. It reports itself to a Visitor, and its
 * display name, ToString and saved text all come from the same resource string.
 */
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class PointerMarker : ExportBase
{
    public const string Symbol = "T*";
    private PointerMarker()
    {
    }
    public static readonly PointerMarker Instance = new PointerMarker();
    [SpecialName]
    public string GetDisplayName()
    {
        return ResourceStrings.GetString(984699676);
    }
    public void WriteTo(Visitor visitor)
    {
        visitor.VisitPointerMarker();
    }
    public void SaveTo(Stream s)
    {
        StreamWriterExtensions.WriteText(s, ResourceStrings.GetString(984699676), false);
        // One false byte follows the text, the same layout SimpleMarker writes.
        StreamWriterExtensions.WriteFalseByte(s);
    }
    public override string ToString()
    {
        return ResourceStrings.GetString(984699676);
    }
}
