/*
 * Wraps a growable in-memory stream with a binary reader and writer that share its single
 * position, and offers chained read and write calls for bytes, integers, floats and strings. The
 * positioned variants read or write at an absolute offset and then put the position back. A mode
 * field decides what counts as the data length: in Read mode it is the stream's capacity, and in
 * Write mode it is the stream's length, so Remaining, HasRemaining and ContentEquals all depend on
 * it. Create starts in Read mode, Truncate switches to Write and ResetForRead switches back. The
 * string and array readers are built on the Aligned single-value readers.
 */
using System;
using System.IO;
using System.Text;

internal sealed class ByteBuffer {
    internal enum ByteOrder {
        LittleEndian,
        BigEndian
    }

    /// <summary>
    /// Selects what GetLength reports: Read uses the stream's capacity and Write uses its written
    /// length.
    /// </summary>
    internal enum BufferMode {
        Read,
        Write
    }

    ByteBuffer.BufferMode mode;

    /// <summary>
    /// The reader and writer wrap this same stream, so every read or write through any of the three
    /// advances one shared Position. Compact replaces all three together.
    /// </summary>
    System.IO.MemoryStream stream;
    System.IO.BinaryReader reader;
    System.IO.BinaryWriter writer;

    /// <summary>
    /// Session handed to Create, or null when the one-argument overload is used.
    /// </summary>
    internal ImportSession owner;

    /// <summary>
    /// Private, so instances come only from Create, which also sets the capacity, owner and mode.
    /// </summary>
    ByteBuffer () {
        stream = new System.IO.MemoryStream();
        reader = new System.IO.BinaryReader (stream);
        writer = new System.IO.BinaryWriter(stream);
    }

    /// <summary>
    /// Closes the reader, writer and stream when the object is collected.
    /// </summary>
    ~ByteBuffer () {
        reader.Close ();
        writer.Close ();
        stream.Close ();
        stream.Dispose();
    }

    /// <summary>
    /// Sets the MemoryStream capacity, which throws ArgumentOutOfRangeException for a negative
    /// value, and starts in Read mode. GetLength therefore reports that capacity at once:
    /// Create(64) gives Remaining() of 64 at position 0.
    /// </summary>
    public static ByteBuffer Create (System.Int32 capacity, ImportSession session) {
        ByteBuffer buffer = new ByteBuffer ();
        buffer.stream.Capacity = capacity;
        buffer.owner = session;
        buffer.mode = ByteBuffer.BufferMode.Read;
        return buffer;
    }

    public static ByteBuffer Create (System.Int32 capacity) {
        return Create (capacity, null);
    }

    public System.Int32 GetCapacity() {
        return stream.Capacity;
    }

    /// <summary>
    /// Keeps the bytes before the current position, drops the rest and rewinds. It switches to
    /// Write mode so GetLength reports the kept length: after writing 12 bytes, Truncate leaves
    /// Length 12 and Position 0.
    /// </summary>
    public ByteBuffer Truncate() {
        mode = ByteBuffer.BufferMode.Write;
        stream.SetLength (stream.Position);
        stream.Position = 0L;
        return this;
    }

    /// <summary>
    /// Prepares the stream for reading from the start.
    /// </summary>     
    public ByteBuffer ResetForRead() {
        // In Read mode, GetLength and Remaining measure against capacity rather than written
        // length.
        mode = ByteBuffer.BufferMode.Read;
        stream.Position = 0L;
        return this;
    }

    /// <summary>
    /// Copies the bytes from the current position to the end into a new stream of the same
    /// capacity, dropping the bytes before the position. The reader and writer are rebuilt because
    /// they are bound to the old stream object. CopyTo leaves the new stream's position just past
    /// the copied bytes.
    /// </summary>
    public ByteBuffer Compact() {
        mode = ByteBuffer.BufferMode.Read;
        System.IO.MemoryStream compacted = new System.IO.MemoryStream (stream.Capacity);
        stream.CopyTo (compacted);
        stream = compacted;
        reader = new System.IO.BinaryReader (stream);
        writer = new System.IO.BinaryWriter (stream);
        return this;
    }

    /// <summary>
    /// Moves only the position; the mode, and with it the meaning of GetLength, is unchanged.
    /// </summary>
    public ByteBuffer Rewind() {
        stream.Position = 0L;
        return this;
    }

    /// <summary>
    /// The length of data.
    /// </summary>     
    public System.Int64 GetLength() {
        // Example: a buffer created with capacity 64 that holds 10 written bytes reports 64 in
        // Read mode and 10 in Write mode.
        if (mode == ByteBuffer.BufferMode.Read)
            return (System.Int64)stream.Capacity;
        return stream.Length;
    }

    /// <summary>
    /// Returns the absolute position in the stream.
    /// </summary>     
    public System.Int32 GetPosition() {
        // The 64-bit stream position is narrowed to Int32 for callers.
        return (System.Int32)stream.Position;
    }

    public ByteBuffer SetPosition (System.Int64 position) {
        stream.Position = position;
        return this;
    }

    /// <summary>
    /// Number of bytes remaining to be read.
    /// </summary>     
    public System.Int64 Remaining() {
        // Because this goes through GetLength, the same position gives different results in Read
        // and Write mode.
        return GetLength() - (System.Int64)GetPosition();
    }

    /// <summary>
    /// Returns true if more bytes are available to be read.
    /// </summary>     
    public System.Boolean HasRemaining() {
        return Remaining() > 0L;
    }

    /// <summary>
    /// Reads a byte.
    /// </summary>     
    public System.Int32 ReadByte() {
        // MemoryStream.ReadByte returns -1 at the end of the stream instead of throwing.
        return stream.ReadByte ();
    }

    public ByteBuffer ReadBytes (System.Byte[] buffer, System.Int32 offset, System.Int32 count) {
        // No byte count is returned, so the caller must know that count bytes are available.
        stream.Read (buffer, offset, count);
        return this;
    }

    public ByteBuffer WriteByte (System.Byte value) {
        stream.WriteByte (value);
        return this;
    }

    public ByteBuffer WriteBytes (System.Byte[] buffer, System.Int32 offset, System.Int32 count) {
        stream.Write (buffer, offset, count);
        return this;
    }

    /// <summary>
    /// Reports the platform's native order from BitConverter. BinaryReader and BinaryWriter
    /// themselves encode multi-byte values little-endian regardless of this.
    /// </summary>
    public ByteBuffer.ByteOrder GetByteOrder() {
        if (BitConverter.IsLittleEndian)
            return ByteBuffer.ByteOrder.LittleEndian;
        return ByteBuffer.ByteOrder.BigEndian;
    }

    public void SetByteOrder (ByteBuffer.ByteOrder order) {
    }

    /// <summary>
    /// Compares two blocks of data.
    /// </summary>     
    public System.Boolean ContentEquals (ByteBuffer other) {
        // Returns false for a null other or when the two Remaining values differ. Otherwise it
        // compares byte by byte from each current position and then restores both positions, so
        // neither buffer's reading state changes.
        if (other != null && Remaining() == other.Remaining()) {
            System.Int64 position = GetPosition();
            System.Int64 otherPosition = other.GetPosition();
            System.Boolean different = false;
            // The bound is this stream's written length, so the comparison ends where this
            // buffer's data ends.
            while (stream.Position < stream.Length) {
                if (ReadByte() != other.ReadByte()) {
                    different = true;
                    break;
                }
            }
            SetPosition(position);
            other.SetPosition(otherPosition);
            return !different;
        }
        return false;
    }

    public System.Char ReadChar() {
        // BinaryReader decodes a char with its encoding, UTF-8 by default, so one char can consume
        // one to several bytes.
        return this.reader.ReadChar();
    }
    /// <summary>
    /// Saves Position, reads at the absolute offset and restores it, so positioned reads can be
    /// mixed with sequential ones. Every *At method follows this pattern.
    /// </summary>
    public System.Char ReadCharAt(System.Int32 position) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        System.Char value = this.reader.ReadChar();
        stream.Position = saved;
        return value;
    }

    public System.Double ReadDouble() {
        return this.reader.ReadDouble();
    }
    public System.Double ReadDoubleAt(System.Int32 position) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        System.Double value = this.reader.ReadDouble();
        stream.Position = saved;
        return value;
    }

    public System.Single ReadFloat() {
        return this.reader.ReadSingle();
    }
    public System.Single ReadFloatAt(System.Int32 position) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        System.Single value = this.reader.ReadSingle();
        stream.Position = saved;
        return value;
    }

    public System.Int32 ReadInt() {
        return this.reader.ReadInt32();
    }
    public System.Int32 ReadIntAt(System.Int32 position) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        System.Int32 value = this.reader.ReadInt32();
        stream.Position = saved;
        return value;
    }

    public System.Int64 ReadLong() {
        return this.reader.ReadInt64();
    }
    public System.Int64 ReadLongAt(System.Int32 position) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        System.Int64 value = this.reader.ReadInt64();
        stream.Position = saved;
        return value;
    }

    public System.Int16 ReadShort() {
        return this.reader.ReadInt16();
    }
    public System.Int16 ReadShortAt(System.Int32 position) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        System.Int16 value = this.reader.ReadInt16();
        stream.Position = saved;
        return value;
    }

    /// <summary>
    /// The writer encodes the char with its encoding, UTF-8 by default, so the bytes written vary
    /// with the char.
    /// </summary>
    public ByteBuffer WriteChar (System.Char value) {
        this.writer.Write (value);
        return this;
    }

    /// <summary>
    /// Like the positioned reads, positioned writes restore the previous position afterwards.
    /// </summary>
    public ByteBuffer WriteCharAt (System.Int32 position, System.Char value) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        this.writer.Write (value);
        stream.Position = saved;
        return this;
    }

    public ByteBuffer WriteDouble (System.Double value) {
        this.writer.Write (value);
        return this;
    }

    public ByteBuffer WriteDoubleAt (System.Int32 position, System.Double value) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        this.writer.Write (value);
        stream.Position = saved;
        return this;
    }

    public ByteBuffer WriteFloat (System.Single value) {
        this.writer.Write (value);
        return this;
    }

    public ByteBuffer WriteFloatAt (System.Int32 position, System.Single value) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        this.writer.Write (value);
        stream.Position = saved;
        return this;
    }

    public ByteBuffer WriteInt (System.Int32 value) {
        this.writer.Write (value);
        return this;
    }

    public ByteBuffer WriteIntAt (System.Int32 position, System.Int32 value) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        this.writer.Write (value);
        stream.Position = saved;
        return this;
    }

    public ByteBuffer WriteLong (System.Int64 value) {
        this.writer.Write (value);
        return this;
    }

    public ByteBuffer WriteLongAt (System.Int32 position, System.Int64 value) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        this.writer.Write (value);
        stream.Position = saved;
        return this;
    }

    public ByteBuffer WriteShort (System.Int16 value) {
        this.writer.Write (value);
        return this;
    }
    public ByteBuffer WriteShortAt (System.Int32 position, System.Int16 value) {
        System.Int64 saved = stream.Position;
        stream.Position = (System.Int64)position;
        this.writer.Write (value);
        stream.Position = saved;
        return this;
    }

    public void Align (System.Int32 count) {
    }

    public System.String ReadFixedString (System.Int32 length) {
        // Reads exactly length single bytes with no length prefix and turns each into the char
        // with the same code, 0 to 255.
        System.Text.StringBuilder builder = new System.Text.StringBuilder (length);
        for (System.Int32 i = 0; i < length; i++)
            builder.Append ((System.Char)ReadAlignedByte());
        return builder.ToString();
    }

    public System.String ReadString() {
        // Layout is a 4-byte count followed by count 16-bit units, each taken as one UTF-16 code
        // unit. Count 2 followed by 72 and 105 gives "Hi", while count 0 returns null rather than
        // an empty string.
        System.Int32 length = ReadAlignedInt();
        if (length == 0)
            return null;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (System.Int32 i = 0; i < length; i++)
            builder.Append ((System.Char)ReadAlignedShort());
        return builder.ToString();
    }

    public System.String ReadByteString() {
        // Uses the same prefix and null-on-zero rule as ReadString, but each char takes one byte.
        System.Int32 length = ReadAlignedInt();
        if (length == 0)
            return null;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (System.Int32 i = 0; i < length; i++)
            builder.Append ((System.Char)ReadAlignedByte());
        return builder.ToString();
    }

    public System.Double ReadAlignedDouble() {
        Align (8);
        return ReadDouble();
    }

    public System.Single ReadAlignedFloat() {
        Align (4);
        return ReadFloat();
    }

    /// <summary>
    /// Reads three floats, 12 bytes, into the array in stream order.
    /// </summary>
    public System.Single[] ReadFloat3() {
        return new System.Single[3] {
            ReadAlignedFloat(), ReadAlignedFloat(), ReadAlignedFloat()
        };
    }

    public System.Single[] ReadFloat3Alt() {
        return new System.Single[3] {
            ReadAlignedFloat(), ReadAlignedFloat(), ReadAlignedFloat()
        };
    }

    /// <summary>
    /// Reads three doubles, 24 bytes, in stream order.
    /// </summary>
    public System.Double[] ReadDouble3() {
        return new System.Double[3] {
            ReadAlignedDouble(), ReadAlignedDouble(), ReadAlignedDouble()
        };
    }

    public System.Single[] ReadFloat4() {
        return new System.Single[4] {
            ReadAlignedFloat(), ReadAlignedFloat(), ReadAlignedFloat(), ReadAlignedFloat()
        };
    }

    /// <summary>
    /// Reads an 8-byte integer.
    /// </summary>     
    public System.Int64 ReadAlignedLong() {
        Align (8);
        return ReadLong();
    }

    /// <summary>
    /// Reads a 4-byte integer.
    /// </summary>     
    public System.Int32 ReadAlignedInt() {
        Align (4);
        return ReadInt();
    }

    /// <summary>
    /// Reads a 2-byte integer.
    /// </summary>     
    public System.Int32 ReadAlignedShort() {
        Align (2);
        return (System.Int32)ReadShort();
    }

    public System.Int64 ReadAlignedLongLow() {
        return ReadAlignedLong() & (System.Int64)(-1);
    }

    public System.Int64 ReadAlignedUInt() {
        // Widening and masking the high half yields the unsigned reading of the 32-bit value, so
        // -1 becomes 4294967295.
        return (System.Int64)ReadAlignedInt() & 0xFFFFFFFFL;
    }

    public System.Int32 ReadAlignedUShort() {
        // Masking with 65535 yields the unsigned 16-bit value, so -1 becomes 65535.
        return ReadAlignedShort() & 65535;
    }

    public System.Int32 ReadAlignedByte() {
        Align (1);
        // Masking with 255 keeps the result in 0 to 255; the end-of-stream -1 from ReadByte also
        // comes out as 255.
        return (System.Int32)((System.Int16)(ReadByte() & 255));
    }

    public System.Byte[] ReadAlignedBytes (System.Int32 count) {
        Align (count);
        System.Byte[] bytes = new System.Byte[count];
        ReadBytes (bytes, 0, bytes.Length);
        return bytes;
    }

    public System.Int32[] ReadIntArray() {
        // A count-prefixed array: a 4-byte count, then that many 4-byte ints. A negative count
        // makes the array allocation throw OverflowException.
        System.Int32[] values = new System.Int32[ReadAlignedInt()];
        for (System.Int32 i = 0; i < values.Length; i++)
            values[i] = ReadAlignedInt();
        return values;
    }

    public System.Int64[] ReadLongArray() {
        // Each element is stored as 4 bytes and read unsigned, so the longs hold 0 to 4294967295
        // rather than full 8-byte values.
        System.Int64[] values = new System.Int64[ReadAlignedInt()];
        for (System.Int32 i = 0; i < values.Length; i++)
            values[i] = ReadAlignedUInt();
        return values;
    }

    public System.Single[] ReadFloatArray() {
        // Uses the same count-prefixed layout as ReadIntArray, with 4-byte floats.
        System.Single[] values = new System.Single[ReadAlignedInt()];
        for (System.Int32 i = 0; i < values.Length; i++)
            values[i] = ReadAlignedFloat();
        return values;
    }

    public System.Single[][] ReadFloatMatrix() {
        // Reads six floats: the first three become row 0 and the next three row 1, since array
        // initializers evaluate left to right.
        return new System.Single[2][] {
            new System.Single[]{ReadAlignedFloat(), ReadAlignedFloat(), ReadAlignedFloat()},
            new System.Single[]{ReadAlignedFloat(), ReadAlignedFloat(), ReadAlignedFloat()}
        };
    }

    public System.Int32[] ReadIntPair() {
        // Reads two consecutive 4-byte ints in stream order.
        return new System.Int32[2] {
            ReadAlignedInt(), ReadAlignedInt()
        };
    }
}
