/*
 * Computes SHA-1 incrementally. Bytes are gathered four at a time in wordBuffer. ProcessBlock
 * turns each group of four into a big-endian word in words, and Compress runs once sixteen words
 * are present, folding them into h1 to h5. Finish pads the message and appends the bit length, and
 * TryComputeHash writes the 20-byte digest and resets. Input must be fed through UpdateByte or
 * Update before TryComputeHash; after TryComputeHash the object starts a new message.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;

internal sealed class Sha1Hasher
{
	public Sha1Hasher()
	{
		// The buffer must exist before Reset, because Reset clears it.
		this.wordBuffer = new byte[4];
		this.Reset();
	}

	/// <summary>
	/// The words array comes from its field initializer before this body runs, so CopyState can
	/// copy into it.
	/// </summary>
	public Sha1Hasher(Sha1Hasher other)
	{
		this.CopyState(other);
	}

	public void UpdateByte(byte input)
	{
		this.wordBuffer[this.wordBufferOffset++] = input;
		if (this.wordBufferOffset == this.wordBuffer.Length)
		{
			this.ProcessBlock(this.wordBuffer, 0);
			this.wordBufferOffset = 0;
		}
		this.byteCount += 1L;
	}

	/// <summary>
	/// A negative count is treated as zero. The method first fills any partial word, then feeds
	/// whole words straight from input, then buffers the remaining one to three bytes.
	/// </summary>
	public void Update(byte[] input, int offset, int count)
	{
		count = Math.Max(0, count);
		int processed = 0;
		if (this.wordBufferOffset != 0)
		{
			while (processed < count)
			{
				this.wordBuffer[this.wordBufferOffset++] = input[offset + processed++];
				if (this.wordBufferOffset == 4)
				{
					this.ProcessBlock(this.wordBuffer, 0);
					this.wordBufferOffset = 0;
					break;
				}
			}
		}
		// This rounds the remaining bytes down to a multiple of four. For example, with 3 bytes
		// already buffered and count 10, one byte completes the word, limit is (9 & −4) + 1 = 9,
		// two words go straight through, and one byte is buffered.
		int limit = (count - processed & -4) + processed;
		while (processed < limit)
		{
			this.ProcessBlock(input, offset + processed);
			processed += 4;
		}
		while (processed < count)
		{
			this.wordBuffer[this.wordBufferOffset++] = input[offset + processed++];
		}
		this.byteCount += (long)count;
	}

	/// <summary>
	/// The bit length is captured before padding changes byteCount. The 0x80 marker byte and the
	/// zero bytes after it only bring the input to a word boundary; WriteLength and Compress handle
	/// the rest.
	/// </summary>
	public void Finish()
	{
		long bitLength = this.byteCount << 3;
		this.UpdateByte(128);
		while (this.wordBufferOffset != 0)
		{
			this.UpdateByte(0);
		}
		this.WriteLength(bitLength);
		this.Compress();
	}

	public int GetBlockSize()
	{
		return 64;
	}

	private void CopyState(Sha1Hasher other)
	{
		this.wordBuffer = new byte[other.wordBuffer.Length];
		Buffer.BlockCopy(other.wordBuffer, 0, this.wordBuffer, 0, other.wordBuffer.Length);
		this.wordBufferOffset = other.wordBufferOffset;
		this.byteCount = other.byteCount;
		this.h1 = other.h1;
		this.h2 = other.h2;
		this.h3 = other.h3;
		this.h4 = other.h4;
		this.h5 = other.h5;
		Array.Copy(other.words, 0, this.words, 0, other.words.Length);
		this.wordOffset = other.wordOffset;
	}

	public int GetHashSize()
	{
		return 20;
	}

	/// <summary>
	/// Each call consumes exactly four bytes at offset and compresses automatically on the
	/// sixteenth word.
	/// </summary>
	public void ProcessBlock(byte[] input, int offset)
	{
		this.words[this.wordOffset] = Sha1Hasher.ReadUInt32BigEndian(input, offset);
		this.wordOffset++;
		if (this.wordOffset == 16)
		{
			this.Compress();
		}
	}

	/// <summary>
	/// The length takes words 14 and 15. If fifteen words are already filled, there is no room, so
	/// the current block is compressed first and the length goes into a fresh, zeroed block.
	/// </summary>
	public void WriteLength(long bitLength)
	{
		if (this.wordOffset > 14)
		{
			this.Compress();
		}
		this.words[14] = (uint)(bitLength >> 32);
		this.words[15] = (uint)bitLength;
	}

	/// <summary>
	/// Finish runs first, so this can be called only once per message; Reset then prepares the
	/// object for new input. It always returns 20 and needs 20 bytes of room at offset.
	/// </summary>
	public int TryComputeHash(byte[] output, int offset)
	{
		this.Finish();
		Sha1Hasher.WriteUInt32BigEndian(this.h1, output, offset);
		Sha1Hasher.WriteUInt32BigEndian(this.h2, output, offset + 4);
		Sha1Hasher.WriteUInt32BigEndian(this.h3, output, offset + 8);
		Sha1Hasher.WriteUInt32BigEndian(this.h4, output, offset + 12);
		Sha1Hasher.WriteUInt32BigEndian(this.h5, output, offset + 16);
		this.Reset();
		return 20;
	}

	/// <summary>
	/// The values given to h1 to h5 are the standard SHA-1 initial hash values.
	/// </summary>
	public void Reset()
	{
		this.byteCount = 0L;
		this.wordBufferOffset = 0;
		Array.Clear(this.wordBuffer, 0, this.wordBuffer.Length);
		this.h1 = 1732584193U;
		this.h2 = 4023233417U;
		this.h3 = 2562383102U;
		this.h4 = 271733878U;
		this.h5 = 3285377520U;
		this.wordOffset = 0;
		Array.Clear(this.words, 0, this.words.Length);
	}

	/// <summary>
	/// For each bit, this takes y where x is 1 and z where x is 0.
	/// </summary>
	private static uint Choose(uint x, uint y, uint z)
	{
		return (x & y) | (~x & z);
	}

	private static uint Parity(uint x, uint y, uint z)
	{
		return x ^ y ^ z;
	}

	/// <summary>
	/// Each result bit is 1 when at least two of the three input bits are 1.
	/// </summary>
	private static uint Majority(uint x, uint y, uint z)
	{
		return (x & y) | (x & z) | (y & z);
	}

	/// <summary>
	/// The block is expanded to 80 words, each a one-bit left rotation of the XOR of four earlier
	/// words. The rounds then run in four sets of 20 steps, each set written as four passes of five
	/// steps. Each pass rotates the roles of the five state variables, so no values need to be
	/// swapped.
	/// </summary>
	private void Compress()
	{
		for (int i = 16; i < 80; i++)
		{
			uint mixed = this.words[i - 3] ^ this.words[i - 8] ^ this.words[i - 14] ^ this.words[i - 16];
			this.words[i] = (mixed << 1 | mixed >> 31);
		}
		uint stateA = this.h1;
		uint stateB = this.h2;
		uint stateC = this.h3;
		uint stateD = this.h4;
		uint stateE = this.h5;
		int wordIndex = 0;
		for (int round = 0; round < 4; round++)
		{
			stateE += ((stateA << 5 | stateA >> 27) + Sha1Hasher.Choose(stateB, stateC, stateD) + this.words[wordIndex++] + 1518500249U);
			stateB = (stateB << 30 | stateB >> 2);
			stateD += ((stateE << 5 | stateE >> 27) + Sha1Hasher.Choose(stateA, stateB, stateC) + this.words[wordIndex++] + 1518500249U);
			stateA = (stateA << 30 | stateA >> 2);
			stateC += ((stateD << 5 | stateD >> 27) + Sha1Hasher.Choose(stateE, stateA, stateB) + this.words[wordIndex++] + 1518500249U);
			stateE = (stateE << 30 | stateE >> 2);
			stateB += ((stateC << 5 | stateC >> 27) + Sha1Hasher.Choose(stateD, stateE, stateA) + this.words[wordIndex++] + 1518500249U);
			stateD = (stateD << 30 | stateD >> 2);
			stateA += ((stateB << 5 | stateB >> 27) + Sha1Hasher.Choose(stateC, stateD, stateE) + this.words[wordIndex++] + 1518500249U);
			stateC = (stateC << 30 | stateC >> 2);
		}
		for (int round = 0; round < 4; round++)
		{
			stateE += ((stateA << 5 | stateA >> 27) + Sha1Hasher.Parity(stateB, stateC, stateD) + this.words[wordIndex++] + 1859775393U);
			stateB = (stateB << 30 | stateB >> 2);
			stateD += ((stateE << 5 | stateE >> 27) + Sha1Hasher.Parity(stateA, stateB, stateC) + this.words[wordIndex++] + 1859775393U);
			stateA = (stateA << 30 | stateA >> 2);
			stateC += ((stateD << 5 | stateD >> 27) + Sha1Hasher.Parity(stateE, stateA, stateB) + this.words[wordIndex++] + 1859775393U);
			stateE = (stateE << 30 | stateE >> 2);
			stateB += ((stateC << 5 | stateC >> 27) + Sha1Hasher.Parity(stateD, stateE, stateA) + this.words[wordIndex++] + 1859775393U);
			stateD = (stateD << 30 | stateD >> 2);
			stateA += ((stateB << 5 | stateB >> 27) + Sha1Hasher.Parity(stateC, stateD, stateE) + this.words[wordIndex++] + 1859775393U);
			stateC = (stateC << 30 | stateC >> 2);
		}
		for (int round = 0; round < 4; round++)
		{
			stateE += ((stateA << 5 | stateA >> 27) + Sha1Hasher.Majority(stateB, stateC, stateD) + this.words[wordIndex++] + 2400959708U);
			stateB = (stateB << 30 | stateB >> 2);
			stateD += ((stateE << 5 | stateE >> 27) + Sha1Hasher.Majority(stateA, stateB, stateC) + this.words[wordIndex++] + 2400959708U);
			stateA = (stateA << 30 | stateA >> 2);
			stateC += ((stateD << 5 | stateD >> 27) + Sha1Hasher.Majority(stateE, stateA, stateB) + this.words[wordIndex++] + 2400959708U);
			stateE = (stateE << 30 | stateE >> 2);
			stateB += ((stateC << 5 | stateC >> 27) + Sha1Hasher.Majority(stateD, stateE, stateA) + this.words[wordIndex++] + 2400959708U);
			stateD = (stateD << 30 | stateD >> 2);
			stateA += ((stateB << 5 | stateB >> 27) + Sha1Hasher.Majority(stateC, stateD, stateE) + this.words[wordIndex++] + 2400959708U);
			stateC = (stateC << 30 | stateC >> 2);
		}
		for (int round = 0; round < 4; round++)
		{
			stateE += ((stateA << 5 | stateA >> 27) + Sha1Hasher.Parity(stateB, stateC, stateD) + this.words[wordIndex++] + 3395469782U);
			stateB = (stateB << 30 | stateB >> 2);
			stateD += ((stateE << 5 | stateE >> 27) + Sha1Hasher.Parity(stateA, stateB, stateC) + this.words[wordIndex++] + 3395469782U);
			stateA = (stateA << 30 | stateA >> 2);
			stateC += ((stateD << 5 | stateD >> 27) + Sha1Hasher.Parity(stateE, stateA, stateB) + this.words[wordIndex++] + 3395469782U);
			stateE = (stateE << 30 | stateE >> 2);
			stateB += ((stateC << 5 | stateC >> 27) + Sha1Hasher.Parity(stateD, stateE, stateA) + this.words[wordIndex++] + 3395469782U);
			stateD = (stateD << 30 | stateD >> 2);
			stateA += ((stateB << 5 | stateB >> 27) + Sha1Hasher.Parity(stateC, stateD, stateE) + this.words[wordIndex++] + 3395469782U);
			stateC = (stateC << 30 | stateC >> 2);
		}
		// The result of this block is added to the running hash, as SHA-1 requires.
		this.h1 += stateA;
		this.h2 += stateB;
		this.h3 += stateC;
		this.h4 += stateD;
		this.h5 += stateE;
		this.wordOffset = 0;
		// Only the first sixteen words need clearing, because words 16 to 79 are recomputed on
		// every compression.
		Array.Clear(this.words, 0, 16);
	}

	private static void WriteUInt32BigEndian(uint value, byte[] output, int offset)
	{
		output[offset] = (byte)(value >> 24);
		output[offset + 1] = (byte)(value >> 16);
		output[offset + 2] = (byte)(value >> 8);
		output[offset + 3] = (byte)value;
	}

	private static uint ReadUInt32BigEndian(byte[] input, int offset)
	{
		return (uint)input[offset] << 24 | (uint)input[offset + 1] << 16 | (uint)input[offset + 2] << 8 | (uint)input[offset + 3];
	}

	/// <summary>
	/// The copy has its own buffers, so the original and the copy can go on hashing separately.
	/// </summary>
	public Sha1Hasher Clone()
	{
		return new Sha1Hasher(this);
	}

	public void CopyFrom(Sha1Hasher other)
	{
		this.CopyState(other);
	}

	private byte[] wordBuffer;

	private int wordBufferOffset;

	private long byteCount;

	private uint h1;

	private uint h2;

	private uint h3;

	private uint h4;

	private uint h5;

	private int wordOffset;

	private uint[] words = new uint[80];
}
