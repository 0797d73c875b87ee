/// <summary>
/// A single shared operator with no operands and symbol W; the private constructor leaves Instance
/// as the only object. Render passes BooleanFormat.NonZero to SetColor, and WriteTo emits the
/// operator name followed by a terminator.
/// </summary>
sealed class NullOperand : IReportExporter // W
{
    public const string Symbol = "W";

    NullOperand()
    {
    }

    public static readonly NullOperand Instance = new NullOperand();

    public string GetName() => StringTable.plg(-908915564);

    public void Render(IPdfDrawingContext a) => a.SetColor(BooleanFormat.NonZero);

    public void WriteTo(System.IO.Stream a)
    {
        StreamWriterExtensions.WriteText(a, StringTable.plg(-908915564), false);
        StreamWriterExtensions.WriteTerminator(a);
    }

    public override string ToString() => StringTable.plg(-908915564);
}
