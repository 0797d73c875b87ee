/*
 * Wraps a list of decimal values and emits it in two ways. SaveTo passes the values to a drawing
 * context. LoadFrom writes them to a stream, each followed by a separator, and then writes the
 * fixed text and a terminator.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

internal sealed class DecimalSequence : IBlobSerializer
{
    public const string Symbol = "sc";

    private readonly IReadOnlyList<decimal> values;

    public DecimalSequence(decimal[] values)
    {
        // The array is kept by reference, so later changes to it show through GetValues.
        this.values = values;
    }

    [SpecialName]
    public string GetText()
    {
        return StringTable.lha(873885165);
    }

    public IReadOnlyList<decimal> GetValues()
    {
        return values;
    }

    public void SaveTo(IDrawingContext context)
    {
        context.__ne6ba878e92080abeb2e8c1e4().sta().__n3b6e8eccd896e864be8968a9(GetValues(), null);
    }

    public void LoadFrom(Stream stream)
    {
        foreach (decimal value in GetValues())
        {
            StreamWriterExtensions.WriteDecimal(stream, value);
            StreamWriterExtensions.WriteSeparator(stream);
        }
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873885165), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        // Each value is formatted with the same format string, the results are joined, and a fixed
        // suffix is appended.
        return string.Join(StringTable.lha(873906206), GetValues().Select(value => value.ToString(StringTable.lha(873862151))).ToArray()) + StringTable.lha(873885146);
    }
}
