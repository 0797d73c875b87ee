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
    /// Rendering fills the current shape with both fill rules and does not stroke it.
    /// </summary>
    public void Render(IDrawingContext context)
    {
        context.FillShape(BooleanFormat.Both, false);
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
