/*
 * Holds either a string or a byte array, whichever constructor was used, and outputs it. Render
 * passes it to drawing operators, and WriteTo writes it to a stream.
 */
using System.IO;

sealed class Literal : IReportExporter
{
    public const string Symbol = "'";

    private readonly string text;
    private readonly byte[] data;

    public Literal(string a)
    {
        this.text = a;
    }

    public Literal(byte[] a)
    {
        this.data = a;
    }

    public string GetName()
    {
        return StringTable.plg(-908941060);
    }

    /// <summary>
    /// Get the encoded string value. 
    /// </summary>
    [DebugHidden]
    public string Text
    {
        get
        {
            return this.text;
        }
    }

    /// <summary>
    /// Get the encoded binary value. 
    /// </summary>
    [DebugHidden]
    public byte[] Data
    {
        get
        {
            return data;
        }
    }

    public void Render(IPdfDrawingContext context)
    {
        EndOp endOp = EndOp.Instance;
        // Text takes precedence when it is set; otherwise the byte data is used. EndOp is rendered
        // before the operand.
        ByteArrayOpB operand = Text != null ? new ByteArrayOpB(Text) : new ByteArrayOpB(Data);
        endOp.Render(context);
        operand.Render(context);
    }

    public void WriteTo(Stream a)
    {
        // A text literal is written wrapped between two table strings. A byte literal is written
        // as hex, followed by a separator and the name that GetName returns.
        if (Data == null)
        {
            StreamWriterExtensions.WriteText(a, StringTable.plg(-908939393) + Text + StringTable.plg(-909072715), false);
            StreamWriterExtensions.WriteTerminator(a);
        }
        else
        {
            StreamWriterExtensions.WriteHex(a, Data);
            StreamWriterExtensions.WriteSeparator(a);
            StreamWriterExtensions.WriteText(a, StringTable.plg(-908941060), false);
            StreamWriterExtensions.WriteTerminator(a);
        }
    }

    public override string ToString()
    {
        // For an instance built from bytes Text is null, so only the table suffix is returned.
        return Text + StringTable.plg(-909072721);
    }
}
