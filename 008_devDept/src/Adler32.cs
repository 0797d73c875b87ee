/*
 * Computes an Adler-32 checksum: a byte sum starting at 1 and a running sum of those sums, both
 * kept modulo 65521 and packed as high and low halves.
 */
using System.Collections.Generic;

internal static class Adler32
{
    public static int Compute(IEnumerable<byte> data)
    {
        int sum1 = 1;
        int sum2 = 0;
        foreach (byte value in data)
        {
            sum1 = (sum1 + value) % 65521;
            sum2 = (sum1 + sum2) % 65521;
        }
        return sum2 * 65536 + sum1;
    }
}
