/*
 * Passes every stream operation straight to an inner stream, while also recording the bytes
 * written through Write so that FlushPrefixed can append a checksum of them. A caller clears the
 * record with ResetAndWrite, writes further data, then calls FlushPrefixed. WriteInt32 goes to the
 * inner stream without being recorded, so a value written that way stays outside the checksum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class LengthPrefixedStream : Stream
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly Stream inner;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly List<byte> buffer = new List<byte>();

    public LengthPrefixedStream(Stream inner)
    {
        this.inner = inner ?? throw new ArgumentNullException(StringTable.lha(873962623));
    }

    public override bool CanRead
    {
        get
        {
            return this.inner.CanRead;
        }
    }

    public override bool CanSeek
    {
        get
        {
            return this.inner.CanSeek;
        }
    }

    public override bool CanWrite
    {
        get
        {
            return this.inner.CanWrite;
        }
    }

    public override long Length
    {
        get
        {
            return this.inner.Length;
        }
    }

    public override long Position
    {
        get
        {
            return this.inner.Position;
        }
        set
        {
            this.inner.Position = value;
        }
    }

    public override void Flush()
    {
        this.inner.Flush();
    }

    public void ResetAndWrite(byte[] data)
    {
        // Clearing first makes data the start of the checksummed range.
        this.buffer.Clear();
        this.Write(data, 0, data.Length);
    }

    public void WriteInt32(int value)
    {
        BinaryHelper.WriteUInt32BigEndian(this.inner, unchecked((uint)value));
    }

    /// <summary>
    /// Reads, seeks and SetLength leave the recorded bytes untouched.
    /// </summary>
    public override int Read(byte[] data, int offset, int count)
    {
        return this.inner.Read(data, offset, count);
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        return this.inner.Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        this.inner.SetLength(value);
    }

    public override void Write(byte[] data, int offset, int count)
    {
        this.buffer.AddRange(data.Skip(offset).Take(count));
        this.inner.Write(data, offset, count);
    }

    public void FlushPrefixed()
    {
        // The record is not cleared here, so a second call without ResetAndWrite covers the same
        // bytes plus anything written since.
        int checksum = (int)Crc32.Compute(this.buffer);
        BinaryHelper.WriteUInt32BigEndian(this.inner, unchecked((uint)checksum));
    }
}
