/*
 * Singleton operator with no operands. SaveTo asks the drawing context to draw the shape with the
 * NonZero rule, and LoadFrom writes the operator text and a terminator to the stream.
 */
using System.IO;

internal sealed class TerminatorValue : IBlobSerializer
{
    public const string Symbol = "W";

    public static readonly TerminatorValue Instance = new TerminatorValue();

    private TerminatorValue()
    {
    }

    public string GetText()
    {
        return StringTable.GetString(873858658);
    }

    public void SaveTo(IDrawingContext context)
    {
        context.DrawShape(BooleanFormat.NonZero);
    }

    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, StringTable.GetString(873858658), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    /// <summary>
    /// Only the operator text, since there are no operands to show.
    /// </summary>
    public override string ToString()
    {
        return StringTable.GetString(873858658);
    }
}
