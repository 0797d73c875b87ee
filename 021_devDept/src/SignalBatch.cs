using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class SignalBatch
{
	private IList<double> values;

	public SignalBatch(int count, int channelCount, int quantization, IList<IList<int>> highParts, IList<IList<int>> lowParts, IList<IList<int>> quantizedParts, DualPointHolder range, IList<double> values)
	{
		this.values = values;
	}

	public IList<double> GetValues()
	{
		return values;
	}

	public static SignalBatch Read(EntitySnapshot s)
	{
		int quantization;
		IList<double> first;
		int i, j, k;
		ByteBuffer block = s.GetSource();
		int channelCount;
		IList<IList<int>> quantizedParts;
		DualPointHolder range;
		IList<IList<int>> mergedParts;
		IList<IList<int>> highParts, lowParts;
		int count = block.ReadCount();
		channelCount = block.ReadByteValue();
		quantization = block.ReadByteValue();
		highParts = new List<IList<int>>();
		lowParts = new List<IList<int>>();
		mergedParts = new List<IList<int>>();
		quantizedParts = new List<IList<int>>();
		range = null;
		IList<double> result = new List<double>();
		// A quantization of zero means raw high/low split values, a positive one means
		// range-scaled quantized values, and a negative one is rejected.
		if (quantization == 0)
		{
			for (i = 0; i < channelCount; i++)
			{
				IList<int> high = IndexReader.ReadMappedIndices(s, ElementKind2.Packed);
				IList<int> low = IndexReader.ReadMappedIndices(s, ElementKind2.Packed);
				IList<int> merged = new List<int>();
				for (j = 0; j < high.Count; j++)
				{
					// Each merged value keeps the low part in bits 0..22 and shifts the high part
					// up by 23 bits. The low value is assumed to fit in 23 bits, because a wider
					// one would overlap the high bits after the OR. Example: high 1, low 5 gives
					// 8388613.
					merged.Add(high[j] << 23 | low[j]);
				}
				highParts.Add(high);
				lowParts.Add(low);
				mergedParts.Add(merged);
			}
			// At least two channels are required. Only channels 0 and 1 go into the result; any
			// further channels are read only to keep the stream position correct.
			IList<int> firstParts = mergedParts[0];
			IList<int> secondParts = mergedParts[1];
			// The output interleaves channel 0 and channel 1 per sample (a0, b0, a1, b1 and so
			// on). The sample count comes from channel 0, so channel 1 must have at least as many
			// entries.
			for (k = 0; k < firstParts.Count; k++)
			{
				result.Add(DataConversion.ExtractDouble(firstParts[k]));
				result.Add(DataConversion.ExtractDouble(secondParts[k]));
			}
		}
		else if (quantization > 0)
		{
			// The range must be read before the channel arrays, because it comes first in the
			// stream.
			range = DualPointHolder.Read(s, channelCount);
			{
				int l = 0;
				while (l < channelCount)
				{
					quantizedParts.Add(IndexReader.ReadMasked16Indices(s, ElementKind2.Default));
					l += 1;
				}
			}
			first = DataConversion.DequantizeValues(quantizedParts[0], range.GetFirstPoint(), quantization);
			IList<double> second = DataConversion.DequantizeValues(quantizedParts[1], range.GetSecondPoint(), quantization);
			for (i = 0; i < first.Count; i++)
			{
				result.Add(first[i]);
				result.Add(second[i]);
			}
			// This trailing 32-bit word is consumed only to advance the buffer. Its value is
			// discarded, and the zero-quantization branch does not read it.
			block.ReadUInt32();
		}
		else
		{
			throw new System.ArgumentException("Wrong quantization factor " + quantization.ToString());
		}
		return new SignalBatch(count, channelCount, quantization, highParts, lowParts, quantizedParts, range, result);
	}
}
