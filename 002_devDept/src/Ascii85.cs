/*
 * Decodes Ascii85 text into bytes. Each group of five characters from '!' to 'u' is read as a
 * base-85 number and written as four big-endian bytes, and a 'z' at a group boundary stands for
 * four zero bytes. A final group of two to four characters is padded and written shorter, while a
 * single leftover character, a character out of range or a group over uint.MaxValue throws.
 */
using System;
using System.IO;

internal static class Ascii85
{
    /// <summary>
    /// Place values 85^4 down to 85^0 for the five digits of a group.
    /// </summary>
    private static readonly uint[] powers =
        {
            52200625u,
            614125u,
            7225u,
            85u,
            1u
        };

    public static byte[] Ascii85Decode(string text)
    {
        if (text == null)
        {
            throw new Exception();
        }

        using (MemoryStream stream = new MemoryStream(text.Length * 4 / 5))
        {
            checked
            {
                int count = 0;
                uint value = 0x0u;
                foreach (char ch in text)
                {
                    // The 'z' shortcut counts only between groups, where value is still 0, so it
                    // writes four zero bytes; inside a group 'z' falls to the range check and
                    // throws.
                    if (ch == 'z' && count == 0)
                    {
                        WriteBlock(stream, value, 0);
                        continue;
                    }

                    if (ch < '!' || ch > 'u')
                    {
                        throw new Exception();
                    }

                    // Inside checked, a group worth more than uint.MaxValue throws
                    // OverflowException; for example "!!!!!" adds up to 0 and gives four zero
                    // bytes.
                    value += (uint)(powers[count] * (ch - '!'));
                    count++;
                    if (count == 5)
                    {
                        WriteBlock(stream, value, 0);
                        count = 0;
                        value = 0x0u;
                    }
                }

                // One trailing character carries too few bits to make a byte, so it is rejected.
                if (count == 1)
                {
                    throw new Exception();
                }

                if (count > 1)
                {
                    // Missing digits are filled with the top digit 84 ('u') so that dropping the
                    // low bytes still yields the right high bytes; a trailing group of 3
                    // characters fills two digits and passes padding 2, which writes 2 bytes.
                    for (int i = count; i < 5; i++)
                    {
                        value += 84u * powers[i];
                    }

                    WriteBlock(stream, value, 5 - count);
                }

                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// Writes value big-endian and leaves off the last padding bytes: padding 0 writes 4 bytes, 1
    /// writes 3, 2 writes 2 and 3 writes only the high byte.
    /// </summary>
    private static void WriteBlock(Stream stream, uint value, int padding)
    {
        stream.WriteByte((byte)(value >> 24));
        if (padding == 3)
        {
            return;
        }

        stream.WriteByte((byte)(value >> 16));
        if (padding == 2)
        {
            return;
        }

        stream.WriteByte((byte)(value >> 8));
        if (padding == 1)
        {
            return;
        }

        stream.WriteByte((byte)value);
    }
}
