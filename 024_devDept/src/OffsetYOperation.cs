/// <summary>
/// Wraps one decimal offset as a drawing operation. SaveTo applies it to a drawing context with
/// SetOffsetY, and LoadFrom writes the value followed by its operator name to a stream. ToString
/// formats the same pair using a format string from the string table.
/// </summary>
sealed class OffsetYOperation : IBlobSerializer
{
    public const string Symbol = "M";
    private readonly decimal value;

    public OffsetYOperation(decimal valueToMove)
    {
        value = valueToMove;
    }

    public string GetText()
    {
        return StringTable.GetString(873858594);
    }

    public decimal GetValue()
    {
        return value;
    }
    public void SaveTo(IDrawingContext t)
    {
        t.SetOffsetY(GetValue());
    }

    public void LoadFrom(System.IO.Stream writeTo)
    {
        StreamWriterExtensions.WriteNamedDecimal(writeTo, GetValue(), StringTable.GetString(873858594));
    }
    public override string ToString()
    {
        return string.Format(StringTable.GetString(873896162), GetValue(), StringTable.GetString(873858594));
    }
}
