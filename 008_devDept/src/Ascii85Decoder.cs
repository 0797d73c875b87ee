/*
 * Turns Ascii85 text into bytes. Each group of five characters from '!' to 'u' is read as a
 * base-85 number and written as four big-endian bytes. A 'z' at the start of a group stands for
 * four zero bytes. A short final group is padded with the top digit, and only as many bytes as it
 * encodes are kept. Any other character throws, including whitespace and '~'.
 */
using System;
using System.IO;

/// <summary>
///     Decodes Ascii85 encoded text.
/// </summary>
internal static class Ascii85Decoder
{
    /// <summary>
    /// Place values 85^4 down to 85^0, indexed by the digit's position within its five-character
    /// group.
    /// </summary>
    private static readonly uint[] Powers85 = new uint[] { 52200625u, 614125u, 7225u, 85u, 1u };

    public static byte[] DecodeAscii85(string text)
    {
        if (text == null)
        {
            throw new Exception();
        }
        using (MemoryStream output = new MemoryStream(text.Length * 4 / 5))
        {
            int count = 0;
            uint tuple = 0u;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                // The tuple is always zero here, because count is zero only before the first group
                // or right after a reset. A 'z' in the middle of a group falls through to the
                // range check and throws, since 'z' is above 'u'.
                if (ch == 'z' && count == 0)
                {
                    WriteTuple(output, tuple, 0);
                }
                else
                {
                    if (ch < '!' || ch > 'u')
                    {
                        throw new Exception();
                    }
                    // The checked addition throws OverflowException when a group's value exceeds
                    // uint.MaxValue.
                    tuple = checked(tuple + unchecked((uint)(Powers85[count] * (long)(ch - 33))));
                    count++;
                    if (count == 5)
                    {
                        WriteTuple(output, tuple, 0);
                        count = 0;
                        tuple = 0u;
                    }
                }
            }
            // One leftover character cannot encode even a single byte.
            if (count == 1)
            {
                throw new Exception();
            }
            if (count > 1)
            {
                // The missing digits are filled with 84 ('u'), and padding is 5 - count. For
                // example, 3 leftover characters give padding 2, so only the top two bytes are
                // written.
                for (int i = count; i < 5; i++)
                {
                    tuple = checked(tuple + 84u * Powers85[i]);
                }
                WriteTuple(output, tuple, 5 - count);
            }
            return output.ToArray();
        }
    }

    /// <summary>
    /// Writes the tuple most significant byte first, dropping the last padding bytes. Padding 0
    /// writes all four bytes.
    /// </summary>
    private static void WriteTuple(Stream stream, uint tuple, int padding)
    {
        stream.WriteByte((byte)(tuple >> 24));
        if (padding == 3)
        {
            return;
        }
        stream.WriteByte((byte)(tuple >> 16));
        if (padding == 2)
        {
            return;
        }
        stream.WriteByte((byte)(tuple >> 8));
        if (padding == 1)
        {
            return;
        }
        stream.WriteByte((byte)tuple);
    }
}
