/*
 * Decodes bit-packed integer lists from a BitStreamReader. DecodeRunLengths reads values whose
 * width changes in steps of two, sign-extending each value. DecodeBlockValues reads either
 * fixed-width offsets from a base value or blocks of values that share a width. It requires the
 * stream to end exactly at the expected position with the expected count. Malformed input throws
 * ArgumentException.
 */
using System;
using System.Collections.Generic;

internal sealed class IntegerListDecoder
{
    #region Constructors

    public IntegerListDecoder()
    {
    }

    public static IList<int> DecodeRunLengths(BitStreamReader stream)
    {
        int i;
        BitReader b = stream.GetReader();
        i = 0;

        int value;
        List<int> res = new List<int>();

        // Loops while __ncca9c1a5542d1fe077a927a5 is ahead of the read position. The width i
        // carries over from one value to the next.
        while (b.__ncca9c1a5542d1fe077a927a5() - b.GetPosition() > 0)
        {
            if (b.ReadBits(1) == 0)
            {
                if (i == 0)
                {
                    value = 0;
                }
                else
                {
                    value = b.ReadBits(i);
                    // Shifting left and then arithmetically right sign-extends an i-bit value. For
                    // example, i = 4 and bits 1110 (14) give -2. A width of 0 yields 0 without
                    // reading any bits.
                    value <<= (32 - i);
                    value >>= (32 - i);
                }

                res.Add(value);
            }
            else
            {
                // The bit after the flag sets the direction: 1 widens by 2 and 0 narrows by 2. The
                // step is applied once, then again for every further bit equal to it, and the
                // first differing bit ends the run. Starting from i = 0, the bits 1 1 1 0 give i =
                // 4.
                int code = b.ReadBits(1);
                do
                {
                    if (code == 1)
                    {
                        i += 2;
                    }
                    else
                    {
                        i -= 2;
                    }

                    if (i < 0 || i > 32)
                    {
                        throw new ArgumentException(StringResolver.Lookup(966225068));
                    }
                }
                while (b.ReadBits(1) == code);

                if (i == 0)
                {
                    value = 0;
                }
                else
                {
                    value = b.ReadBits(i);
                    value <<= (32 - i);
                    value >>= (32 - i);
                }

                res.Add(value);
            }
        }
        return res;
    }

    public static IList<int> DecodeBlockValues(BitStreamReader stream)
    {
        BitReader b = stream.GetReader();

        List<int> res = new List<int>();
        int d;
        // str_max is the expected value count and j_max the expected final bit position.
        int str_max = stream.GetFallbackValue();
        int k;
        int j_max = stream.__n10cb3c4b7b72e556ecdd19d6();
        int sizeInBits, blockSize;
        if (b.ReadBits(1) == 0)
        {
            int first = b.ReadBits(6);
            int second = b.ReadBits(6);
            int constant_first_value = b.ReadSignedBits(first);
            int range = System.Math.Abs(b.ReadSignedBits(second) - constant_first_value);

            // Each value is stored as an unsigned offset from the first value; for example, a
            // range of 5 needs 3 bits.
            int MaxBitsPerValue = BitsNeeded(range);

            while (b.GetPosition() < j_max || res.Count < str_max)
            {
                if (res.Count >= str_max)
                {
                    throw new ArgumentException(StringResolver.Lookup(966225068));
                }

                sizeInBits = b.ReadBits(MaxBitsPerValue);
                sizeInBits += constant_first_value;
                res.Add(sizeInBits);
            }
        }
        else
        {
            int first = b.ReadSignedBits(32);
            int counts_of_bits = b.ReadBits(3);
            int bits_per_block_size = b.ReadBits(3);

            // With a width of 3 the deltas span -4..3. A delta equal to either end means another
            // delta follows and is added to the running width.
            int start_block_size = -(1 << (counts_of_bits - 1));
            int stop_block_size = (1 << (counts_of_bits - 1)) - 1;

            sizeInBits = 0;
            d = 0;

            while (d < str_max)
            {
                int startPosition = b.GetPosition();
                int incrVal;
                do
                {
                    incrVal = b.ReadSignedBits(counts_of_bits);
                    sizeInBits += incrVal;
                }
                while (incrVal == start_block_size || incrVal == stop_block_size);

                blockSize = b.ReadBits(bits_per_block_size);

                // A zero-size block that consumed no bits would repeat forever, so it is rejected.
                // A block that overruns the expected count is rejected too.
                if (blockSize < 0 || blockSize > str_max - d || (blockSize == 0 && b.GetPosition() == startPosition))
                {
                    throw new ArgumentException(StringResolver.Lookup(966225068));
                }

                if (blockSize > 0 && (sizeInBits < 0 || sizeInBits > 32))
                {
                    throw new ArgumentException(StringResolver.Lookup(966225068));
                }

                for (k = d; k < d + blockSize; k++)
                {
                    res.Add(b.ReadSignedBits(sizeInBits) + first);
                }

                d += blockSize;
            }
        }

        //check
        if (b.GetPosition() != j_max || res.Count != str_max)
        {
            throw new ArgumentException(StringResolver.Lookup(966225068));
        }

        return res;
    }

    /// <summary>
    /// Returns the smallest j with 2^j greater than |value|, capped at 31. For 5, i doubles through
    /// 1, 2 and 4 and stops at 8, so the result is 3.
    /// </summary>
    private static int BitsNeeded(int value)
    {
        value = System.Math.Abs(value);

        if (value == 0)
        {
            return 0;
        }

        int i = 1, j = 0;
        for (; i <= value && j < 31; i += i, j++)
        { }

        return j;
    }

    #endregion
}
