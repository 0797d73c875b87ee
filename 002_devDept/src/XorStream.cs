/*
 * Wraps a stream and masks each byte read or written with the low byte of key OR'd with that
 * byte's position in the wrapped stream. Because the mask is applied with XOR, applying it again
 * at the same position restores the byte. Position, length and seeking pass straight through, and
 * Position is read before each transfer, so the wrapped stream must support it.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

internal sealed class XorStream : Stream
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int key;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Stream stream;

    public XorStream(Stream stream, int key)
    {
        SetBaseStream(stream);
        this.key = key;
    }

    public Stream BaseStream()
    {
        return stream;
    }

    private void SetBaseStream(Stream value)
    {
        stream = value;
    }

    public override bool CanRead => BaseStream().CanRead;

    public override bool CanSeek => BaseStream().CanSeek;

    public override bool CanWrite => BaseStream().CanWrite;

    public override void Flush()
    {
        BaseStream().Flush();
    }

    public override long Length => BaseStream().Length;

    public override long Position
    {
        get => BaseStream().Position;
        set => BaseStream().Position = value;
    }

    private byte Transform(byte value, long position)
    {
        // The mask ORs key with the position and keeps the low byte: key 0x10 at position 3 gives
        // 0x13, and so does position 0x113.
        byte mask = (byte)((uint)key | position);
        return (byte)(value ^ mask);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        // Masks a copy so the caller's buffer is left unchanged.
        byte[] copy = new byte[count];
        Buffer.BlockCopy(buffer, offset, copy, 0, count);
        long position = Position;
        for (int i = 0; i < count; i++)
        {
            copy[i] = Transform(copy[i], position + i);
        }

        BaseStream().Write(copy, 0, count);
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        long position = Position;
        byte[] temp = new byte[count];
        int read = BaseStream().Read(temp, 0, count);
        // Only the bytes actually read are masked and stored in buffer from offset.
        for (int i = 0; i < read; i++)
        {
            buffer[i + offset] = Transform(temp[i], position + i);
        }

        return read;
    }

    public override long Seek(long offset, SeekOrigin origin) => BaseStream().Seek(offset, origin);

    public override void SetLength(long value) => BaseStream().SetLength(value);
}
