/*
 * Computes an Adler-32 checksum of a byte sequence, keeping both running sums modulo 65521; an
 * empty sequence yields 1.
 */
using System.Collections.Generic;

internal static class Checksum {
    public static int Adler32(global::System.Collections.Generic.IEnumerable<byte> a)
    {
        int b = 1;
        int c = 0;
        foreach (byte e in a) {
            b = (b + e) % 65521;
            c = (b + c) % 65521;
        }
        return c * 65536 + b;
    }
}
