/*
 * Holds either text or raw bytes, whichever constructor was used. SaveTo sends a TextTerminator
 * and then a StringPayload to a drawing context. LoadFrom writes the value to a stream.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

internal sealed class PdfStringObject : IBlobSerializer
{
    public const string Symbol = "'";

    private readonly string text;

    private readonly byte[] bytes;

    public PdfStringObject(string name)
    {
        this.text = name;
    }

    public PdfStringObject(byte[] rawData)
    {
        this.bytes = rawData;
    }

    public string GetText()
    {
        return StringTable.lha(873896836);
    }

    [AllowNull]
    public string Text
    {
        get { return this.text; }
    }

    [AllowNull]
    public byte[] Bytes
    {
        get { return this.bytes; }
    }

    public void SaveTo(IDrawingContext context)
    {
        TextTerminator terminator = TextTerminator.Instance;
        // Text is preferred. An instance built from bytes has null Text, so its payload comes from
        // Bytes.
        StringPayload payload = this.Text != null ? new StringPayload(this.Text) : new StringPayload(this.Bytes);
        terminator.SaveTo(context);
        payload.SaveTo(context);
    }

    public void LoadFrom(Stream stream)
    {
        // Text instances write the text between two StringTable pieces. Byte instances write hex,
        // a separator and the same StringTable text that GetText returns. Both paths end with a
        // terminator.
        if (this.Bytes == null)
        {
            StreamWriterExtensions.WriteText(stream, StringTable.lha(873896057) + this.Text + StringTable.lha(873882432), false);
            StreamWriterExtensions.WriteTerminator(stream);
            return;
        }
        StreamWriterExtensions.WriteHex(stream, this.Bytes);
        StreamWriterExtensions.WriteSeparator(stream);
        StreamWriterExtensions.WriteText(stream, StringTable.lha(873896836), false);
        StreamWriterExtensions.WriteTerminator(stream);
    }

    public override string ToString()
    {
        return this.Text + StringTable.lha(873882446);
    }
}
