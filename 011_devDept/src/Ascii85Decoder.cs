using System;
using System.IO;
using System.Security.Cryptography;

internal static class Ascii85Decoder {
    /// <summary>
    /// Place values of the five base-85 digits in a group, highest first.
    /// </summary>
    private static readonly uint[] Powers = { 85 * 85 * 85 * 85, 85 * 85 * 85, 85 * 85, 85, 1 };
    public static byte[] Decode(string a) {
        // The capacity is only an estimate, because four bytes are produced per five characters. A
        // null input throws.
        if (a == null) {            throw new Exception();        }        using (var stream = new MemoryStream(a.Length * 4 / 5)) {            int num = 0;
            // Characters '!' to 'u' are digits 0 to 84. A 'z' counts only at the start of a group,
            // where it stands for four zero bytes. Anywhere else it is rejected along with every
            // other character outside that range. Whitespace is not skipped. The checked addition
            // throws OverflowException when a five-digit group exceeds uint.MaxValue.
            uint num2 = 0u;                foreach (char num3 in a) {                if (num3 == 'z'
                    && num == 0) {                    WriteGroup(stream, num2, 0);                    continue;                }                if (num3 < '!' || num3 > 'u') {                    throw new Exception();                }                num2 = checked(num2 + (uint)(Powers[num] * (num3 - 33)));                num++;                if (num == 5) {                    WriteGroup(stream, num2, 0);                    num = 0;                    num2 = 0u;                }            }            if (num == 1) {                throw new Exception();                }            if (num > 1) {                for (int i = num; i < 5; i++) {                    num2 = checked(num2 + 84 * Powers[i]);                    }                WriteGroup(stream, num2, 5 - num);                }            return stream.ToArray();            }
    }
    /// <summary>
    /// Writes the big-endian bytes of b, leaving out the last c of them. With c = 0 it writes 4
    /// bytes, and with c = 3 only the top byte.
    /// </summary>
    private static void WriteGroup(Stream a, uint b, int c) {        a.WriteByte((byte)(b >> 24));        if (c == 3) {            return;        }        a.WriteByte((byte)(b >> 16));        if (c == 2) {            return;        }        a.WriteByte((byte)(b >> 8));        if (c == 1) {            return;        }        a.WriteByte((byte)b);    }
}
