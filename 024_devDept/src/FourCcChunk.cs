/*
 * Represents a chunk header made of a four-character tag and three unsigned values, with the tag
 * checked on construction. Write emits the tag one byte per character, then writes the first,
 * second and third values in that order through BinaryHelper.WriteUInt32BigEndian.
 */
using System;
using System.IO;

internal struct FourCcChunk : IStreamWriter
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    readonly string tag;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    readonly uint firstValue;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    readonly uint secondValue;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    readonly uint thirdValue;
    public FourCcChunk(string type, uint length, uint width, uint height)
    {
        if (type == null)
            throw new ArgumentNullException(StringTable.lha(873877211));
        // Only the tag's length is checked. Write later casts each char to byte, so a character
        // above 255 keeps only its low byte.
        if (type.Length != 4)
            throw new ArgumentException(StringTable.lha(873877190) + type + StringTable.lha(873896049), StringTable.lha(873877263));

        tag = type;
        firstValue = length;
        secondValue = width;
        thirdValue = height;
    }

    public readonly string GetTag()
    {
        return tag;
    }
    public readonly uint GetFirstValue()
    {
        return firstValue;
    }
    public readonly uint GetSecondValue()
    {
        return secondValue;
    }
    public readonly uint GetThirdValue()
    {
        return thirdValue;
    }

    /// <summary>
    /// Creates a header whose three values are all zero.
    /// </summary>
    public static FourCcChunk FromTag(string type)
    {
        return new FourCcChunk(type, 0, 0, 0);
    }
    public void Write(Stream outstm)
    {
        for (int i = 0; i < GetTag().Length; ++i)
            outstm.WriteByte((byte)GetTag()[i]);
        BinaryHelper.WriteUInt32BigEndian(outstm, GetFirstValue());
        BinaryHelper.WriteUInt32BigEndian(outstm, GetSecondValue());
        BinaryHelper.WriteUInt32BigEndian(outstm, GetThirdValue());
    }
    /// <summary>
    /// The arguments are passed as tag, second, third, first, so the table pattern's placeholders
    /// follow that order rather than field order.
    /// </summary>
    public override string ToString()
    {
        return string.Format(StringTable.lha(873877370), GetTag(), GetSecondValue(), GetThirdValue(), GetFirstValue());
    }
}
