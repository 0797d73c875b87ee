/*
 * Reads values from a ByteSource. Strings and chars are decoded with UTF-8, and strings carry a
 * 7-bit-encoded byte-length prefix. Multi-byte numbers use fixed byte permutations rather than
 * plain little- or big-endian order. Float, double and decimal bytes are rearranged into a scratch
 * array and then decoded by a BinaryReader or the decimal builder. When the source is a
 * MemoryByteStream, char reads and ReadInt32 use its backing array directly. After Close, every
 * call that checks EnsureOpen throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

/// <summary>
///     Reads primitive values and strings from a <see cref="ByteSource" />.
/// </summary>
internal sealed class PrimitiveReader : IDisposable
{
    /// <summary>
    /// Largest byte chunk fed to the decoder per pass when reading strings and char runs.
    /// </summary>
    private const int MaxCharBytesSize = 128;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ByteSource source;
    /// <summary>
    /// Fixed-size read buffer of at least 16 bytes, so FillBuffer(16) for a decimal always fits.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] buffer;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Decoder decoder;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] charBytes;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private char[] singleChar;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private char[] charBuffer;
    /// <summary>
    /// Enough chars to hold the decoding of MaxCharBytesSize bytes. It sizes charBuffer.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int maxCharsSize;
    /// <summary>
    /// The public constructor always passes UTF8Encoding, so this stays false and chars are read
    /// one byte at a time.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isUnicode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isMemorySource;
    /// <summary>
    /// 16-byte array shared by the float, double and decimal readers, and overwritten on each call.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte[] scratch;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private MemoryStream scratchStream;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private BinaryReader scratchReader;

    /// <summary>
    /// Always decodes text as UTF-8.
    /// </summary>
    public PrimitiveReader(ByteSource source) : this(source, new UTF8Encoding())
    {
    }

    private PrimitiveReader(ByteSource source, Encoding encoding)
    {
        if (source == null)
        {
            throw new ArgumentNullException();
        }
        if (encoding == null)
        {
            throw new ArgumentNullException();
        }
        if (!source.IsOpen)
        {
            throw new ArgumentException();
        }
        this.source = source;
        decoder = encoding.GetDecoder();
        maxCharsSize = encoding.GetMaxCharCount(MaxCharBytesSize);
        int minBufferSize = encoding.GetMaxByteCount(1);
        if (minBufferSize < 16)
        {
            minBufferSize = 16;
        }
        buffer = new byte[minBufferSize];
        charBuffer = null;
        charBytes = null;
        isUnicode = encoding is UnicodeEncoding;
        isMemorySource = this.source is MemoryByteStream;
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
    /// Closes the source once, then drops it. EnsureOpen relies on the null source to reject later
    /// calls.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            ByteSource copyOfSource = source;
            source = null;
            if (copyOfSource != null)
            {
                copyOfSource.Close();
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

    /// <summary>
    /// Returns the next char's code without consuming it by saving and restoring Position. Returns
    /// -1 when the source cannot seek or is at its end.
    /// </summary>
    public int PeekInt32()
    {
        EnsureOpen();
        if (!source.CanSeek)
        {
            return -1;
        }
        long origPos = source.Position;
        int ch = ReadCodeUnit();
        source.Position = origPos;
        return ch;
    }

    public int ReadCodeUnit()
    {
        EnsureOpen();
        return ReadOneChar();
    }

    /// <summary>
    /// Any nonzero byte reads as true.
    /// </summary>
    public bool ReadBoolean()
    {
        FillBuffer(1);
        return buffer[0] != 0;
    }

    public byte ReadByte()
    {
        EnsureOpen();
        int b = source.ReadByte();
        if (b == -1)
        {
            throw new Exception();
        }
        return (byte)b;
    }

    public sbyte ReadSByte()
    {
        FillBuffer(1);
        return (sbyte)buffer[0];
    }

    public char ReadChar()
    {
        int value = ReadCodeUnit();
        if (value == -1)
        {
            throw new Exception();
        }
        return (char)value;
    }

    /// <summary>
    /// The sign comes from bit 31 of flags and the scale from bits 16-23.
    /// </summary>
    private static decimal DecimalFromParts(int lo, int mid, int hi, int flags)
    {
        bool isNegative = (flags & int.MinValue) != 0;
        byte scale = (byte)(flags >> 16);
        return new decimal(lo, mid, hi, isNegative, scale);
    }

    /// <summary>
    /// Reads lo, mid, hi and flags as four little-endian ints from bytes 0-15.
    /// </summary>
    internal static decimal DecimalFromBytes(byte[] bytes)
    {
        int lo = bytes[0] | bytes[1] << 8 | bytes[2] << 16 | bytes[3] << 24;
        int mid = bytes[4] | bytes[5] << 8 | bytes[6] << 16 | bytes[7] << 24;
        int hi = bytes[8] | bytes[9] << 8 | bytes[10] << 16 | bytes[11] << 24;
        int flags = bytes[12] | bytes[13] << 8 | bytes[14] << 16 | bytes[15] << 24;
        return DecimalFromParts(lo, mid, hi, flags);
    }

    /// <summary>
    /// The prefix counts bytes, not chars. Bytes are read in chunks of up to 128, and the decoder
    /// holds any split multi-byte sequence until the next chunk. For example, a 300-byte string
    /// reads 128, 128, then 44 bytes.
    /// </summary>
    public string ReadString()
    {
        int stringLength;
        int currPos = 0;
        EnsureOpen();
        stringLength = Read7BitEncodedInt();
        if (stringLength < 0)
        {
            throw new IOException();
        }
        if (stringLength == 0)
        {
            return string.Empty;
        }
        if (charBytes == null)
        {
            charBytes = new byte[MaxCharBytesSize];
        }
        if (charBuffer == null)
        {
            charBuffer = new char[maxCharsSize];
        }
        StringBuilder sb = null;
        do
        {
            int n, charsRead;
            int readLength = stringLength - currPos > MaxCharBytesSize ? MaxCharBytesSize : stringLength - currPos;
            n = source.Read(charBytes, 0, readLength);
            // A source that ends before the declared length throws here.
            if (n == 0)
            {
                throw new Exception();
            }
            charsRead = decoder.GetChars(charBytes, 0, n, charBuffer, 0);
            // The whole string arrived in one read, so no StringBuilder is needed.
            if (currPos == 0 && n == stringLength)
            {
                return new string(charBuffer, 0, charsRead);
            }
            if (sb == null)
            {
                sb = new StringBuilder(stringLength);
            }
            sb.Append(charBuffer, 0, charsRead);
            currPos += n;
        } while (currPos < stringLength);
        return sb.ToString();
    }

    public int ReadCharsInto(char[] chars, int index, int count)
    {
        if (chars == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984721544), ResourceStrings.GetString(984721597));
        }
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (chars.Length - index < count)
        {
            throw new ArgumentException();
        }
        EnsureOpen();
        return ReadCharsCore(chars, index, count);
    }

    /// <summary>
    /// Requests one byte per remaining char, or two if isUnicode, capped at 128. It returns fewer
    /// than count chars when the source runs out. A memory source is decoded straight from its
    /// backing array at the absolute position, and ConsumeBytes then advances past those bytes.
    /// </summary>
    private int ReadCharsCore(char[] chars, int index, int count)
    {
        int charsRead = 0;
        int numBytes = 0;
        int charsRemaining = count;
        if (charBytes == null)
        {
            charBytes = new byte[MaxCharBytesSize];
        }
        while (charsRemaining > 0)
        {
            numBytes = charsRemaining;
            if (isUnicode)
            {
                numBytes <<= 1;
            }
            if (numBytes > MaxCharBytesSize)
            {
                numBytes = MaxCharBytesSize;
            }
            if (isMemorySource)
            {
                MemoryByteStream memorySource = (MemoryByteStream)source;
                int position = memorySource.GetPositionIndex();
                numBytes = memorySource.ConsumeBytes(numBytes);
                if (numBytes == 0)
                {
                    return count - charsRemaining;
                }
                charsRead = decoder.GetChars(memorySource.GetBuffer(), position, numBytes, chars, index);
            }
            else
            {
                numBytes = source.Read(charBytes, 0, numBytes);
                if (numBytes == 0)
                {
                    return count - charsRemaining;
                }
                charsRead = decoder.GetChars(charBytes, 0, numBytes, chars, index);
            }
            charsRemaining -= charsRead;
            index += charsRead;
        }
        return count;
    }

    /// <summary>
    /// Feeds one byte at a time until the decoder emits a char, and returns -1 at end of stream. If
    /// decoding throws on a seekable source, it seeks back to the position saved before the first
    /// byte and rethrows.
    /// </summary>
    private int ReadOneChar()
    {
        int charsRead = 0;
        int numBytes = 0;
        long position = 0L;
        if (source.CanSeek)
        {
            position = source.Position;
        }
        if (charBytes == null)
        {
            charBytes = new byte[MaxCharBytesSize];
        }
        if (singleChar == null)
        {
            singleChar = new char[1];
        }
        while (charsRead == 0)
        {
            numBytes = isUnicode ? 2 : 1;
            int r = source.ReadByte();
            charBytes[0] = (byte)r;
            if (r == -1)
            {
                numBytes = 0;
            }
            if (numBytes == 2)
            {
                r = source.ReadByte();
                charBytes[1] = (byte)r;
                if (r == -1)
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
                if (source.CanSeek)
                {
                    source.Seek(position - source.Position, SeekOrigin.Current);
                }
                throw;
            }
        }
        return singleChar[0];
    }

    public char[] ReadCharArray(int count)
    {
        EnsureOpen();
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        char[] chars = new char[count];
        int n = ReadCharsCore(chars, 0, count);
        if (n != count)
        {
            char[] copy = new char[n];
            // Buffer.BlockCopy counts bytes, so n chars take 2 * n bytes.
            Buffer.BlockCopy(chars, 0, copy, 0, 2 * n);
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
        // A single Read, which may return fewer than count bytes.
        return source.Read(bytes, index, count);
    }

    private void EnsureOpen()
    {
        if (source == null)
        {
            throw new Exception();
        }
    }

    /// <summary>
    /// Loops until count bytes arrive or the source ends, then trims the array to what was read.
    /// </summary>
    public byte[] ReadBytes(int count)
    {
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        EnsureOpen();
        byte[] result = new byte[count];
        int numRead = 0;
        do
        {
            int n = source.Read(result, numRead, count);
            if (n == 0)
            {
                break;
            }
            numRead += n;
            count -= n;
        } while (count > 0);
        if (numRead != result.Length)
        {
            byte[] copy = new byte[numRead];
            Buffer.BlockCopy(result, 0, copy, 0, numRead);
            result = copy;
        }
        return result;
    }

    /// <summary>
    /// Unlike ReadBytes, a source that ends before numBytes throws.
    /// </summary>
    private void FillBuffer(int numBytes)
    {
        EnsureOpen();
        int bytesRead = 0;
        int n = 0;
        if (numBytes == 1)
        {
            n = source.ReadByte();
            if (n == -1)
            {
                throw new Exception();
            }
            buffer[0] = (byte)n;
            return;
        }
        do
        {
            n = source.Read(buffer, bytesRead, numBytes - bytesRead);
            if (n == 0)
            {
                throw new Exception();
            }
            bytesRead += n;
        } while (bytesRead < numBytes);
    }

    /// <summary>
    /// Low 7-bit groups come first, and the high bit marks continuation. Reaching shift 35 throws,
    /// so at most five bytes are read. For example, AC 02 gives 44 + (2 &lt;&lt; 7) = 300.
    /// </summary>
    internal int Read7BitEncodedInt()
    {
        int count = 0;
        int shift = 0;
        byte b;
        do
        {
            if (shift == 35)
            {
                throw new FormatException();
            }
            b = ReadByte();
            count |= (b & 127) << shift;
            shift += 7;
        } while ((b & 128) != 0);
        return count;
    }

    public int ReadInt32()
    {
        if (isMemorySource)
        {
            return ((MemoryByteStream)source).ReadInt32Raw();
        }
        FillBuffer(4);
        // Byte order is b0<<24 | b3<<16 | b2<<8 | b1. For example, 01 02 03 04 gives 0x01040302.
        return buffer[2] << 8 | buffer[3] << 16 | buffer[1] | buffer[0] << 24;
    }

    public uint ReadUInt32()
    {
        FillBuffer(4);
        // Uses a different order from ReadInt32: b0<<24 | b2<<16 | b1<<8 | b3. For example, 01 02
        // 03 04 gives 0x01030204.
        return (uint)buffer[0] << 24 | (uint)buffer[2] << 16 | (uint)buffer[1] << 8 | buffer[3];
    }

    public long ReadInt64()
    {
        FillBuffer(8);
        byte[] b = buffer;
        // The low dword is b1<<24 | b0<<16 | b2<<8 | b4, and the high dword is b7<<24 | b3<<16 |
        // b5<<8 | b6. The low half is cast to uint so its sign bit does not spread into the high
        // half.
        return (uint)(b[0] << 16 | b[1] << 24 | b[4] | b[2] << 8) | (long)(b[6] | b[3] << 16 | b[5] << 8 | b[7] << 24) << 32;
    }

    public ulong ReadUInt64()
    {
        FillBuffer(8);
        byte[] b = buffer;
        // The low dword is b0<<24 | b6<<16 | b4<<8 | b7, and the high dword is b2<<24 | b5<<16 |
        // b1<<8 | b3.
        return (uint)(b[6] << 16 | b[0] << 24 | b[7] | b[4] << 8) | (ulong)(b[2] << 24 | b[1] << 8 | b[5] << 16 | b[3]) << 32;
    }

    public short ReadInt16()
    {
        FillBuffer(2);
        byte[] b = buffer;
        // Little-endian, while ReadUInt16 below is big-endian.
        return (short)(b[1] << 8 | b[0]);
    }

    public ushort ReadUInt16()
    {
        FillBuffer(2);
        byte[] b = buffer;
        return (ushort)(b[0] << 8 | b[1]);
    }

    private byte[] GetScratchBuffer()
    {
        byte[] result = scratch;
        if (result == null)
        {
            scratch = result = new byte[16];
        }
        return result;
    }

    public float ReadSingle2()
    {
        FillBuffer(4);
        byte[] b = buffer;
        byte[] ordered = GetScratchBuffer();
        ordered[2] = b[0];
        ordered[0] = b[3];
        ordered[3] = b[2];
        ordered[1] = b[1];
        // BinaryReader.ReadSingle reads little-endian, so source bytes 3, 1, 0, 2 form the float's
        // bytes from lowest to highest.
        return GetScratchReader(ordered).ReadSingle();
    }

    public double ReadDouble2()
    {
        FillBuffer(8);
        byte[] b = buffer;
        byte[] ordered = GetScratchBuffer();
        ordered[0] = b[5];
        ordered[5] = b[4];
        ordered[6] = b[2];
        ordered[7] = b[3];
        ordered[3] = b[0];
        ordered[4] = b[1];
        ordered[1] = b[6];
        ordered[2] = b[7];
        return GetScratchReader(ordered).ReadDouble();
    }

    /// <summary>
    /// Scatters the 16 bytes into little-endian lo, mid, hi and flags order before DecimalFromBytes
    /// assembles the value.
    /// </summary>
    public decimal ReadDecimal()
    {
        FillBuffer(16);
        byte[] b = buffer;
        byte[] ordered = GetScratchBuffer();
        ordered[6] = b[5];
        ordered[12] = b[9];
        ordered[1] = b[7];
        ordered[3] = b[4];
        ordered[11] = b[11];
        ordered[9] = b[1];
        ordered[7] = b[2];
        ordered[4] = b[0];
        ordered[13] = b[8];
        ordered[10] = b[15];
        ordered[15] = b[14];
        ordered[2] = b[12];
        ordered[8] = b[13];
        ordered[5] = b[6];
        ordered[0] = b[3];
        ordered[14] = b[10];
        return DecimalFromBytes(ordered);
    }

    /// <summary>
    /// Reuses one MemoryStream and BinaryReader. Each call writes the whole 16-byte scratch array
    /// from position 0 and rewinds, so every read starts at the freshly written bytes.
    /// </summary>
    private BinaryReader GetScratchReader(byte[] bytes)
    {
        MemoryStream stream = scratchStream;
        BinaryReader reader = scratchReader;
        if (stream == null)
        {
            scratchStream = stream = new MemoryStream(8);
            scratchReader = reader = new BinaryReader(stream);
        }
        else
        {
            reader.BaseStream.Position = 0L;
        }
        stream.Write(bytes, 0, bytes.Length);
        stream.Position = 0L;
        return reader;
    }
}
