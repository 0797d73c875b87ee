/*
 * Holds a fixed list of decimals and emits them in two ways. SaveTo passes the values to the
 * drawing context's serializer writer. LoadFrom writes them to a stream, each followed by a
 * separator, then closes the list with the same string-table text that GetText returns and a
 * terminator. ToString joins the formatted values with a separator and a suffix.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

internal sealed class DecimalSeries : IBlobSerializer
{
    public const string Symbol = "SC";

    private readonly IReadOnlyList<decimal> values;

    public DecimalSeries(decimal[] values)
    {
        this.values = values;
    }

    [SpecialName]
    public string GetText()
    {
        return StringTable.GetString(873882153);
    }

    public IReadOnlyList<decimal> GetValues()
    {
        return values;
    }

    public void SaveTo(IDrawingContext dataStreamWriter)
    {
        dataStreamWriter.GetSerializer().GetWriter().WriteValues(GetValues(), null);
    }

    public void LoadFrom(Stream stream)
    {
        // Despite its name, this method only writes to the stream: one decimal and one separator
        // per value, in list order.
        foreach (var item in GetValues())
        {
            StreamWriterExtensions.WriteDecimal(stream, item);
            StreamWriterExtensions.WriteSeparator(stream);
        }
        StreamWriterExtensions.WriteText(stream, StringTable.GetString(873882153), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return string.Join(StringTable.GetString(873906206), System.Linq.Enumerable.Select<decimal, string>(GetValues(), (decimal value) => value.ToString(StringTable.GetString(873862151)))) + StringTable.GetString(873882134);
    }
}
