using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Decodes ASCII85 text. Each group of five base-85 digits becomes up to four bytes.
/// </summary>
internal sealed class Ascii85Decoder : IEncryptor
{
    public byte[] Decode(IReadOnlyList<byte> data, PdfDictionary parameters, int length)
    {
        byte[] group = new byte[5];
        int count = 0;
        byte current;
        using MemoryStream output = new();
        {
            using BinaryWriter writer = new(output);
            {
                for (int i = 0; i < data.Count; i++)
                {
                    current = data[i];
                    // Carriage return, line feed and space are skipped anywhere in the input.
                    if (IsWhitespace(current))
                    {
                        continue;
                    }

                    if (current == EndMarker[0])
                    {
                        // The end marker counts only when its second byte follows, or when its
                        // first byte is the last input byte. A flushed partial group ends
                        // decoding.
                        if (i == data.Count - 1 || data[i + 1] == EndMarker[1])
                        {
                            if (count > 0)
                            {
                                WriteGroup(group, count, writer);
                            }

                            count = 0;
                            break;
                        }
                    }

                    // This byte stands for a whole group of four zero bytes. It is legal only at a
                    // group boundary, so it throws when digits are pending.
                    if (current == 122)
                    {
                        if (count > 0)
                        {
                            throw new InvalidOperationException(StringTable.Get(-908905247));
                        }

                        for (int j = 0; j < 4; j++)
                        {
                            writer.Write((byte)0);
                        }

                        count = 0;
                    }
                    else
                    {
                        // Digits are stored offset by 33, so each slot holds 0 to 84.
                        group[count] = (byte)(current - 33);
                        count++;
                    }

                    if (count == 5)
                    {
                        WriteGroup(group, count, writer);
                        count = 0;
                    }
                }

                // Input that ends without the marker still flushes its partial group.
                if (count > 0)
                {
                    WriteGroup(group, count, writer);
                }

                writer.Flush();
                return output.ToArray();
            }
        }
    }

    private static readonly byte[] EndMarker = new byte[] { 126, 62 };
    /// <summary>
    /// Powers of 85, from 85^0 to 85^4.
    /// </summary>
    private static readonly int[] Powers = new int[] { 1, 85, 7225, 614125, 52200625 };

    /// <summary>
    /// A partial group of n digits (2 to 5) yields n-1 bytes. A single leftover digit cannot encode
    /// a byte, so it throws.
    /// </summary>
    private static void WriteGroup(byte[] group, int count, BinaryWriter writer)
    {
        if (count < 2)
        {
            throw new ArgumentOutOfRangeException(StringTable.Get(-908915920), StringTable.Get(-908915925));
        }

        // Missing digits are padded with the top digit 84. Dropping the low bytes afterwards then
        // gives the same leading bytes as the unpadded value.
        for (int i = count; i < 5; i++)
        {
            group[i] = 84;
        }

        // Horner-style sum in int. For example, digits 0,0,0,1,0 give 85.
        int value = 0;
        value += group[0] * Powers[4];
        value += group[1] * Powers[3];
        value += group[2] * Powers[2];
        value += group[3] * Powers[1];
        value += group[4] * Powers[0];

        writer.Write((byte)(value >> 24));
        if (count > 2)
        {
            writer.Write((byte)(value >> 16));
        }

        if (count > 3)
        {
            writer.Write((byte)(value >> 8));
        }

        if (count > 4)
        {
            writer.Write((byte)value);
        }
    }

    private static bool IsWhitespace(byte value)
    {
        if (value == 13 || value == 10 || value == 32)
        {
            return true;
        }

        return false;
    }

    public bool IsReady() => ready;

    private readonly bool ready = true;
}
