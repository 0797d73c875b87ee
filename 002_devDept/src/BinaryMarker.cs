using System.IO;

internal sealed class BinaryMarker : IReportExporter
{
    public const string Symbol = "B";

    private BinaryMarker()
    {
    }

    public static readonly BinaryMarker Instance = new BinaryMarker();

    public string GetName()
    {
        return StringTable.GetString(-908915465);
    }

    /// <summary>
    /// Rendering fills the current shape by the nonzero rule and strokes it, without closing it.
    /// </summary>
    public void Render(IPdfDrawingContext context)
    {
        context.FillShape(BooleanFormat.NonZero, false);
    }

    /// <summary>
    /// Written as the operator name followed by a terminator, with no operands.
    /// </summary>
    public void WriteTo(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, StringTable.GetString(-908915465), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return StringTable.GetString(-908915465);
    }
}
