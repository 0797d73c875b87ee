/// <summary>
/// Holds one decimal and presents it in three ways: Render passes it to the drawing context as a
/// width, WriteTo writes it to a stream under the name that GetName returns, and ToString formats
/// it with that same name.
/// </summary>
internal sealed class LineWidthValue : IReportExporter
{
    public const string Symbol = "i";

    private readonly decimal value;

    public LineWidthValue(decimal number)
    {
        value = number;
    }

    public string GetName() => StringTable.Get(-908980154);

    public decimal GetValue() => value;

    public void Render(IPdfDrawingContext context) =>
        context.SetWidth(GetValue());

    public void WriteTo(System.IO.Stream stream) =>
        StreamWriterExtensions.WriteNamedDecimal(stream, GetValue(), StringTable.Get(-908980154));

    public override string ToString() =>
        string.Format(StringTable.Get(-908942817), GetValue(), StringTable.Get(-908980154));
}
