/*
 * Decodes Ascii85 text into bytes. Each group of five characters from '!' to 'u' is read as a
 * base-85 number, and its four big-endian bytes are written out. A 'z' at a group boundary writes
 * four zero bytes. A final group of two to four characters is padded with 'u' digits and written
 * short. Any other character, or a single character left over at the end, throws.
 */
using System;
using System.IO;

internal static class Ascii85Decoder
{
    /// <summary>
    /// Place values of the five base-85 digits, most significant first, so digit number ti is
    /// multiplied by cvz[ti].
    /// </summary>
    static readonly uint[] cvz = new uint[]
    {
        85 * 85 * 85 * 85,
        85 * 85 * 85,
        85 * 85,
        85,
        1
    };

    public static byte[] Decode(String text)
    {
        if (text == null)
            throw new Exception();

        // Initial capacity only: five characters decode to at most four bytes.
        MemoryStream target = new MemoryStream(((text.Length * 4) / 5));
        try
        {
            int ti = 0;
            uint binary = 0;
            foreach (var c in text)
            {
                // 'z' is accepted only when no group is open; inside a group it fails the range
                // check below, because it lies above 'u'.
                if (c == 'z' && ti == 0)
                {
                    // 'z' is treated as shorthand for '!!!!!' in Ascii85
                    Ascii85WriteBinaryBits(target, binary, 0);
                }
                else if (c < '!' || c > 'u')
                {
                    // Ascii85 is a continuous block of 85 characters in the range [33, 117]
                    // i.e. '!'..'u'. Anything outside that range, is out of spec.
                    throw new Exception();
                }
                else
                {
                    // The digit is c - 33, weighted by its place; checked makes a group whose
                    // value exceeds the uint range throw OverflowException instead of wrapping.
                    binary = checked(binary + (uint)((long)cvz[ti] * (c - 33)));
                    ti++;

                    if (ti == 5)
                    {
                        Ascii85WriteBinaryBits(target, binary, 0);
                        ti = 0;
                        binary = 0;
                    }
                }
            }

            // One leftover character carries less than one byte of data, so it is rejected rather
            // than silently dropped.
            if (ti == 1)
            {
                throw new Exception();
            }
            else if (ti > 1)
            {
                // Missing digits are filled with 84 ('u') so the leading bytes come out right.
                // With ti = 3, places 3 and 4 are padded and 5 - 3 = 2 is passed, so two bytes are
                // written.
                for (int i = ti; i < 5; i++)
                {
                    binary = checked(binary + 84u * cvz[i]);
                }

                Ascii85WriteBinaryBits(target, binary, 5 - ti);
            }

            return target.ToArray();
        }
        finally
        {
            target.Dispose();
        }
    }

    // Writes 4 bytes, or fewer for the final trailing group
    private static void Ascii85WriteBinaryBits(Stream stream, uint val, int bits)
    {
        // Writes the bytes of val most significant first; bits is the number of bytes to drop from
        // the end, so 0 writes four bytes and 3 writes only the top byte.
        stream.WriteByte((byte)(val >> 24)); // 0
        if (bits == 3) return;
        stream.WriteByte((byte)(val >> 16)); // 1
        if (bits == 2) return;
        stream.WriteByte((byte)(val >> 8)); // 2
        if (bits == 1) return;
        stream.WriteByte((byte)val); // 3
    }
}
