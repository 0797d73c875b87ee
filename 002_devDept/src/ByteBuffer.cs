/*
 * Keeps bytes in a growing list. Each byte is stored through EncodeByte and read back through
 * DecodeByte, and both are given the byte's index. Writing past the end fills the gap with encoded
 * zeros, Rewind empties the list, and Dispose drops it.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal sealed partial class ByteListReader : IByteReader, IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();

    public ByteListReader()
    {
    }

    [SpecialName]
    public int GetCount()
    {
        return bytes.Count;
    }

    public void Rewind()
    {
        bytes.Clear();
    }

    /// <summary>
    /// Returns a new empty instance; the stored bytes are not copied.
    /// </summary>
    public IByteReader Clone()
    {
        return new ByteListReader();
    }

    public void Dispose()
    {
        Rewind();
        bytes = null;
    }

    public void TryReadByte(int index, out byte value)
    {
        // An index outside the list throws ArgumentOutOfRangeException from List.
        value = DecodeByte(bytes[index], index);
    }

    /// <summary>
    /// Writing index 4 into a two-byte list adds encoded zeros at 2 and 3 and then the value at 4.
    /// </summary>
    public void ReadByteInto(int index, ref byte value)
    {
        int count = bytes.Count;
        while (true)
        {
            if (count > index)
            {
                bytes[index] = EncodeByte(value, index);
                return;
            }
            else
            {
                if (count == index)
                {
                    bytes.Add(EncodeByte(value, count));
                    return;
                }
                else
                {
                    bytes.Add(EncodeByte(0, count));
                    count++;
                    continue;
                }
            }
        }
    }
}
