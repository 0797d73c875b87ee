/*
 * Reads forward through an in-memory byte array one byte at a time, with peeking, seeking and bulk
 * reads. The position field starts at -1, meaning no byte has been read yet, and it always holds
 * the index of the last byte consumed. Advance, Seek and ReadInto all move that index and keep the
 * cached current byte in step with it. Dispose does nothing because only managed memory is held.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal sealed class ByteSequenceReader : ByteReader, IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly int lastIndex;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly byte[] bytes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int position;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte current;

    [DebuggerStepThrough]
    public ByteSequenceReader(IReadOnlyList<byte> a)
    {
        if (a == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984727722));
        }
        // A byte[] is kept by reference without copying, so later writes to the caller's array are
        // visible to the reader. Any other list is copied once by ToArray.
        byte[] array = a as byte[];
        if (array != null)
        {
            this.bytes = array;
        }
        else
        {
            this.bytes = a.ToArray<byte>();
        }
        // For an empty input lastIndex is -1, which equals the starting position, so IsAtEnd is
        // true and Advance returns false right away.
        this.lastIndex = this.bytes.Length - 1;
        this.position = -1;
    }

    [DebuggerStepThrough]
    public ByteSequenceReader(byte[] a)
    {
        this.bytes = (a ?? throw new ArgumentNullException(ResourceStrings.GetString(984727903)));
        this.position = -1;
        this.lastIndex = a.Length - 1;
    }

    /// <summary>
    /// Reports the number of bytes consumed so far. For example, after two successful Advance calls
    /// it returns 2.
    /// </summary>
    public long GetPosition()
    {
        return this.position + 1;
    }

    public bool Advance()
    {
        if (this.position == this.lastIndex)
        {
            return false;
        }
        this.position++;
        this.SetCurrent(this.bytes[this.position]);
        return true;
    }

    public byte GetCurrentByte()
    {
        return this.current;
    }

    private void SetCurrent(byte a)
    {
        this.current = a;
    }

    public long GetLength()
    {
        return this.bytes.Length;
    }

    public byte? PeekNext()
    {
        if (this.position == this.lastIndex)
        {
            return null;
        }
        return new byte?(this.bytes[this.position + 1]);
    }

    public bool IsAtEnd()
    {
        return this.position == this.lastIndex;
    }

    /// <summary>
    /// Sets position to a - 1 so that the next Advance reads byte a. Seek(0) rewinds to the start
    /// and clears the current byte to 0. A value greater than the length indexes past the array end
    /// and throws.
    /// </summary>
    public void Seek(long a)
    {
        this.position = (int)a - 1;
        this.SetCurrent((this.position < 0) ? (byte)0 : this.bytes[this.position]);
    }

    /// <summary>
    /// Copies up to b bytes, or a.Length when b is null, into the start of a and returns the number
    /// copied. A count below zero or above a.Length throws.
    /// </summary>
    public int ReadInto(byte[] a, int? b = null)
    {
        int num = a.Length;
        if (b.HasValue)
        {
            if (b.Value < 0)
            {
                throw new ArgumentOutOfRangeException(string.Format(ResourceStrings.GetString(984727888), b.Value));
            }
            if (b.Value > num)
            {
                throw new ArgumentOutOfRangeException(string.Format(ResourceStrings.GetString(984727915), b.Value, a.Length));
            }
            num = b.Value;
        }
        if (num == 0)
        {
            return 0;
        }
        // Counts the bytes not yet consumed. For example, with 10 bytes and position 3 (four bytes
        // read), 6 remain. A request for 8 copies 6 and leaves position at 9, the end.
        int available = this.bytes.Length - this.position - 1;
        int count = available < num ? available : num;
        int start = this.position + 1;
        Array.Copy(this.bytes, start, a, 0, count);
        // When nothing was copied, position and current stay unchanged. Otherwise current becomes
        // the last copied byte, which is the state a series of Advance calls would have left.
        if (count > 0)
        {
            this.position += count;
            this.SetCurrent(a[count - 1]);
        }
        return count;
    }

    public void Dispose()
    {
    }
}
