/*
 * Writes numbered objects to a stream and records where each one starts, keyed by (id, 0). The
 * header line is written lazily before the first object, with DefaultVersion. GetCurrent hands out
 * increasing ids, and either GetItem overload writes an element under a new or a given id. Replace
 * then passes the collected offsets and the root and info keys to ValueSerializer.WriteDocument.
 * Dispose closes the stream only when the writer owns it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

internal class ObjectWriter : IAttributeStore, IDisposable
{
    protected static readonly decimal DefaultVersion = 1.2M;
    protected bool OwnsStream() => ownsStream;
    protected void SetOwnsStream(bool value) => ownsStream = value;
    protected bool IsHeaderWritten() => headerWritten;
    protected void SetHeaderWritten(bool value) => headerWritten = value;
    protected int GetNextId() => nextId;
    protected void SetNextId(int value) => nextId = value;
    public Stream GetStream() => stream;

    protected void SetStream(Stream value) => stream = value;
    /// <summary>
    /// Maps each written object's key to the stream position where the object starts. Because
    /// Dictionary.Add is used, writing the same key twice throws ArgumentException.
    /// </summary>
    protected Dictionary<CompositeKey, long> offsets = new Dictionary<CompositeKey, long>();
    private bool ownsStream;
    private bool headerWritten;
    private int nextId = 1;
    private Stream stream;

    /// <summary>
    /// The null check runs before CanWrite is read. ownsOutput decides whether Dispose also
    /// disposes the stream.
    /// </summary>
    internal ObjectWriter(Stream output, bool ownsOutput = true)
    {
        SetStream(output ?? throw new ArgumentNullException(StringTable.Get(-909059192)));
        if (!output.CanWrite)
        {
            throw new ArgumentException(StringTable.Get(-909059197));
        }

        SetOwnsStream(ownsOutput);
    }

    public virtual PdfReference GetItem(Expression2 element)
    {
        // If no header has been written yet, it is written now, so the recorded offset points past
        // it.
        if (!IsHeaderWritten())
        {
            SetTolerance(DefaultVersion);
        }

        PdfReference id = GetCurrent();
        // The position is taken before the object is written, so it is the object's start offset.
        offsets.Add(id.GetItem(), GetStream().Position);
        ValueSerializer.WriteValue(new PdfObject(GetStream().Position, id.GetItem(), element), GetStream());
        return id;
    }

    /// <summary>
    /// Uses the caller's id and leaves the internal counter unchanged.
    /// </summary>
    public virtual PdfReference GetItem(Expression2 element, PdfReference id)
    {
        if (!IsHeaderWritten())
        {
            SetTolerance(DefaultVersion);
        }

        offsets.Add(id.GetItem(), GetStream().Position);
        ValueSerializer.WriteValue(new PdfObject(GetStream().Position, id.GetItem(), element), GetStream());
        return id;
    }

    /// <summary>
    /// Ids count up from 1 with generation 0: the first call gives (1, 0), the next (2, 0).
    /// </summary>
    public PdfReference GetCurrent()
    {
        int id = GetNextId();
        SetNextId(id + 1);
        return new PdfReference(new CompositeKey(id, 0));
    }

    public void SetTolerance(decimal version)
    {
        // InvariantCulture keeps the version's decimal separator a period, whatever the current
        // culture.
        WriteAsciiLine(StringTable.Get(-909059112) +
            version.ToString(StringTable.Get(-909059124), CultureInfo.InvariantCulture),
            GetStream());
        StreamWriterExtensions.WriteText(GetStream(), StringTable.Get(-909059130), false);
        // Four fixed bytes and a line terminator follow the text, and headerWritten is set only
        // after all of it has been written.
        GetStream().WriteByte(169);
        GetStream().WriteByte(205);
        GetStream().WriteByte(196);
        GetStream().WriteByte(210);
        StreamWriterExtensions.WriteTerminator(GetStream());
        SetHeaderWritten(true);
    }

    /// <summary>
    /// Call this after all objects have been written: it hands the collected offsets, the root key
    /// and the optional info key to WriteDocument along with the stream.
    /// </summary>
    public void Replace(PdfReference root, PdfReference info = null)
    {
        ValueSerializer.WriteDocument(offsets, root.GetItem(), GetStream(), info?.GetItem());
    }

    private static void WriteAsciiLine(string text, Stream output)
    {
        byte[] bytes = ByteEncoder.GetBytes(text);
        output.Write(bytes, 0, bytes.Length);
        StreamWriterExtensions.WriteTerminator(output);
    }

    /// <summary>
    /// The stream is disposed only when the writer owns it, but the reference is cleared either
    /// way, so any later write finds a null stream.
    /// </summary>
    public void Dispose()
    {
        if (OwnsStream())
        {
            GetStream()?.Dispose();
        }

        SetStream(null);
    }
}
