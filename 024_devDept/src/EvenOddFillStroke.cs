/*
 * Stateless singleton serializer. SaveTo asks the drawing context for DrawImageScaled with
 * BooleanFormat.EvenOdd. LoadFrom writes to the stream rather than reading: it writes the
 * StringTable text that GetText and ToString return, then a terminator.
 */
using System.IO;

internal sealed class EvenOddFillStroke : IBlobSerializer
{
    public const string Symbol = "B*";

    private EvenOddFillStroke()
    {
    }

    public static readonly EvenOddFillStroke Instance = new EvenOddFillStroke();

    public string GetText()
    {
        return StringTable.lha(873885156);
    }

    public void SaveTo(IDrawingContext context)
    {
        context.DrawImageScaled(BooleanFormat.EvenOdd, false);
    }

    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873885156), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return StringTable.lha(873885156);
    }
}
