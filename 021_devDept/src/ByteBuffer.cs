/*
 * Wraps a growable MemoryStream with a BinaryReader and a BinaryWriter that share it, giving
 * cursor-based and absolute-offset reads and writes of primitives, plus length-prefixed strings,
 * vectors and arrays. Because all three objects share one stream, every read or write moves the
 * same position. A buffer starts in Write mode. FinishWriting switches it to Read mode and trims
 * the stream to what was written, and the mode decides what GetLength, Remaining and HasRemaining
 * report. The checked readers call EnsureAvailable before reading, which hands the byte count to
 * an optional owner.
 */
using System;
using System.IO;

internal sealed partial class ByteBuffer {
    #region Variables
    /// <summary>
    /// Write after creation and Read after FinishWriting; only GetLength looks at it.
    /// </summary>
    private BufferMode executionMode;
    private MemoryStream buffer;
    private BinaryReader reader;
    private BinaryWriter writer;
    /// <summary>
    /// Optional; when null, EnsureAvailable does nothing. VertexData passes it on to the buffers it
    /// derives from this one.
    /// </summary>
    internal BufferOwner owner;
    #endregion

    #region Constructors
    /// <summary>
    /// Private, so every buffer comes from Create or CreateWithOwner, which also set the capacity
    /// and the mode.
    /// </summary>
    private ByteBuffer() {
        this.buffer = new MemoryStream();
        this.reader = new BinaryReader(this.buffer);
        this.writer = new BinaryWriter(this.buffer);
    }

    /// <summary>
    /// Finalizer that closes the reader, the writer and the stream in that order; it runs on the
    /// garbage collector's schedule.
    /// </summary>
    ~ByteBuffer() {
        if (this.reader != null) {
            this.reader.Close();
        }

        if (this.writer != null) {
            this.writer.Close();
        }

        if (this.buffer != null) {
            this.buffer.Close();
            this.buffer.Dispose();
        }
    }
    #endregion


    #region Methods
    /// <summary>
    /// Capacity only pre-sizes the stream; writes past it still grow it, because the stream is
    /// expandable. A negative capacity makes MemoryStream throw.
    /// </summary>
    public static ByteBuffer CreateWithOwner(int capacity, BufferOwner owner) {
        ByteBuffer bb = new ByteBuffer();
        bb.buffer.Capacity = capacity;
        bb.owner = owner;
        bb.executionMode = BufferMode.Write;
        return bb;
    }

    /// <summary>
    /// Same as CreateWithOwner with no owner, so EnsureAvailable checks nothing for this buffer.
    /// </summary>
    public static ByteBuffer Create(int capacity) {
        return ByteBuffer.CreateWithOwner(capacity, null);
    }

    public int GetCapacity() {
        return this.buffer.Capacity;
    }

    /// <summary>
    /// Sets the length to the current position, so bytes past the last write are dropped, then
    /// rewinds for reading. Example: after 12 bytes are written into a 64-byte buffer, Length is
    /// 12, Position is 0 and Remaining reports 12.
    /// </summary>
    public ByteBuffer FinishWriting() {
        this.executionMode = BufferMode.Read;
        this.buffer.SetLength(this.buffer.Position);
        this.buffer.Position = 0;
        return this;
    }

    /// <summary>
    /// Only rewinds and sets the mode back to Write; the stream length is left as it is.
    /// </summary>
    public ByteBuffer PrepareForReading() {
        this.executionMode = BufferMode.Write;
        this.buffer.Position = 0;
        return this;
    }

    /// <summary>
    /// Copies the bytes from the current position to the end into a new stream of the same
    /// capacity. The reader and writer are rebuilt because they are bound to the old stream. The
    /// new position equals the number of bytes copied, so later writes append after them. Example:
    /// length 20 and position 8 keep 12 bytes and leave the position at 12.
    /// </summary>
    public ByteBuffer Compact() {
        this.executionMode = BufferMode.Write;
        System.IO.MemoryStream newBuffer = new MemoryStream(this.buffer.Capacity);
        this.buffer.CopyTo(newBuffer);
        this.buffer = newBuffer;
        this.reader = new BinaryReader(this.buffer);
        this.writer = new BinaryWriter(this.buffer);
        return this;
    }


    public ByteBuffer Rewind() {
        this.buffer.Position = 0;
        return this;
    }

    /// <summary>
    /// In Write mode the limit is the capacity, not the number of bytes written; in Read mode it is
    /// the stream length set by FinishWriting.
    /// </summary>
    public long GetLength() {
        if (this.executionMode == BufferMode.Write) {
            return this.buffer.Capacity;
        } else {
            return this.buffer.Length;
        }
    }

    public int GetPosition() {
        // The cast truncates positions beyond the int range.
        int nPosition = (int)this.buffer.Position;
        return nPosition;
    }

    public ByteBuffer SetPosition(long position) {
        this.buffer.Position = position;
        return this;
    }

    /// <summary>
    /// Goes negative if the position has been set past the limit.
    /// </summary>
    public long Remaining() {
        return this.GetLength() - this.GetPosition();
    }

    public bool HasRemaining() {
        return this.Remaining() > 0;
    }

    /// <summary>
    /// Returns -1 at the end of the stream, as MemoryStream does.
    /// </summary>
    public int ReadByte() {
        return this.buffer.ReadByte();
    }

    public ByteBuffer ReadBytes(byte[] b, int off, int len) {
        this.buffer.Read(b, off, len);
        return this;
    }

    public ByteBuffer WriteByte(byte b) {
        this.buffer.WriteByte(b);
        return this;
    }

    public ByteBuffer WriteBytes(byte[] b, int off, int len) {
        this.buffer.Write(b, off, len);
        return this;
    }

    /// <summary>
    /// Reports the host's byte order from BitConverter, not a setting kept by this buffer.
    /// </summary>
    public Endianness GetEndianness() {
        if (BitConverter.IsLittleEndian) {
            return Endianness.Little;
        } else {
            return Endianness.Big;
        }
    }

    public void SetEndianness(Endianness endian) {
    }

    /// <summary>
    /// Returns true only when both buffers have the same Remaining count and every byte from this
    /// position up to this stream's length matches the other's bytes, read in step. Both positions
    /// are restored afterwards, so the check leaves neither cursor moved. A null argument returns
    /// false.
    /// </summary>
    public bool ContentEquals(ByteBuffer that) {
        if (that != null && this.Remaining() == that.Remaining()) {
            long orig_pos = this.GetPosition();
            long that_pos = that.GetPosition();

            // Set to true on the first mismatch, which also ends the loop; the result is its
            // negation.
            bool bIssame = false;
            while (this.buffer.Position < this.buffer.Length) {
                if (this.ReadByte() != that.ReadByte()) {
                    bIssame = true;
                    break;
                }
            }
            this.SetPosition(orig_pos);
            that.SetPosition(that_pos);
            return !bIssame;
        } else {
            return false;
        }
    }

    /// <summary>
    /// BinaryReader decodes the char with its default UTF-8 encoding, so one char can take more
    /// than one byte.
    /// </summary>
    public char ReadChar() {
        return this.reader.ReadChar();
    }

    /// <summary>
    /// The *At readers save the position, seek to the absolute offset, read and restore, so the
    /// sequential cursor is unchanged. They still throw EndOfStreamException when too few bytes
    /// follow the offset.
    /// </summary>
    public char ReadCharAt(int position) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = (position);
        char dest = this.reader.ReadChar();
        this.buffer.Position = prevPosition;
        return dest;
    }

    public double ReadDouble() {
        return this.reader.ReadDouble();
    }

    public double ReadDoubleAt(int position) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = (position);
        double dest = this.reader.ReadDouble();
        this.buffer.Position = prevPosition;
        return dest;
    }

    public float ReadFloat() {
        return this.reader.ReadSingle();
    }

    public float ReadFloatAt(int position) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = (position);
        float dest = this.reader.ReadSingle();
        this.buffer.Position = prevPosition;
        return dest;
    }

    public int ReadInt() {
        return this.reader.ReadInt32();
    }

    public int ReadIntAt(int position) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = (position);
        int dest = this.reader.ReadInt32();
        this.buffer.Position = prevPosition;
        return dest;
    }

    public long ReadLong() {
        return this.reader.ReadInt64();
    }

    public long ReadLongAt(int position) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = (position);
        long dest = this.reader.ReadInt64();
        this.buffer.Position = prevPosition;
        return dest;
    }

    public short ReadShort() {
        return this.reader.ReadInt16();
    }

    public short ReadShortAt(int position) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = position;
        short dest = this.reader.ReadInt16();
        this.buffer.Position = prevPosition;
        return dest;
    }

    public ByteBuffer WriteChar(char value) {
        this.writer.Write(value);
        return this;
    }

    /// <summary>
    /// The *At writers use the same save, seek and restore pattern. Writing at an offset past the
    /// current length extends the stream, and MemoryStream fills the gap with zeros.
    /// </summary>
    public ByteBuffer WriteCharAt(int position, char value) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = position;
        this.writer.Write(value);
        this.buffer.Position = prevPosition;
        return this;
    }

    public ByteBuffer WriteDouble(double value) {
        this.writer.Write(value);
        return this;
    }

    public ByteBuffer WriteDoubleAt(int position, double value) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = position;
        this.writer.Write(value);
        this.buffer.Position = prevPosition;
        return this;
    }

    public ByteBuffer WriteFloat(float value) {
        this.writer.Write(value);
        return this;
    }

    public ByteBuffer WriteFloatAt(int position, float value) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = position;
        this.writer.Write(value);
        this.buffer.Position = prevPosition;
        return this;
    }

    public ByteBuffer WriteInt(int value) {
        this.writer.Write(value);
        return this;
    }

    public ByteBuffer WriteIntAt(int position, int value) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = position;
        this.writer.Write(value);
        this.buffer.Position = prevPosition;
        return this;
    }

    public ByteBuffer WriteLong(long value) {
        this.writer.Write(value);
        return this;
    }

    public ByteBuffer WriteLongAt(int position, long value) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = position;
        this.writer.Write(value);
        this.buffer.Position = prevPosition;
        return this;
    }

    public ByteBuffer WriteShort(short value) {
        this.writer.Write(value);
        return this;
    }

    public ByteBuffer WriteShortAt(int position, short value) {
        long prevPosition = this.buffer.Position;
        this.buffer.Position = position;
        this.writer.Write(value);
        this.buffer.Position = prevPosition;
        return this;
    }

    /// <summary>
    /// Hands the size check for count bytes to owner.koy; with no owner nothing is checked.
    /// </summary>
    public void EnsureAvailable(int count) {
        if (this.owner != null) {
            this.owner.koy(count);
        }
    }

    /// <summary>
    /// Reads exactly charCount single bytes and widens each to one char, so byte 0x41 becomes 'A'
    /// and bytes above 0x7F map to U+0080..U+00FF. A count of zero gives an empty string; a
    /// negative count makes the StringBuilder constructor throw.
    /// </summary>
    public string ReadFixedString(int charCount) {
        if (charCount > 0) {
            this.EnsureAvailable(charCount);
        }
        System.Text.StringBuilder sb = new System.Text.StringBuilder(charCount);
        for (int i = 0; i < charCount; i++) {
            sb.Append((char)this.ReadByteValue());
        }
        return sb.ToString();
    }

    /// <summary>
    /// The layout is a 4-byte length followed by that many 16-bit code units. A length of zero
    /// returns null rather than an empty string; a negative length skips the loop and returns an
    /// empty string.
    /// </summary>
    public string ReadWideString() {
        int len = this.ReadCount();
        if (len == 0)
            return null;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < len; i++) {
            sb.Append((char)this.ReadUShortCount());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Same layout as ReadWideString, but with one byte per char; a length of zero returns null.
    /// </summary>
    public string ReadString() {
        int len = this.ReadCount();
        if (len == 0)
            return null;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < len; i++) {
            sb.Append((char)this.ReadByteValue());
        }
        return sb.ToString();
    }

    public double ReadDouble64() {
        this.EnsureAvailable(8);
        return this.ReadDouble();
    }

    public float ReadFloat32() {
        this.EnsureAvailable(4);
        return this.ReadFloat();
    }

    /// <summary>
    /// C# evaluates array initializers left to right, so the three floats land as X, Y and Z in
    /// stream order; the same holds for the fixed-size readers below.
    /// </summary>
    public float[] ReadPoint3() {
        return new float[] { this.ReadFloat32(), this.ReadFloat32(), this.ReadFloat32() };
    }

    public float[] ReadVector3() {
        return new float[] { this.ReadFloat32(), this.ReadFloat32(), this.ReadFloat32() };
    }

    public double[] ReadDoubleVector3() {
        return new double[] { this.ReadDouble64(), this.ReadDouble64(), this.ReadDouble64() };
    }

    public float[] ReadVector4() {
        return new float[] { this.ReadFloat32(), this.ReadFloat32(), this.ReadFloat32(), this.ReadFloat32() };
    }

    public long ReadUnsignedLong() {
        this.EnsureAvailable(8);
        return this.ReadLong();
    }

    public int ReadCount() {
        this.EnsureAvailable(4);
        return this.ReadInt();
    }

    public int ReadUShortCount() {
        this.EnsureAvailable(2);
        return this.ReadShort();
    }

    /// <summary>
    /// Masking with -1L leaves all 64 bits unchanged.
    /// </summary>
    public long ReadLongValue() {
        return this.ReadUnsignedLong() & -1L;
    }

    /// <summary>
    /// Widens the signed 4-byte value to its unsigned value, so -1 becomes 4294967295.
    /// </summary>
    public long ReadUInt32() {
        return this.ReadCount() & 0xFFFFFFFFL;
    }

    /// <summary>
    /// A signed short of -1 becomes 65535.
    /// </summary>
    public int ReadUShort() {
        return this.ReadUShortCount() & 0xFFFF;
    }

    /// <summary>
    /// The mask keeps the value in 0..255; the short cast does not change it.
    /// </summary>
    public int ReadByteValue() {
        this.EnsureAvailable(1);
        return (short)(this.ReadByte() & 0xFF);
    }

    /// <summary>
    /// Checks the full length with the owner first, then reads it in one call.
    /// </summary>
    public byte[] ReadByteArray(int nLength) {
        this.EnsureAvailable(nLength);
        byte[] b = new byte[nLength];
        this.ReadBytes(b, 0, b.Length);
        return b;
    }

    /// <summary>
    /// Rejects negative counts, and counts whose byte size would overflow int, before asking the
    /// owner for count*elementSize bytes. With elementSize 4 the largest count allowed is
    /// 536870911.
    /// </summary>
    private int ReadArrayCount(int elementSize) {
        int count = this.ReadCount();
        if (count < 0 || count > int.MaxValue / elementSize) {
            throw new InvalidDataException("Invalid array length: " + count);
        }
        this.EnsureAvailable(count * elementSize);
        return count;
    }

    public int[] ReadIntArray() {
        int[] dest = new int[this.ReadArrayCount(4)];
        for (int i = 0; i < dest.Length; i++) {
            dest[i] = this.ReadCount();
        }
        return dest;
    }

    /// <summary>
    /// Each element takes 4 bytes, read as unsigned 32-bit and widened to long, which is why the
    /// element size passed is 4 rather than 8.
    /// </summary>
    public long[] ReadLongArray() {
        long[] dest = new long[this.ReadArrayCount(4)];
        for (int i = 0; i < dest.Length; i++) {
            dest[i] = this.ReadUInt32();
        }
        return dest;
    }

    public float[] ReadFloatArray() {
        float[] dest = new float[this.ReadArrayCount(4)];
        for (int i = 0; i < dest.Length; i++) {
            dest[i] = this.ReadFloat32();
        }
        return dest;
    }

    /// <summary>
    /// Reads six floats in order: the first three form the first vector and the next three the
    /// second.
    /// </summary>
    public float[][] ReadVector3Pair() {
        return new float[][] { new float[] { this.ReadFloat32(), this.ReadFloat32(), this.ReadFloat32() }, new float[] { this.ReadFloat32(), this.ReadFloat32(), this.ReadFloat32() } };
    }

    /// <summary>
    /// Two 4-byte ints in stream order.
    /// </summary>
    public int[] ReadIntPair() {
        return new int[] { this.ReadCount(), this.ReadCount() };
    }
    #endregion
}
