using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

internal sealed class NullSink : ExportBase
{
    public const string Symbol = @"S";

    private NullSink()
    {
    }

    /// <summary>
    /// The only instance, since the constructor is private.
    /// </summary>
    public static readonly NullSink Instance = new NullSink();

    [System.Runtime.CompilerServices.SpecialName]
    public string Name()
    {
        return ResourceStrings.GetString(984692239);
    }

    public void WriteTo(Visitor visitor)
    {
        visitor.StrokePath(false);
    }

    public void WriteToStream(System.IO.Stream stream)
    {
        StreamWriterExtensions.WriteText(
                stream,
                ResourceStrings.GetString(984692239),
                false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return ResourceStrings.GetString(984692239);
    }
}
