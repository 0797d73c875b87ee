/// <summary>
/// Reads a read-only byte list forward and decodes multi-byte values big-endian. position starts at
/// -1 and marks the last byte consumed. ReadNextByte advances it first and throws
/// IndexOutOfRangeException past the end, leaving it advanced. PeekByte and HasMore look at
/// position + 1, and Seek(n) sets it to n - 1 so the next read returns byte n. Bytes 0x12, 0x34
/// give ReadUInt16 0x1234, ReadInt16 sign-extends through short, and ReadUInt32 joins two ushorts
/// into a long. Slice copies a range into a new reader: zero length gives an empty one, and an
/// out-of-range start or end throws ArgumentException.
/// </summary>
internal sealed class ByteReader2
{
    private readonly System.Collections.Generic.IReadOnlyList<byte> data;
    private int position = -1;
    public int GetPosition() => position;
    private void SetPosition(int a)
    {
        position = a;
    }

    [System.Diagnostics.DebuggerStepThrough]
    public ByteReader2(System.Collections.Generic.IReadOnlyList<byte> a)
    {
        data = a;
    }

    public int Length()
    {
        return data.Count;
    }

    public string ReadString(int a, System.Text.Encoding b)
    {
        byte[] c = new byte[a];
        for (int d = 0; d < c.Length; d++)
        {
            c[d] = ReadNextByte();
        }

        return b.GetString(c);
    }

    public byte ReadByte()
    {
        return ReadNextByte();
    }

    public ushort ReadUInt16()
    {
        return (ushort)(ReadNextByte() << 8 | ReadNextByte());
    }

    public byte ReadSmallByte()
    {
        return ReadNextByte();
    }

    public int ReadBigEndianInt(int a)
    {
        int b = 0;
        for (int c = 0; c < a; c++)
        {
            b = b << 8 | ReadNextByte();
        }

        return b;
    }

    public byte ReadNextByte()
    {
        int a = GetPosition();
        SetPosition(a + 1);
        if (GetPosition() >= data.Count)
        {
            throw new System.IndexOutOfRangeException(string.Format(StringTable.GetString(873873197), (object)GetPosition(), (object)data.Count));
        }

        return data[GetPosition()];
    }

    public byte PeekByte()
    {
        return data[GetPosition() + 1];
    }

    public bool HasMore()
    {
        return GetPosition() < data.Count - 1;
    }

    public void Seek(int a)
    {
        SetPosition(a - 1);
    }

    public long ReadUInt32()
    {
        return (long)ReadUInt16() << 16 | ReadUInt16();
    }

    public int ReadInt16()
    {
        return (short)(ReadNextByte() << 8 | ReadNextByte());
    }

    public byte[] ReadBytes(int a)
    {
        byte[] b = new byte[a];
        for (int c = 0; c < a; c++)
        {
            b[c] = ReadNextByte();
        }

        return b;
    }

    public ByteReader2 Slice(int a, int b)
    {
        if (b == 0)
        {
            return new ByteReader2(EmptyArray<byte>.Get());
        }

        if (a > data.Count - 1 || a + b > data.Count)
        {
            throw new System.ArgumentException(string.Format(StringTable.GetString(873873241), (object)data.Count, (object)a, (object)b));
        }

        byte[] c = new byte[b];
        int d = 0;
        for (int e = a; e < a + b; e++)
        {
            c[d] = data[e];
            d++;
        }

        return new ByteReader2(c);
    }
}
