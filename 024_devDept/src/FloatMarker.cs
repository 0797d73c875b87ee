/*
 * A single shared instance, since the constructor is private, that carries no data. Its stream
 * form is only its fixed text followed by a terminator, and SaveTo makes one DrawImage call with
 * BooleanFormat.NonZero.
 */
using System.IO;
using System.Runtime.CompilerServices;

internal sealed class FloatMarker : IBlobSerializer
{
    public const string Symbol = "f";

    private FloatMarker() { }

    public static readonly FloatMarker Instance = new FloatMarker();

    [SpecialName]
    public string GetText()
    {
        return StringTable.lha(873858762);
    }

    public void SaveTo(IDrawingContext context)
    {
        context.DrawImage(BooleanFormat.NonZero, false);
    }

    public void LoadFrom(Stream stream)
    {
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873858762), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return StringTable.lha(873858762);
    }
}
