/*
 * Holds the properties of one image, set once in the constructor, together with its raw bytes and
 * a deferred decoding of them. The decoders form a chain: each receives the previous decoder's
 * output, the shared parameters and its own index. Decoding is offered only if every decoder
 * reports IsEnabled(); otherwise TryGetDecodedData returns false. TryGetPixels passes the whole
 * object to bsq.zxz.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class TextureData : aue
{
	private readonly Lazy<IReadOnlyList<byte>> decodedData;

	private readonly PdfRectangle size;

	private readonly int bitDepth;

	private readonly int stride;

	private readonly int bitsPerSample;

	private readonly bool interlaced;

	private readonly IReadOnlyList<decimal> chromaticity;

	private readonly bool hasWholeData = true;

	private readonly ValueDictionary decodeParameters;

	private readonly SignatureProvider repeatMode;

	private readonly bool hasAlpha;

	private readonly IReadOnlyList<byte> rawData;

	private readonly ChannelMapperBase colorMapper;

	[Preserve]
	public ValueDictionary DecodeParameters => decodeParameters;

	internal TextureData(PdfRectangle imageSize, int depth, int rowStride, int sampleBits, bool isInterlaced, SignatureProvider repeat, bool alpha, IReadOnlyList<decimal> chroma, IReadOnlyList<byte> data, IReadOnlyList<IDecoder> decoders, ValueDictionary parameters, ChannelMapperBase mapper)
	{
		size = imageSize;
		bitDepth = depth;
		stride = rowStride;
		chromaticity = chroma;
		bitsPerSample = sampleBits;
		interlaced = isInterlaced;
		repeatMode = repeat;
		hasAlpha = alpha;
		decodeParameters = parameters;
		rawData = data;
		colorMapper = mapper;
		// An empty decoders list leaves flag true, so the decoded data is then just a copy of the
		// raw bytes.
		bool flag = true;
		foreach (IDecoder decoder in decoders)
		{
			if (!decoder.IsEnabled())
			{
				flag = false;
				break;
			}
		}
		// Lazy runs the chain on the first Value read and reuses that result afterwards. The chain
		// starts from a new array made by ToArray, not from rawData itself.
		decodedData = (flag ? new Lazy<IReadOnlyList<byte>>(() => ApplyDecoders(rawData.ToArray())) : null);
		IReadOnlyList<byte> ApplyDecoders(byte[] bytes)
		{
			for (int i = 0; i < decoders.Count; i++)
			{
				// Order matters: decoder i works on the output of decoder i-1 and receives i as
				// its position in the chain.
				bytes = decoders[i].Decode(bytes, parameters, i);
			}
			return bytes;
		}
	}

	public PdfRectangle GetSize()
	{
		return size;
	}

	public int GetBitDepth()
	{
		return bitDepth;
	}

	public int GetStride()
	{
		return stride;
	}

	public int GetBitsPerSample()
	{
		return bitsPerSample;
	}

	public bool IsInterlaced()
	{
		return interlaced;
	}

	public IReadOnlyList<decimal> GetChromaticity()
	{
		return chromaticity;
	}

	public bool HasWholeData()
	{
		return hasWholeData;
	}

	public SignatureProvider GetRepeatMode()
	{
		return repeatMode;
	}

	public bool HasAlpha()
	{
		return hasAlpha;
	}

	public IReadOnlyList<byte> GetRawData()
	{
		return rawData;
	}

	public ChannelMapperBase GetColorMapper()
	{
		return colorMapper;
	}

	public bool TryGetDecodedData(out IReadOnlyList<byte> data)
	{
		data = null;
		// A null value means a decoder was disabled at construction, so data stays null and the
		// caller gets false.
		if (decodedData == null)
		{
			return false;
		}
		data = decodedData.Value;
		return true;
	}

	public bool TryGetPixels(out byte[] pixels)
	{
		return bsq.zxz(this, out pixels);
	}

	/// <summary>Returns a string that represents the current object.</summary>
	/// <returns>A string that represents the current object.</returns>
	public override string ToString()
	{
		return string.Format(ResourceStrings.GetString(984741863), GetSize().sgj(), GetSize().sgk());
	}
}
