/*
 * Loads an OperationResult from a file or a stream. File bytes and ordinary stream contents go to
 * zpr, while a BufferView is passed to NativeBridge.mfj as a pointer plus its remaining length. By
 * default FromStream puts the stream back at its starting position.
 */
using System.Diagnostics;
using System.IO;

internal partial struct OperationResult
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int FirstWord;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int SecondWord;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ThirdWord;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int FourthWord;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Brush2 Index;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceType Section;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public MethodDescriptor Entries;

    public static OperationResult FromFile(string path)
    {
        return zpr(File.ReadAllBytes(path));
    }

    public static OperationResult FromStream(Stream stream)
    {
        return FromStream(stream, true);
    }

    public static OperationResult FromStream(Stream stream, bool restorePosition)
    {
        long position = 0L;
        // The saved position is written back after reading, so the stream looks unread; with
        // restorePosition false, a BufferView is left at its end.
        if (restorePosition)
        {
            position = stream.Position;
        }

        OperationResult result;
        if (stream is BufferView view)
        {
            // Only the bytes from the current position to the end are passed, with that length
            // cast to int.
            result = NativeBridge.mfj(view.GetPointer(), (int)(view.Length - view.Position));
            view.Position = view.Length;
        }
        else
        {
            byte[] data = StringMarshaller.abtk(stream);
            result = zpr(data);
        }

        if (restorePosition)
        {
            stream.Position = position;
        }
        return result;
    }
}
