/*
 * RangeDecoder decodes a fixed number of symbols from a block using a 16-bit integer arithmetic
 * decoder driven by an adaptive per-context model. Input bits come from chunks, each pairing a
 * 32-bit word with a bit count. The value that a decoded entry reports as its spacing becomes the
 * context for the next symbol. An entry whose start is -2 is replaced by the next value from the
 * block's escape list; in a context above 0, such an entry adds no symbol at all.
 */
using System;
using System.Collections.Generic;

namespace devDept.Eyeshot
{
	#pragma warning disable 1591

	internal sealed class RangeDecoder
	{
		#region Methods

		public static IList<int> DecodeSymbols(ImageBlock block)
		{
			var symbols = new List<int>();
			var model = new abs(block.__n9f2e452b31a9c769e2932e50());
			int low = 0;
			int code = 0;
			int high = 65535;
			int buffer = 0;
			int bitsLeft = 0;
			int count = block.__na868aed6f36172e123fe8458();
			int context = 0;
			var range = new int[3];
			int escapeIndex = 0;
			var escapes = block.__n6df7cb0df9fd64e2afd7a6fc();
			int[] chunk;

			// A first chunk is required. Its top 16 bits seed the code, and bitsLeft is set to 16
			// for the remaining low bits, regardless of chunk[1].
			chunk = block.__n0f1eb816f0394039300d7d97() ?? throw new ArgumentException(StringTable.plg(-908866618));
			buffer = chunk[0];
			bitsLeft = chunk[1];
			code = (buffer >> 16) & 0xFFFF;
			buffer <<= 16;
			bitsLeft = 16;
			for (int index = 0; index < count; ++index)
			{
				// This scales the code's position within [low, high] to the context's total. For
				// example, with low 0, high 65535, code 32768 and total 4, the result is
				// (32769*4-1)/65536 = 2.
				int target = ((code - low + 1) * model.__n3f5bb3d4361c5465f1f352b2(context) - 1) / (high - low + 1);
				TextMetrics metrics = model.__n2247d7ff061804995b6b37c6(context, target, range);
				int width = high - low + 1;
				// High is computed first because it needs the old low. For example, with width
				// 65536 and range {2,3,4}, high becomes 49151 and low becomes 32768. The product
				// width*range[1] must stay below 2^31, which holds while the total is under 32768.
				high = low + (width * range[1] / range[2]) - 1;
				low = low + (width * range[0] / range[2]);
				while (true)
				{
					// When the top bits of low and high match, that bit is settled and is shifted
					// out. When they differ and low is 01… while high is 10…, bit 14 is flipped in
					// code and adjusted in low and high before the shift, to stop the interval
					// from collapsing. Otherwise decoding of this symbol is done.
					if ((~(high ^ low) & 0x8000) == 0)
					{
						if ((low & 0x4000) == 0 || (high & 0x4000) != 0)
						{
							break;
						}
						code ^= 0x4000;
						code &= 0xffff;
						low &= 0x3fff;
						low &= 0xffff;
						high |= 0x4000;
						high &= 0xffff;
					}
					low = ((low << 1) & 0xffff);
					high = ((high << 1) & 0xffff);
					// A 1 is shifted into high and the next input bit into code, keeping the
					// interval at full 16-bit width.
					high = (high | 1) & 0xffff;
					code = ((code << 1) & 0xffff);
					// When the current word is used up, the next chunk is fetched. A missing chunk
					// is an error.
					if (bitsLeft == 0)
					{
						chunk = block.__n0f1eb816f0394039300d7d97();
						if (chunk == null) throw new ArgumentException(StringTable.plg(-908866618));

						buffer = chunk[0];
						bitsLeft = chunk[1];
					}
					code |= ((buffer >> 31) & 1);
					buffer <<= 1;
					bitsLeft--;
				}
				if (metrics.GetStart() != -2 || context <= 0)
				{
					// Running out of escape values throws, and the message gives the symbol index
					// and the total count.
					if (metrics.GetStart() == -2 && escapeIndex >= escapes.Count)
					{
						throw new ArgumentException(StringTable.plg(-908867047) + index.ToString() + StringTable.plg(-908977514) + count.ToString());
					}
					symbols.Add((metrics.GetStart() == -2 && escapeIndex < escapes.Count)
						? escapes[escapeIndex++]
						: metrics.GetWidth());
				}
				context = metrics.GetSpacing();
			}
			return symbols;
		}
		#endregion
	}

	#pragma warning restore 1591
}
