using System;
using System.Collections.Generic;

/// <summary>
/// The JT arithmetic decoder: reads one symbol per value from the block's bits with 16-bit
/// low/high/code registers, choosing each symbol by its share of the current probability context
/// (the block's CodingBlockSet). A symbol names its value and the context of the next one; the
/// escape symbol (-2) in context 0 takes the next out-of-band value of the block's table instead.
/// </summary>
internal static class DeltaDecoder
{
    public static IList<int> Decode(BitBlock block)
    {
        List<int> result = new List<int>();
        PositionIndex index = new PositionIndex(block.GetCodingBlocks());
        int count = block.ResolveMode();
        IList<int> escapeValues = block.GetTable();
        int escapeIndex = 0;
        int context = 0;
        int[] bounds = new int[3];
        int low = 0;
        int high = 0xffff;
        int[] word = block.ReadBits();
        int buffer = word[0];
        int code = (buffer >> 16) & 0xffff;
        buffer <<= 16;
        int bitsLeft = 16;
        for (int i = 0; i < count; i++)
        {
            // The code's place in [low, high] scaled to the context's total count: low 0, high
            // 0xffff, code 0x8000 and total 10 give (0x8001 * 10 - 1) / 0x10000 = 5.
            int target = ((code - low + 1) * index.GetTotal(context) - 1) / (high - low + 1);
            ChunkEntry symbol = index.FindEntry(context, target, bounds);
            int range = high - low + 1;
            // bounds holds the symbol's cumulative start, end and the total; high goes first
            // because both use the old low.
            high = low + (range * bounds[1] / bounds[2] - 1);
            low = low + range * bounds[0] / bounds[2];
            while (true)
            {
                // Equal top bits of low and high are settled and shifted out; low 01.. and high
                // 10.. (underflow) flip bit 14 of all three and widen the range.
                if ((~(high ^ low) & 0x8000) == 0)
                {
                    if ((low & 0x4000) == 0 || (high & 0x4000) != 0)
                    {
                        break;
                    }
                    code ^= 0x4000;
                    low &= 0x3fff;
                    high |= 0x4000;
                }
                low = (low << 1) & 0xffff;
                high = ((high << 1) & 0xffff) | 1;
                code = (code << 1) & 0xffff;
                if (bitsLeft == 0)
                {
                    word = block.ReadBits();
                    buffer = word[0];
                    bitsLeft = word[1];
                }
                // Past the last bit the block gives zeros.
                code |= (buffer >> 31) & 1;
                buffer <<= 1;
                bitsLeft--;
            }
            int symbolValue = symbol.GetFirst();
            if (symbolValue != -2 || context == 0)
            {
                if (symbolValue == -2)
                {
                    if (escapeValues == null || escapeIndex >= escapeValues.Count)
                    {
                        throw new ArgumentException("Arithmetic decoder: no out-of-band value left at symbol " + i.ToString() + " of " + count.ToString());
                    }
                    result.Add(escapeValues[escapeIndex++]);
                }
                else
                {
                    result.Add(symbol.GetThird());
                }
            }
            context = symbol.GetFourth();
        }
        return result;
    }
}
