/// <summary>
/// Holds the two decimal operands of the "TD" operator. SaveTo replays it on a drawing context as a
/// LiraAmount of the negated upper value, followed by a TextLineMoveOperator with both values.
/// </summary>
internal sealed class Measure : IBlobSerializer {
    public const string Symbol = "TD";

    private readonly decimal lowerValue;
    private readonly decimal upperValue;

    public Measure(decimal lower, decimal upper) {
        lowerValue = lower;
        upperValue = upper;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string GetText() {
        return "TD";
    }

    public decimal GetLowerValue() {
        return lowerValue;
    }

    public decimal GetUpperValue() {
        return upperValue;
    }

    public void SaveTo(IDrawingContext context) {
        LiraAmount leading = new LiraAmount(-GetUpperValue());
        leading.SaveTo(context);
        TextLineMoveOperator move = new TextLineMoveOperator(GetLowerValue(), GetUpperValue());
        move.SaveTo(context);
    }

    /// <summary>
    /// Writes to the stream rather than reading from it: the lower value, the upper value and "TD",
    /// separated, then a terminator.
    /// </summary>
    public void LoadFrom(System.IO.Stream stream) {
        StreamWriterExtensions.WriteDecimal(stream, GetLowerValue());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteDecimal(stream, GetUpperValue());
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteText(stream, "TD", false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString() {
        return string.Format("Total depth: {0}, SDTV: {1}, Type:{2} symbol", (object)GetLowerValue(), (object)GetUpperValue(), (object)"TD");
    }
}
