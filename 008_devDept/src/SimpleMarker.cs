/*
 * Singleton export item with no data: a Visitor gets VisitSimpleMarker, and the display name,
 * ToString and saved text share one resource string.
 */
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class SimpleMarker : ExportBase
{
    public const string Symbol = "q";
    private SimpleMarker()
    {
    }
    public static readonly SimpleMarker Instance = new SimpleMarker();
    [SpecialName]
    public string GetDisplayName()
    {
        return ResourceStrings.GetString(984692543);
    }
    public void WriteTo(Visitor visitor)
    {
        visitor.VisitSimpleMarker();
    }
    public void SaveTo(Stream s)
    {
        StreamWriterExtensions.WriteText(s, ResourceStrings.GetString(984692543), false);
        // One false byte follows the text, matching PointerMarker's layout.
        StreamWriterExtensions.WriteFalseByte(s);
    }
    public override string ToString()
    {
        return ResourceStrings.GetString(984692543);
    }
}
