/// <summary>
/// Represents a stateless operator with the symbol T* and no operands: rendering resets the
/// processor's transform, and WriteTo emits only the symbol and a terminator.
/// </summary>
internal sealed class EndOp : IReportExporter
{
    public static readonly EndOp Instance = new EndOp();

    /// <summary>
    /// A constant holding the symbol for this class as '<c>T*</c>'.
    /// </summary>
    public const string Symbol = "T*";

    /// <summary>
    /// The constructor is private so that all callers share Instance, which works because the
    /// operator holds no state.
    /// </summary>
    private EndOp()
    {
    }

    public string GetName()
    {
        return Symbol;
    }

    public void Render(IPdfDrawingContext processor)
    {
        processor.ResetTransform();
    }

    public void WriteTo(System.IO.Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, Symbol, false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return Symbol;
    }
}
