/*
 * Wraps a bit string with its declared bit length and counts, and hands out its contents as
 * left-aligned chunks of up to 32 bits while tracking how many bits have been consumed. The
 * constructor copies the bytes into a rewound ByteBuffer, so the BitReader starts at the first
 * byte and is limited to bitLength bits. bitLength must be set, or reading its Value throws.
 */
using System;
using System.Collections.Generic;

internal sealed class BitBlock
{
	private byte[] bitData;

	private int? bitLength;

	private int? numElements;

	private int? numValues;

	private CodingBlockSet codingBlocks;

	private BitReader reader;

	private int bitPosition;

	private IList<int> table;

	public BitBlock(byte[] inBitData, int? bitLength, int? numElements, int? numValues, CodingBlockSet codingBlocks, IList<int> cachedResult)
	{
		bitData = inBitData;
		this.bitLength = bitLength;
		this.numElements = numElements;
		this.numValues = numValues;
		this.codingBlocks = codingBlocks;
		ByteBuffer buffer = ByteBuffer.Create(bitData.Length, null);
		buffer.WriteBytes(bitData, 0, bitData.Length);
		buffer.Rewind();
		reader = new BitReader(buffer, (long)this.bitLength.Value);
		bitPosition = 0;
		table = cachedResult;
	}

	public int ResolveMode()
	{
		// numElements is the answer unless numValues is set and the coding blocks have more than
		// one layer.
		if (!numValues.HasValue)
		{
			return numElements.Value;
		}
		if (codingBlocks.GetLayerCount() > 1)
		{
			return numValues.Value;
		}
		return numElements.Value;
	}

	public int[] ReadBits()
	{
		// Reads what remains, capped at 32 bits. With bitLength 40, the second call reads 8 bits
		// and shifts them left by 24 into the high bits, returning {bits, 8}.
		int bitCount = Math.Min(32, bitLength.Value - bitPosition);
		int bits = reader.ReadBits(bitCount);
		if (bitCount < 32)
		{
			bits <<= 32 - bitCount;
		}
		bitPosition += bitCount;
		return new int[2] { bits, bitCount };
	}

	public BitReader GetReader()
	{
		return reader;
	}

	public CodingBlockSet GetCodingBlocks()
	{
		return codingBlocks;
	}

	public int GetBitLength()
	{
		return bitLength.Value;
	}

	public IList<int> GetTable()
	{
		return table;
	}

	public int GetFallbackValue()
	{
		return numElements.Value;
	}
}
