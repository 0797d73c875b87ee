/*
 * Reads typed values from a ByteSource. Strings are a 7-bit-encoded byte length followed by bytes
 * that are decoded in chunks of up to 128, and characters are decoded through one stateful
 * Decoder. Multi-byte numbers are gathered by FillBuffer into a shared buffer and put back
 * together in a fixed byte order set by each method. Float, double and decimal bytes are first
 * rearranged in a scratch array, and the first two are then read through a reused MemoryStream and
 * BinaryReader. After Close or Dispose the source is null, so each method that calls EnsureOpen
 * throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

internal sealed class BinaryDataReader : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ByteSource source;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] buffer;

    /// <summary>
    /// Stateful decoder: bytes of a character split across reads are held until the rest arrive.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Decoder decoder;

    /// <summary>
    /// 128-byte staging array, allocated on the first string or char read.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] charBytes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private char[] singleChar;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private char[] charBuffer;

    /// <summary>
    /// Most chars that 128 bytes can decode to; sizes charBuffer so one chunk always fits.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int maxCharsSize;

    /// <summary>
    /// True only for UTF-16, where a char takes two bytes; the public constructor passes
    /// UTF8Encoding, so it is false there.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isUnicode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isSeekable;

    /// <summary>
    /// 16-byte array for rearranged float, double and decimal bytes, reused across calls.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] scratch;

    /// <summary>
    /// Stream and reader created on the first float or double read and reused afterwards.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private MemoryStream memoryStream;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private BinaryReader memoryReader;

    public BinaryDataReader(ByteSource source) : this(source, new UTF8Encoding())
    {
    }

    private BinaryDataReader(ByteSource source, Encoding encoding)
    {
        if (source == null)
        {
            throw new ArgumentNullException();
        }

        if (encoding == null)
        {
            throw new ArgumentNullException();
        }

        // A source whose __n5c7afbab6fbdb1d47941d8cb() returns false is rejected.
        if (!source.__n5c7afbab6fbdb1d47941d8cb())
        {
            throw new ArgumentException();
        }

        this.source = source;
        decoder = encoding.GetDecoder();
        maxCharsSize = encoding.GetMaxCharCount(128);
        // The floor of 16 makes sure ReadDecimal's 16 bytes fit in buffer whatever the encoding's
        // per-char maximum is.
        int size = encoding.GetMaxByteCount(1);
        if (size < 16)
        {
            size = 16;
        }

        buffer = new byte[size];
        charBuffer = null;
        charBytes = null;
        isUnicode = encoding is UnicodeEncoding;
        isSeekable = this.source is SeekableSource;
    }

    public ByteSource GetSource()
    {
        return source;
    }

    public void Close()
    {
        Dispose(true);
    }

    /// <summary>
    /// Clears source before calling __nc4541abb65acff26a17567d0 on it, so a second Close finds null
    /// and calls nothing, and later reads fail in EnsureOpen.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            ByteSource copy = source;
            source = null;
            if (copy != null)
            {
                copy.__nc4541abb65acff26a17567d0();
            }
        }

        source = null;
        buffer = null;
        decoder = null;
        charBytes = null;
        singleChar = null;
        charBuffer = null;
    }

    void IDisposable.Dispose()
    {
        Dispose(true);
    }

    public int PeekChar()
    {
        EnsureOpen();
        // Returns -1 without reading when __n0bc2d1b228cd6e02adbe68b3() is false; otherwise it
        // reads one char between taking a long from __n444234a2a433216b9742705c and handing it
        // back to __na9a2a3fb5d87ce32dbc56b6b.
        if (!source.__n0bc2d1b228cd6e02adbe68b3())
        {
            return -1;
        }

        long position = source.__n444234a2a433216b9742705c();
        int ch = ReadCharCode();
        source.__na9a2a3fb5d87ce32dbc56b6b(position);
        return ch;
    }

    public int ReadCharCode()
    {
        EnsureOpen();
        return ReadCharCore();
    }

    public bool ReadBoolean()
    {
        FillBuffer(1);
        // Any nonzero byte is true.
        return buffer[0] != 0;
    }

    public byte ReadByte()
    {
        EnsureOpen();
        int value = source.__n0f08ca6636c658ff5ceb2013();
        // -1 from the single-byte call marks the end of data and throws instead of being cast to
        // 0xFF.
        if (value == -1)
        {
            throw new Exception();
        }

        return (byte)value;
    }

    public sbyte ReadSByte()
    {
        FillBuffer(1);
        return (sbyte)buffer[0];
    }

    public char ReadChar()
    {
        int value = ReadCharCode();
        if (value == -1)
        {
            throw new Exception();
        }

        return (char)value;
    }

    private static decimal CreateDecimal(int lo, int mid, int hi, int flags)
    {
        // flags holds the sign in bit 31 and the scale in bits 16-23; the decimal constructor
        // throws ArgumentOutOfRangeException for a scale above 28.
        bool isNegative = (flags & int.MinValue) != 0;
        byte scale = (byte)(flags >> 16);
        return new decimal(lo, mid, hi, isNegative, scale);
    }

    /// <summary>
    /// Reads four little-endian ints from bytes[0..15] as lo, mid, hi and flags, so the array needs
    /// at least 16 bytes.
    /// </summary>
    internal static decimal DecimalFromBytes(byte[] bytes)
    {
        int lo = (int)bytes[0] | (int)bytes[1] << 8 | (int)bytes[2] << 16 | (int)bytes[3] << 24;
        int mid = (int)bytes[4] | (int)bytes[5] << 8 | (int)bytes[6] << 16 | (int)bytes[7] << 24;
        int hi = (int)bytes[8] | (int)bytes[9] << 8 | (int)bytes[10] << 16 | (int)bytes[11] << 24;
        int flags = (int)bytes[12] | (int)bytes[13] << 8 | (int)bytes[14] << 16 | (int)bytes[15] << 24;
        return CreateDecimal(lo, mid, hi, flags);
    }

    public string ReadString()
    {
        int length;
        int position = 0;
        EnsureOpen();
        // The prefix counts bytes, not chars; for example 0x05 followed by the bytes of "hello".
        length = Read7BitEncodedInt();
        if (length < 0)
        {
            throw new IOException();
        }

        if (length == 0)
        {
            return string.Empty;
        }

        if (charBytes == null)
        {
            charBytes = new byte[128];
        }

        if (charBuffer == null)
        {
            charBuffer = new char[maxCharsSize];
        }

        StringBuilder builder = null;
        do
        {
            // Asks for at most 128 bytes per pass so that charBytes and charBuffer are large
            // enough; a 300-byte string takes passes of 128, 128 and 44.
            int readLength = length - position > 128 ? 128 : length - position;
            int bytesRead = source.__n4bea77524403bd3d9ebfd852(charBytes, 0, readLength);
            // A zero-byte read before length bytes have arrived means the data is cut short.
            if (bytesRead == 0)
            {
                throw new Exception();
            }

            // The decoder carries a split multi-byte char into the next pass, so chunk borders
            // need not line up with characters.
            int charsRead = decoder.GetChars(charBytes, 0, bytesRead, charBuffer, 0);
            // When the first pass delivered every byte, the string is built directly and the
            // StringBuilder is skipped.
            if (position == 0 && bytesRead == length)
            {
                return new string(charBuffer, 0, charsRead);
            }

            if (builder == null)
            {
                builder = new StringBuilder(length);
            }

            builder.Append(charBuffer, 0, charsRead);
            position += bytesRead;
        } while (position < length);

        return builder.ToString();
    }

    public int Read(char[] chars, int index, int count)
    {
        if (chars == null)
        {
            throw new ArgumentNullException(StringTable.plg(-908940676), StringTable.plg(-908940681));
        }

        if (index < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        // Makes sure chars[index .. index+count) lies inside the array before any bytes are read.
        if (chars.Length - index < count)
        {
            throw new ArgumentException();
        }

        EnsureOpen();
        return ReadCharsCore(chars, index, count);
    }

    /// <summary>
    /// Asks for one byte per remaining char (two for UTF-16), capped at 128 per pass, and decodes
    /// into chars from index. Returns count when the loop completes, or the number of chars decoded
    /// so far once the source gives no more bytes.
    /// </summary>
    private int ReadCharsCore(char[] chars, int index, int count)
    {
        int charsRead = 0;
        int numBytes = 0;
        int remaining = count;
        if (charBytes == null)
        {
            charBytes = new byte[128];
        }

        while (remaining > 0)
        {
            numBytes = remaining;
            if (isUnicode)
            {
                numBytes <<= 1;
            }

            if (numBytes > 128)
            {
                numBytes = 128;
            }

            // A SeekableSource is decoded straight from the array feb() returns, starting at fed()
            // and spanning the count fee() gives back, with no copy into charBytes.
            if (isSeekable)
            {
                SeekableSource seekable = (SeekableSource)(object)source;
                int position = seekable.fed();
                numBytes = seekable.fee(numBytes);
                if (numBytes == 0)
                {
                    return count - remaining;
                }

                charsRead = decoder.GetChars(seekable.feb(), position, numBytes, chars, index);
            }
            else
            {
                numBytes = source.__n4bea77524403bd3d9ebfd852(charBytes, 0, numBytes);
                if (numBytes == 0)
                {
                    return count - remaining;
                }

                charsRead = decoder.GetChars(charBytes, 0, numBytes, chars, index);
            }

            // A pass can decode fewer chars than it read bytes when a char is multi-byte or split,
            // so the loop runs until remaining reaches zero.
            remaining -= charsRead;
            index += charsRead;
        }

        return count;
    }

    /// <summary>
    /// Feeds the decoder one byte per pass (two for UTF-16) until it produces a char, so a
    /// three-byte UTF-8 char takes three passes. Returns -1 when the first byte of a pass is
    /// missing.
    /// </summary>
    private int ReadCharCore()
    {
        int charsRead = 0;
        int numBytes = 0;
        long position = 0L;
        // The long from __n444234a2a433216b9742705c is kept only when __n0bc2d1b228cd6e02adbe68b3
        // reports true; it is used only if decoding throws.
        if (source.__n0bc2d1b228cd6e02adbe68b3())
        {
            position = source.__n444234a2a433216b9742705c();
        }

        if (charBytes == null)
        {
            charBytes = new byte[128];
        }

        if (singleChar == null)
        {
            singleChar = new char[1];
        }

        while (charsRead == 0)
        {
            numBytes = isUnicode ? 2 : 1;
            int value = source.__n0f08ca6636c658ff5ceb2013();
            charBytes[0] = (byte)value;
            if (value == -1)
            {
                numBytes = 0;
            }

            if (numBytes == 2)
            {
                value = source.__n0f08ca6636c658ff5ceb2013();
                charBytes[1] = (byte)value;
                if (value == -1)
                {
                    numBytes = 1;
                }
            }

            if (numBytes == 0)
            {
                return -1;
            }

            try
            {
                charsRead = decoder.GetChars(charBytes, 0, numBytes, singleChar, 0);
            }
            catch
            {
                // On a decoder exception, the saved value minus the current one is passed to
                // __nf64206544a40534e73f2fea8 with 1, and then the exception is rethrown.
                if (source.__n0bc2d1b228cd6e02adbe68b3())
                {
                    source.__nf64206544a40534e73f2fea8(position - source.__n444234a2a433216b9742705c(), 1);
                }

                throw;
            }
        }

        return singleChar[0];
    }

    public char[] ReadChars(int count)
    {
        EnsureOpen();
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        char[] chars = new char[count];
        int read = ReadCharsCore(chars, 0, count);
        // A short source gives a shorter array; BlockCopy counts bytes, hence 2 * read for chars.
        if (read != count)
        {
            char[] copy = new char[read];
            Buffer.BlockCopy(chars, 0, copy, 0, 2 * read);
            chars = copy;
        }

        return chars;
    }

    public int ReadBytesInto(byte[] bytes, int index, int count)
    {
        if (bytes == null)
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

        if (bytes.Length - index < count)
        {
            throw new ArgumentException();
        }

        EnsureOpen();
        // A single read that may return fewer than count bytes; unlike ReadBytes it does not loop.
        return source.__n4bea77524403bd3d9ebfd852(bytes, index, count);
    }

    private void EnsureOpen()
    {
        if (source == null)
        {
            throw new Exception();
        }
    }

    /// <summary>
    /// Loops until count bytes have arrived or a read returns zero, then trims the array; asking
    /// for 10 with 6 left returns 6 bytes.
    /// </summary>
    public byte[] ReadBytes(int count)
    {
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        EnsureOpen();
        byte[] result = new byte[count];
        int total = 0;
        int read;
        do
        {
            read = source.__n4bea77524403bd3d9ebfd852(result, total, count);
            if (read == 0)
            {
                break;
            }

            total += read;
            count -= read;
        } while (count > 0);

        if (total != result.Length)
        {
            byte[] copy = new byte[total];
            Buffer.BlockCopy(result, 0, copy, 0, total);
            result = copy;
        }

        return result;
    }

    /// <summary>
    /// Fills buffer[0..numBytes) or throws, so here a short source is an error rather than a short
    /// result. One byte goes through the single-byte call and more through repeated block reads.
    /// </summary>
    private void FillBuffer(int numBytes)
    {
        EnsureOpen();
        int offset = 0;
        int read = 0;
        if (numBytes == 1)
        {
            read = source.__n0f08ca6636c658ff5ceb2013();
            if (read == -1)
            {
                throw new Exception();
            }

            buffer[0] = (byte)read;
            return;
        }

        do
        {
            read = source.__n4bea77524403bd3d9ebfd852(buffer, offset, numBytes - offset);
            if (read == 0)
            {
                throw new Exception();
            }

            offset += read;
        } while (offset < numBytes);
    }

    /// <summary>
    /// Each byte adds 7 low bits, least significant group first, and bit 7 says another byte
    /// follows: 0x96 0x01 gives 0x16 + (1 &lt;&lt; 7) = 150. A sixth byte (shift 35) throws
    /// FormatException.
    /// </summary>
    internal int Read7BitEncodedInt()
    {
        int result = 0;
        int shift = 0;
        byte value;
        do
        {
            if (shift == 5 * 7)
            {
                throw new FormatException();
            }

            value = ReadByte();
            result |= (value & 0x7F) << shift;
            shift += 7;
        } while ((value & 0x80) != 0);

        return result;
    }

    /// <summary>
    /// Without a SeekableSource, bytes b0..b3 land at bits 16, 24, 0 and 8, so 01 02 03 04 gives
    /// 0x02010403; a SeekableSource returns fej() and skips both buffer and EnsureOpen.
    /// </summary>
    public int ReadInt32()
    {
        if (isSeekable)
        {
            return ((SeekableSource)(object)source).fej();
        }

        FillBuffer(4);
        return buffer[3] << 8 | buffer[2] | buffer[0] << 16 | buffer[1] << 24;
    }

    /// <summary>
    /// Uses a different order from ReadInt32: b1 is lowest, then b2, b0 and b3, so 01 02 03 04
    /// gives 0x04010302.
    /// </summary>
    public uint ReadUInt32()
    {
        FillBuffer(4);
        return (uint)buffer[2] << 8 | (uint)buffer[0] << 16 | (uint)buffer[3] << 24 | buffer[1];
    }

    /// <summary>
    /// The low half is b2, b0, b3, b7 and the high half is b4, b6, b1, b5, each from least to most
    /// significant; the uint cast stops the low half from sign-extending into the high half.
    /// </summary>
    public long ReadInt64()
    {
        FillBuffer(8);
        byte[] bytes = buffer;
        return (uint)(bytes[2] | bytes[7] << 24 | bytes[0] << 8 | bytes[3] << 16) | (long)(bytes[1] << 16 | bytes[4] | bytes[5] << 24 | bytes[6] << 8) << 32;
    }

    /// <summary>
    /// The low half is b3, b2, b7, b0 and the high half is b6, b4, b5, b1, each from least to most
    /// significant.
    /// </summary>
    public ulong ReadUInt64()
    {
        FillBuffer(8);
        byte[] bytes = buffer;
        return (uint)(bytes[3] | bytes[0] << 24 | bytes[7] << 16 | bytes[2] << 8) | (ulong)(bytes[5] << 16 | bytes[6] | bytes[1] << 24 | bytes[4] << 8) << 32;
    }

    /// <summary>
    /// Big-endian: 01 02 gives 0x0102 = 258.
    /// </summary>
    public short ReadInt16()
    {
        FillBuffer(2);
        byte[] bytes = buffer;
        return (short)(bytes[1] | bytes[0] << 8);
    }

    /// <summary>
    /// Little-endian, unlike ReadInt16: 01 02 gives 0x0201 = 513.
    /// </summary>
    public ushort ReadUInt16()
    {
        FillBuffer(2);
        byte[] bytes = buffer;
        return (ushort)(bytes[0] | bytes[1] << 8);
    }

    /// <summary>
    /// Allocates the 16-byte scratch once; callers overwrite only the bytes they need, so bytes
    /// from earlier calls can remain past them.
    /// </summary>
    private byte[] GetScratchBuffer()
    {
        byte[] bytes = scratch;
        if (bytes == null)
        {
            scratch = bytes = new byte[16];
        }

        return bytes;
    }

    /// <summary>
    /// Scratch receives b2, b1, b0, b3, which BinaryReader then reads as a little-endian float.
    /// </summary>
    public float ReadSingle2()
    {
        FillBuffer(4);
        byte[] bytes = buffer;
        byte[] ordered = GetScratchBuffer();
        ordered[0] = bytes[2];
        ordered[2] = bytes[0];
        ordered[3] = bytes[3];
        ordered[1] = bytes[1];
        return GetReader(ordered).ReadSingle();
    }

    /// <summary>
    /// Scratch receives b6, b7, b2, b5, b0, b1, b4, b3, which BinaryReader then reads as a
    /// little-endian double.
    /// </summary>
    public double ReadDouble2()
    {
        FillBuffer(8);
        byte[] bytes = buffer;
        byte[] ordered = GetScratchBuffer();
        ordered[4] = bytes[0];
        ordered[5] = bytes[1];
        ordered[3] = bytes[5];
        ordered[1] = bytes[7];
        ordered[0] = bytes[6];
        ordered[6] = bytes[4];
        ordered[2] = bytes[2];
        ordered[7] = bytes[3];
        return GetReader(ordered).ReadDouble();
    }

    /// <summary>
    /// Rearranges all 16 bytes into scratch, and then DecimalFromBytes reads lo, mid, hi and flags
    /// from them.
    /// </summary>
    public decimal ReadDecimal()
    {
        FillBuffer(16);
        byte[] bytes = buffer;
        byte[] ordered = GetScratchBuffer();
        ordered[6] = bytes[9];
        ordered[9] = bytes[14];
        ordered[3] = bytes[0];
        ordered[7] = bytes[7];
        ordered[2] = bytes[5];
        ordered[13] = bytes[3];
        ordered[14] = bytes[2];
        ordered[5] = bytes[1];
        ordered[0] = bytes[4];
        ordered[15] = bytes[10];
        ordered[8] = bytes[13];
        ordered[11] = bytes[12];
        ordered[12] = bytes[8];
        ordered[4] = bytes[15];
        ordered[10] = bytes[11];
        ordered[1] = bytes[6];
        return DecimalFromBytes(ordered);
    }

    /// <summary>
    /// Rewinds the shared stream, writes all of bytes (16 for scratch) and rewinds again, so the
    /// reader starts at offset 0; the stream keeps its grown length between calls.
    /// </summary>
    private BinaryReader GetReader(byte[] bytes)
    {
        MemoryStream stream = memoryStream;
        BinaryReader reader = memoryReader;
        if (stream == null)
        {
            memoryStream = stream = new MemoryStream(8);
            memoryReader = reader = new BinaryReader(stream);
        }
        else
        {
            reader.BaseStream.Position = 0;
        }

        stream.Write(bytes, 0, bytes.Length);
        stream.Position = 0;
        return reader;
    }
}
