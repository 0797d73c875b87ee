/*
 * Holds one ComponentTypes value together with the fixed symbol "BMC" and emits it in two ways.
 * WriteTo passes the value to a Visitor's BeginMarkedContent with both other arguments null.
 * WriteData writes the serialized value, then a true byte, the symbol text and a false byte to a
 * stream.
 */
using System;
using System.IO;

internal sealed class ArchiveWriter : ExportBase
{
    public const System.String Symbol = "BMC";

    private readonly ComponentTypes format;

    public ArchiveWriter(ComponentTypes a)
    {
        format = a;
    }

    private static readonly BinarySerializer Serializer = new BinarySerializer();

    [System.Runtime.CompilerServices.SpecialName]
    public System.String GetLabel()
    {
        return "BMC";
    }

    public ComponentTypes GetFormat()
    {
        return format;
    }

    public void WriteTo(Visitor a)
    {
        a.BeginMarkedContent(GetFormat(), null, null);
    }

    public void WriteData(System.IO.Stream a)
    {
        // These four writes run in a fixed order, and that order sets the byte layout that a
        // reader of the stream has to expect.
        Serializer.__nde4dc23db1ad751a81cd4284(GetFormat(), a);
        StreamWriterExtensions.WriteTrueByte(a);
        StreamWriterExtensions.WriteText(a, "BMC", false);
        StreamWriterExtensions.WriteFalseByte(a);
    }

    public override System.String ToString()
    {
        return System.String.Format("{0} (Symbol: {1})", GetFormat(), "BMC");
    }
}
