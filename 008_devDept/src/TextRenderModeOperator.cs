/*
 * Represents the text rendering mode operator Tr with its PaintMode. Emit sets that mode on a
 * visitor. WriteToStream writes the mode as a number followed by the operator name.
 */
using System.IO;

internal sealed class TextRenderModeOperator : ExportBase
{
    public const string Symbol = "Tr";

    private readonly PaintMode mode;

    public TextRenderModeOperator(PaintMode mode)
    {
        this.mode = mode;
    }

    /// <summary>
    /// The int is cast without a range check. An undefined value such as 9 is kept and written back
    /// out as 9.
    /// </summary>
    public TextRenderModeOperator(int mode)
    {
        this.mode = (PaintMode)mode;
    }

    public string OperatorName()
    {
        return ResourceStrings.GetString(984699949);
    }

    public PaintMode GetValue()
    {
        return mode;
    }

    public void Emit(Visitor visitor)
    {
        visitor.SetTextRenderingMode(GetValue());
    }

    public void WriteToStream(Stream stream)
    {
        StreamWriterExtensions.WriteDecimalNamed(stream, (decimal)(int)GetValue(), ResourceStrings.GetString(984699949));
    }

    public override string ToString()
    {
        return string.Format(ResourceStrings.GetString(984722613), GetValue(), ResourceStrings.GetString(984699949));
    }
}
