/*
 * Reads bytes in order from a read-only byte list using a cursor. It builds big-endian 16-bit,
 * 32-bit and variable-width integers, encoded strings and byte arrays from them, and can copy a
 * range out into a new independent source.
 */
using System;
using System.Diagnostics;

internal sealed class ITokenSource
{
    private readonly System.Collections.Generic.IReadOnlyList<byte> data;
    /// <summary>
    /// Index of the last byte read; -1 means none yet, so the first read returns data[0].
    /// </summary>
    private int currentPosition = -1;
    [DebuggerStepThrough()]
    public ITokenSource(System.Collections.Generic.IReadOnlyList<byte> messageData)
    {
        data = messageData;
    }
    public int GetPosition()
    {
        return currentPosition;
    }
    private void SetPosition(int value)
    {
        currentPosition = value;
    }
    public int GetLength()
    {
        return data.Count;
    }
    public string ReadString(int length, System.Text.Encoding encoding)
    {
        byte[] array = new byte[length];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = ReadRawByte();
        }
        return encoding.GetString(array);
    }
    public byte ReadByte()
    {
        return ReadRawByte();
    }
    public ushort ReadUInt16()
    {
        // C# evaluates operands left to right, so the first byte is the high one: 0x12 then 0x34
        // gives 0x1234.
        return (ushort)((ReadRawByte() << 8) | ReadRawByte());
    }
    public byte ReadUnsignedByte()
    {
        return ReadRawByte();
    }
    public int ReadVariableInt(int amount)
    {
        int result = 0;
        // Each byte shifts the result left by eight, so amount 3 over 0x01 0x02 0x03 gives
        // 0x010203; beyond four bytes, earlier bytes are shifted out of the int.
        for (int i = 0; i < amount; i++)
        {
            result = (result << 8) | ReadRawByte();
        }
        return result;
    }
    public byte ReadRawByte()
    {
        int current = GetPosition();
        // The cursor moves before the bounds check, so a failed read leaves the position at
        // data.Count.
        SetPosition(current + 1);
        if (GetPosition() >= data.Count)
        {
            throw new IndexOutOfRangeException(string.Format(ResourceStrings.GetString(984682268), GetPosition(), data.Count));
        }
        return data[GetPosition()];
    }
    public byte PeekByte()
    {
        // Returns the byte after the cursor without moving it and without the check ReadRawByte
        // makes.
        return data[GetPosition() + 1];
    }
    public bool HasMoreBytes()
    {
        return GetPosition() < data.Count - 1;
    }
    public void SkipTo(int position)
    {
        // Stores one less than position so the next read returns data[position].
        SetPosition(position - 1);
    }
    public long ReadUInt32()
    {
        // Two big-endian halves, returned as long so values from 0x80000000 up stay positive.
        return ((long)this.ReadUInt16() << 16) | this.ReadUInt16();
    }
    public int ReadInt16()
    {
        return (ReadRawByte() << 8) | ReadRawByte();
    }
    public byte[] ReadBytes(int count)
    {
        byte[] array = new byte[count];
        for (int i = 0; i < count; i++)
        {
            array[i] = ReadRawByte();
        }
        return array;
    }
    public ITokenSource Slice(int start, int length)
    {
        // A zero length returns an empty source before any range check, even when start is out of
        // range.
        if (length == 0)
        {
            return new ITokenSource(EmptyCollections<byte>.GetEmpty());
        }
        // The copy does not share this source's list, and its cursor starts at -1.
        if (start > data.Count - 1 || (start + length) > data.Count)
        {
            throw new ArgumentException(string.Format(ResourceStrings.GetString(984682448), data.Count, start, length));
        }
        byte[] array = new byte[length];
        int num = 0;
        for (int i = start; i < (start + length); i++)
        {
            array[num] = data[i];
            num++;
        }
        return new ITokenSource(array);
    }
}
