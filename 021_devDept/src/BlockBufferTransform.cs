/*
 * Collects input into a buffer one cipher block long and sends each full block through the engine.
 * The last block, even when full, stays in the buffer so DoFinal can pad it when encrypting or
 * strip its padding when decrypting. Init sets the direction and resets the buffer and padding
 * before the engine is initialised. After that, ProcessBytes streams data and DoFinal flushes the
 * buffer and resets. GetOutputSize and GetUnpaddedLength tell callers how much output space to
 * allocate.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

internal sealed class BlockBufferTransform : BufferedTransform
{
	private readonly IPadding padding;

	public BlockBufferTransform(IBlockCipher cipher, IPadding blockPadding)
	{
		engine = cipher;
		padding = blockPadding;
		// The buffer is exactly one block long; bufferCount is how many of its bytes are filled.
		buffer = new byte[cipher.GetBlockSize()];
		bufferCount = 0;
	}

	public BlockBufferTransform(IBlockCipher cipher)
		: this(cipher, new Pkcs7Padding())
	{
	}

	public override void Init(bool forEncryption, ICipherParameters parameters)
	{
		isEncrypting = forEncryption;
		Reset();
		padding.Reset();
		engine.Init(forEncryption, parameters);
	}

	public override int GetOutputSize(int length)
	{
		// Example with 16-byte blocks and 5 bytes buffered: length 11 gives total 16 and no
		// remainder, so the result is 32 when encrypting (a whole padding block follows) and 16
		// when decrypting. Length 20 gives total 25, remainder 9, so the result is 16 + 16 = 32.
		int total = length + bufferCount;
		int leftOver = total % buffer.Length;
		if (leftOver == 0)
		{
			if (isEncrypting)
			{
				return total + buffer.Length;
			}
			return total;
		}
		return (total - leftOver) + buffer.Length;
	}

	public override int GetUnpaddedLength(int length)
	{
		// This is the amount ProcessBytes can emit now, because one block is always held back. A
		// total of 32 gives 16, and a total of 25 gives 16.
		int total = length + bufferCount;
		int leftOver = total % buffer.Length;
		if (leftOver == 0)
		{
			return total - buffer.Length;
		}
		return total - leftOver;
	}

	public override int ProcessBytes(byte[] input, int index, int count, byte[] output, int outOffset)
	{
		if (count < 0)
		{
			throw new ArgumentException(StringResolver.Lookup(966132186));
		}
		int blockSize = GetBlockSize();
		int expected = GetUnpaddedLength(count);
		// The size check is skipped when nothing would be emitted.
		if ((expected > 0) && ((outOffset + expected) > output.Length))
		{
			throw new DataLengthException(StringResolver.Lookup(966133268));
		}
		int produced = 0;
		int gapLength = buffer.Length - bufferCount;
		// Input that only fills the gap exactly is buffered, not processed, so a full final block
		// is still there for DoFinal.
		if (count > gapLength)
		{
			System.Array.Copy(input, index, buffer, bufferCount, gapLength);
			produced += engine.ProcessBlock(buffer, 0, output, outOffset);
			bufferCount = 0;
			count = count - gapLength;
			index = index + gapLength;
			// The comparison is strict, so a trailing whole block falls through to the buffer copy
			// below instead of being processed here.
			while (count > buffer.Length)
			{
				produced += engine.ProcessBlock(input, index, output, outOffset + produced);
				count = count - blockSize;
				index = index + blockSize;
			}
		}
		System.Array.Copy(input, index, buffer, bufferCount, count);
		bufferCount += count;
		return produced;
	}

	public override int DoFinal(byte[] output, int outOffset)
	{
		int blockSize = engine.GetBlockSize();
		int length = 0;
		if (isEncrypting)
		{
			// A full buffer is emitted first, and the padding then takes a fresh block, so room
			// for two blocks is required.
			if (bufferCount == blockSize)
			{
				if ((outOffset + (2 * blockSize)) > output.Length)
				{
					Reset();
					throw new DataLengthException(StringResolver.Lookup(966133268));
				}
				length = engine.ProcessBlock(buffer, 0, output, outOffset);
				bufferCount = 0;
			}
			// The partly filled buffer goes to the padding from bufferCount onward, and the padded
			// block is encrypted after any block emitted above.
			padding.Pad(buffer, bufferCount);
			length += engine.ProcessBlock(buffer, 0, output, outOffset + length);
			Reset();
		}
		else
		{
			// Ciphertext must end on a whole block. Anything else resets the state and throws.
			if (bufferCount == blockSize)
			{
				// Decrypts in place so the padding can be inspected before anything is copied out.
				length = engine.ProcessBlock(buffer, 0, buffer, 0);
				bufferCount = 0;
			}
			else
			{
				Reset();
				throw new DataLengthException(StringResolver.Lookup(966132718));
			}
			try
			{
				// Unpad's result is subtracted from the decrypted length. The finally block resets
				// state even if Unpad throws.
				length -= padding.Unpad(buffer);
				System.Array.Copy(buffer, 0, output, outOffset, length);
			}
			finally
			{
				Reset();
			}
		}
		return length;
	}
}
