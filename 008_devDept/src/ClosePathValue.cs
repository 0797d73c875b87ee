using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal sealed class ClosePathValue : ExportBase
{
    public const string Symbol = "h";

    private ClosePathValue()
    {
    }

    /// <summary>
    /// The private constructor makes this the only instance, so tokens can be compared by
    /// reference.
    /// </summary>
    public static readonly ClosePathValue Instance = new ClosePathValue();

    [SpecialName]
    public string Label()
    {
        return ResourceStrings.GetString(984692607);
    }

    public void ApplyValue(Visitor visitor)
    {
        Nullable<Point2D2> result;
        // The point is passed on only when the visitor returns a value; a null result leaves the
        // visitor unchanged.
        if ((result = visitor.__n37f2caf3283b20815039bda0()).HasValue)
        {
            visitor.__n630ef6aaaa347af730a4e9a7(result.Value);
        }
    }

    public void Serialize(System.IO.Stream stream)
    {
        // The label is written followed by a false byte; readers of this stream must expect both
        // in that order.
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984692607), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return ResourceStrings.GetString(984692607);
    }
}
