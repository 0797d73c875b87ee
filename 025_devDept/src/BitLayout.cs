/*
 * Reads a BitLayout from a reader: a source, a count, then two masked integer lists, taken from
 * the same reader in that fixed order.
 */
using System;
using System.Collections.Generic;

internal class BitLayout
{
    public BitLayout(BitSource source, int maxnum, IList<int> offpoints, IList<int> direction)
    {
    }
    
    public static BitLayout Read(Reader reader)
    {
        BitSource
            myc = BitSource.zst(reader);

        int
            maxnum = reader.__na67338dfc74f6f6cb8ebfb4f().hsw();
        // Accepts 0 through 24 inclusive; -1 or 25 throws, with the rejected value appended to the
        // message.
        if ((maxnum<0) || (maxnum >24))
            throw new ArgumentException(StringLookup.GetString(1159823727) + maxnum.ToString());

        IList<int>
            offpoints = ValueDecoder.DecodeMasked(reader, FilterMode.None);
        IList<int>
            direction = ValueDecoder.DecodeMasked(reader, FilterMode.None);
        return new BitLayout(myc, maxnum, offpoints, direction);
    }
}
