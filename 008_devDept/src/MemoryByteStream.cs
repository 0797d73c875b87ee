/*
 * A growable or fixed in-memory byte stream over a byte array, with an origin offset. The origin,
 * position, length and capacity fields are all absolute indices into the array. Length and
 * Position report values relative to the origin. Writes past the current length extend it and zero
 * any gap left by an earlier seek. GetBuffer, GetPositionIndex and ConsumeBytes let a reader
 * decode straight from the array without copying.
 */
using System;
using System.Diagnostics;
using System.IO;

/// <summary>
///     A <see cref="ByteSource" /> backed by a byte array.
/// </summary>
internal sealed class MemoryByteStream : ByteSource, IDisposable
{
    /// <summary>
    /// The backing array. The array-taking constructors keep the caller's array itself, so changes
    /// show up on both sides.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] buffer;
    /// <summary>
    /// Absolute index where the stream's data begins. Only the range constructor sets it to a
    /// nonzero value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int origin;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int position;
    /// <summary>
    /// Absolute end of the data, not a count from origin.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int length;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int capacity;
    /// <summary>
    /// Only the capacity constructor sets this to true. The array constructors leave it false, so
    /// they cannot grow.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool expandable;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool writable;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isOpen;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool disposed;

    public MemoryByteStream() : this(0)
    {
    }

    /// <summary>
    /// Starts empty with the given capacity and may reallocate as it grows.
    /// </summary>
    public MemoryByteStream(int capacity)
    {
        if (capacity < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        buffer = new byte[capacity];
        this.capacity = capacity;
        expandable = true;
        writable = true;
        origin = 0;
        isOpen = true;
    }

    public MemoryByteStream(byte[] buffer) : this(buffer, true)
    {
    }

    public MemoryByteStream(byte[] buffer, bool writable)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException();
        }
        this.buffer = buffer;
        length = capacity = buffer.Length;
        this.writable = writable;
        origin = 0;
        isOpen = true;
    }

    public MemoryByteStream(byte[] buffer, int index, int count) : this(buffer, index, count, true)
    {
    }

    /// <summary>
    /// Wraps buffer[index .. index+count). Both position and origin start at index, and length and
    /// capacity are set to the end index index+count.
    /// </summary>
    public MemoryByteStream(byte[] buffer, int index, int count, bool writable)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException();
        }
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (buffer.Length - index < count)
        {
            throw new ArgumentException();
        }
        this.buffer = buffer;
        origin = position = index;
        length = capacity = index + count;
        this.writable = writable;
        expandable = false;
        isOpen = true;
    }

    public override bool IsOpen
    {
        get
        {
            return isOpen;
        }
    }

    public override bool CanSeek
    {
        get
        {
            return isOpen;
        }
    }

    public override bool CanWrite
    {
        get
        {
            return writable;
        }
    }

    /// <summary>
    /// Only clears the open, writable and expandable flags. The array is kept, and later calls that
    /// check isOpen throw.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                isOpen = false;
                writable = false;
                expandable = false;
            }
            disposed = true;
        }
    }

    /// <summary>
    /// Grows to the largest of the requested size, 256, and twice the current capacity. For
    /// example, capacity 300 and value 301 give 600. It returns true only when it reallocates,
    /// which tells callers the new tail is already zero.
    /// </summary>
    private bool EnsureCapacity(int value)
    {
        if (value < 0)
        {
            throw new IOException();
        }
        if (value > capacity)
        {
            int newCapacity = value;
            if (newCapacity < 256)
            {
                newCapacity = 256;
            }
            if (newCapacity < capacity * 2)
            {
                newCapacity = capacity * 2;
            }
            SetCapacity(newCapacity);
            return true;
        }
        return false;
    }

    public override void Flush()
    {
    }

    /// <summary>
    /// Returns the backing array itself, including any bytes before the origin. Pair it with
    /// GetPositionIndex, which is also absolute.
    /// </summary>
    internal byte[] GetBuffer()
    {
        return buffer;
    }

    internal void GetBounds(out int start, out int end)
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        start = origin;
        end = length;
    }

    internal int GetPositionIndex()
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        return position;
    }

    /// <summary>
    /// Advances the position by up to count bytes without copying and returns how many it skipped.
    /// The result is 0 when the position is already at or past the end.
    /// </summary>
    public int ConsumeBytes(int count)
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        int n = length - position;
        if (n > count)
        {
            n = count;
        }
        if (n < 0)
        {
            n = 0;
        }
        position += n;
        return n;
    }

    public int GetCapacity()
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        return capacity - origin;
    }

    /// <summary>
    /// Reallocates and copies bytes 0..length. That needs expandable to be true, and the new size
    /// cannot cut below length. A value of 0 drops the array entirely.
    /// </summary>
    public void SetCapacity(int value)
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        if (value != capacity)
        {
            if (!expandable)
            {
                throw new Exception();
            }
            if (value < length)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (value > 0)
            {
                byte[] newBuffer = new byte[value];
                if (length > 0)
                {
                    Buffer.BlockCopy(buffer, 0, newBuffer, 0, length);
                }
                buffer = newBuffer;
            }
            else
            {
                buffer = null;
            }
            capacity = value;
        }
    }

    public override long Length
    {
        get
        {
            if (!isOpen)
            {
                throw new Exception();
            }
            return length - origin;
        }
    }

    /// <summary>
    /// The setter accepts positions past the end. Reads there return nothing, and the next write
    /// fills the gap with zeros.
    /// </summary>
    public override long Position
    {
        get
        {
            if (!isOpen)
            {
                throw new Exception();
            }
            return position - origin;
        }
        set
        {
            if (!isOpen)
            {
                throw new Exception();
            }
            if (value < 0L)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (value > int.MaxValue)
            {
                throw new ArgumentOutOfRangeException();
            }
            position = origin + (int)value;
        }
    }

    public override int Read(byte[] bytes, int offset, int count)
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        if (bytes == null)
        {
            throw new ArgumentNullException();
        }
        if (offset < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (bytes.Length - offset < count)
        {
            throw new ArgumentException();
        }
        int n = length - position;
        if (n > count)
        {
            n = count;
        }
        if (n <= 0)
        {
            return 0;
        }
        // Copies of eight bytes or fewer go byte by byte. Larger ones use Buffer.BlockCopy.
        if (n <= 8)
        {
            int byteCount = n;
            while (--byteCount >= 0)
            {
                bytes[offset + byteCount] = buffer[position + byteCount];
            }
        }
        else
        {
            Buffer.BlockCopy(buffer, position, bytes, offset, n);
        }
        position += n;
        return n;
    }

    public override int ReadByte()
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        if (position >= length)
        {
            return -1;
        }
        return buffer[position++];
    }

    /// <summary>
    /// Any target before the origin throws IOException. Targets past the end are allowed. The
    /// return value is the position field.
    /// </summary>
    public override long Seek(long offset, SeekOrigin loc)
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        if (offset > int.MaxValue)
        {
            throw new ArgumentOutOfRangeException();
        }
        switch (loc)
        {
            case SeekOrigin.Begin:
                if (offset < 0L)
                {
                    throw new IOException();
                }
                position = origin + (int)offset;
                break;
            case SeekOrigin.Current:
                if (offset + position < origin)
                {
                    throw new IOException();
                }
                position += (int)offset;
                break;
            case SeekOrigin.End:
                if (length + offset < origin)
                {
                    throw new IOException();
                }
                position = length + (int)offset;
                break;
            default:
                throw new ArgumentException();
        }
        return position;
    }

    /// <summary>
    /// Checks writable but not isOpen. When growing without a reallocation, it clears the old tail
    /// between length and the new end, because earlier writes may have left stale bytes there. A
    /// freshly allocated array is already zero.
    /// </summary>
    public override void SetLength(long value)
    {
        if (!writable)
        {
            throw new Exception();
        }
        if (value > int.MaxValue)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (value < 0L || value > int.MaxValue - origin)
        {
            throw new ArgumentOutOfRangeException();
        }
        // Example: origin 10 and value 5 give an absolute end of 15.
        int newLength = origin + (int)value;
        if (!EnsureCapacity(newLength) && newLength > length)
        {
            Array.Clear(buffer, length, newLength - length);
        }
        length = newLength;
        if (position > newLength)
        {
            position = newLength;
        }
    }

    public byte[] ToArray()
    {
        byte[] copy = new byte[length - origin];
        Buffer.BlockCopy(buffer, origin, copy, 0, length - origin);
        return copy;
    }

    public override void Write(byte[] bytes, int offset, int count)
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        if (!writable)
        {
            throw new Exception();
        }
        if (bytes == null)
        {
            throw new ArgumentNullException();
        }
        if (offset < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (bytes.Length - offset < count)
        {
            throw new ArgumentException();
        }
        // A sum that overflows comes out negative, so it is rejected here.
        int newPosition = position + count;
        if (newPosition < 0)
        {
            throw new IOException();
        }
        if (newPosition > length)
        {
            // Zeroing is needed only when a seek left the position beyond length. Array.Clear
            // covers length..newPosition, and the part from position onward is overwritten right
            // after.
            bool mustZero = position > length;
            if (newPosition > capacity && EnsureCapacity(newPosition))
            {
                mustZero = false;
            }
            if (mustZero)
            {
                Array.Clear(buffer, length, newPosition - length);
            }
            length = newPosition;
        }
        if (count <= 8)
        {
            int byteCount = count;
            while (--byteCount >= 0)
            {
                buffer[position + byteCount] = bytes[offset + byteCount];
            }
        }
        else
        {
            Buffer.BlockCopy(bytes, offset, buffer, position, count);
        }
        position = newPosition;
    }

    /// <summary>
    /// When extending, only the gap from length up to position is cleared. The byte at position is
    /// written directly.
    /// </summary>
    public override void WriteByte(byte value)
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        if (!writable)
        {
            throw new Exception();
        }
        if (position >= length)
        {
            int newLength = position + 1;
            bool mustZero = position > length;
            // Uses >= where Write uses >, so a write landing exactly at capacity also calls
            // EnsureCapacity.
            if (newLength >= capacity && EnsureCapacity(newLength))
            {
                mustZero = false;
            }
            if (mustZero)
            {
                Array.Clear(buffer, length, position - length);
            }
            length = newLength;
        }
        buffer[position++] = value;
    }

    /// <summary>
    /// Writes only the data range, origin..length.
    /// </summary>
    public void WriteTo(Stream stream)
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        if (stream == null)
        {
            throw new ArgumentNullException();
        }
        stream.Write(buffer, origin, length - origin);
    }

    /// <summary>
    /// Moves the position by 4 before the bounds check. On a short read it leaves the position at
    /// length and throws.
    /// </summary>
    internal int ReadInt32Raw()
    {
        if (!isOpen)
        {
            throw new Exception();
        }
        int end;
        position = end = position + 4;
        if (end > length)
        {
            position = length;
            throw new Exception();
        }
        // Byte order is b0<<24 | b3<<16 | b2<<8 | b1, matching PrimitiveReader.ReadInt32's other
        // path. For example, bytes 01 02 03 04 give 0x01040302.
        return buffer[end - 1] << 16 | buffer[end - 2] << 8 | buffer[end - 3] | buffer[end - 4] << 24;
    }
}
