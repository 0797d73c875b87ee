/*
 * Computes a SHA-1 digest incrementally, one 32-bit word at a time. Incoming bytes gather in a
 * 4-byte buffer, each full word is decoded big-endian into the 16-word schedule, and once 16 words
 * are present Compress expands them to 80 and folds them into the five state words.
 * ComputeHashInto pads, appends the bit length, writes the 20-byte digest and resets, so one
 * instance can hash many messages. Clone and RestoreFrom copy the whole state, which lets a caller
 * fork or rewind a computation.
 */
using System;

internal sealed class Sha1Hasher
{
	/// <summary>
	/// Partial-word buffer that holds 0 to 3 pending bytes between calls.
	/// </summary>
	private byte[] block;

	private int blockIndex;

	/// <summary>
	/// Count of the bytes hashed so far.
	/// </summary>
	private long byteCount;

	/// <summary>
	/// Running hash value, seeded by Reset and advanced after each 64-byte block.
	/// </summary>
	private uint state0;

	private uint state1;

	private uint state2;

	private uint state3;

	private uint state4;

	/// <summary>
	/// Number of words already placed in words[0..15] for the current block; Compress sets it back
	/// to 0.
	/// </summary>
	private int wordIndex;

	private uint[] words = new uint[80];

	public Sha1Hasher()
	{
		// The buffer must exist before Reset runs, because Reset clears it.
		block = new byte[4];
		Reset();
	}

	public Sha1Hasher(Sha1Hasher p)
	{
		// The words array already exists from its field initializer, so CopyFrom can copy into it.
		CopyFrom(p);
	}

	public void AddByte(byte b)
	{
		block[blockIndex++] = b;
		if (blockIndex == block.Length)
		{
			ProcessBlock(block, 0);
			blockIndex = 0;
		}
		byteCount++;
	}
	
	public void AddBytes(byte[] src, int srcOffset, int count)
	{
		// A negative count is treated as zero, so nothing is hashed and byteCount stays unchanged.
		count = Math.Max(0, count);
		var i = 0;

		// First tops up a partly filled word. Example: with 2 bytes pending and count 7, this
		// consumes 2 bytes (i becomes 2), the word loop hashes src[2..5] directly, and the last
		// byte is left pending.
		if (blockIndex != 0) // if we have some bytes in the block
		{
			for (; i < count; ++i)
			{
				block[blockIndex++] = src[srcOffset + i];
				if (blockIndex == 4)
				{
					ProcessBlock(block, 0);
					blockIndex = 0;
					++i; // the byte just stored is consumed
					break;
				}
			}
		}

		// Rounds the remaining length down to a multiple of 4, so only complete words are read
		// straight from src.
		var largeBlockEnd = ((count - i) & ~(4 - 1)) + i;
		for (; i < largeBlockEnd; i += 4)
		{
			ProcessBlock(src, srcOffset + i);
		}
		
		for (; i < count; ++i)
		{
			block[blockIndex++] = src[srcOffset + i];			
		}
		
		byteCount += count;
	}

	public void PadAndFinish()
	{
		//append the bit '1' to the message
		var bits = byteCount << 3;
		// The bit length was taken before this byte is added, because AddByte also increments
		// byteCount and the padding must not count toward the length.
		AddByte(128);

		//pad with zero bytes up to the next word boundary
		while (blockIndex != 0)
		{
			// Padding only reaches a word boundary. The remaining words of the block are already
			// zero, because Reset and Compress clear words[0..15].
			AddByte(0);
		}

		// write the length of the message
		WriteBitLength(bits);

		Compress();
	}
	
	public int GetBlockSize()
	{
		// Reports SHA-1's 64-byte block, not the size of the 4-byte internal buffer.
		return 64;
	}

	private void CopyFrom(Sha1Hasher p)
	{
		// A fresh buffer is allocated so this instance shares no arrays with p.
		block = new byte[p.block.Length];
		Buffer.BlockCopy(p.block, 0, block, 0, p.block.Length);
		blockIndex = p.blockIndex;
		byteCount = p.byteCount;
		state0 = p.state0;
		state1 = p.state1;
		state2 = p.state2;
		state3 = p.state3;
		state4 = p.state4;

		Array.Copy(p.words, 0, words, 0, p.words.Length);
		wordIndex = p.wordIndex;
	}

	public int GetHashSize()
	{
		return 20;
	}

	public void ProcessBlock(byte[] array, int arrayOffset)
	{
		words[wordIndex] = Decode_int(array, arrayOffset);
		if (++wordIndex == 16)
			Compress();
	}

	public void WriteBitLength(long i)
	{
		// With 15 words filled, words 14 and 15 are not both free, so the current block is
		// compressed first and the length goes into a new zeroed block.
		if (wordIndex > 14)
			Compress();
		words[14] = (uint) ((ulong) i >> 32);
		words[15] = (uint) i;
	}

	public int ComputeHashInto(byte[] output, int oOffset)
	{
		PadAndFinish();

		// Digest words are written big-endian, so output needs 20 bytes starting at oOffset.
		Encode_int(state0, output, oOffset);
		Encode_int(state1, output, oOffset + 4);
		Encode_int(state2, output, oOffset + 8);
		Encode_int(state3, output, oOffset + 12);
		Encode_int(state4, output, oOffset + 16);

		Reset();
		return 20;
	}

	public void Reset()
	{
		byteCount = 0; //total number of bytes hashed
		blockIndex = 0;
		Array.Clear(block, 0, block.Length);

		// Standard SHA-1 initial hash values.
		state0 = 0x67452301;
		state1 = 0xEFCDAB89;
		state2 = 0x98BADCFE;
		state3 = 0x10325476;
		state4 = 0xC3D2E1F0;

		wordIndex = 0;
		Array.Clear(words, 0, words.Length);
	}

	private static uint Choose(uint x, uint y, uint z)
	{
		return (x & y) | (~x & z);
	}

	private static uint Parity(uint x, uint y, uint z)
	{
		return (x ^ y ^ z);
	}

	private static uint Majority(uint x, uint y, uint z)
	{
		return (x & y) | (x & z) | (y & z);
	}

	/// <summary> Expand 16 word block into 80 word blocks. </summary>
	private void Compress()
	{
		// Each added schedule word is the XOR of four earlier words, rotated left by 1.
		for (var i = 16; i < 80; i++)
		{
			var temp = words[i - 3] ^ words[i - 8] ^ words[i - 14] ^ words[i - 16];
			words[i] = (temp << 1) | (temp >> 31);
		}

		//process the block
		var a = state0;
		var b = state1;
		var c = state2;
		var d = state3;
		var e = state4;
		var wStart = 0;

		/* Round 1 - f1, K1 = 0x5a827999 - sqrt(2) * 2^30 */
		for (var j = 0; j < 4; j++)
		{
			// Each iteration runs five of the 80 steps. Instead of shifting a to e, their roles
			// rotate from line to line and line up again after five steps, so 4 iterations give a
			// round's 20 steps.
			e += ((a << 5) | (a >> (32 - 5))) + Choose(b, c, d) + words[wStart++] + 0x5A827999;
			b = (b << 30) | (b >> (32 - 30)); // b = b leftrotate 30;
			d += ((e << 5) | (e >> (32 - 5))) + Choose(a, b, c) + words[wStart++] + 0x5A827999;
			a = (a << 30) | (a >> (32 - 30)); // a = a leftrotate 30;
			c += ((d << 5) | (d >> (32 - 5))) + Choose(e, a, b) + words[wStart++] + 0x5A827999;
			e = (e << 30) | (e >> (32 - 30)); // e = e leftrotate 30;
			b += ((c << 5) | (c >> (32 - 5))) + Choose(d, e, a) + words[wStart++] + 0x5A827999;
			d = (d << 30) | (d >> (32 - 30)); // d = d leftrotate 30;
			a += ((b << 5) | (b >> (32 - 5))) + Choose(c, d, e) + words[wStart++] + 0x5A827999;
			c = (c << 30) | (c >> (32 - 30)); // c = c leftrotate 30;
		}

		/* Round 2 - f2, K2 = 0x6ed9eba1 - sqrt(3) * 2^30 */
		for (var j = 0; j < 4; j++)
		{
			e += ((a << 5) | (a >> (32 - 5))) + Parity(b, c, d) + words[wStart++] + 0x6ED9EBA1;
			b = (b << 30) | (b >> (32 - 30));
			d += ((e << 5) | (e >> (32 - 5))) + Parity(a, b, c) + words[wStart++] + 0x6ED9EBA1;
			a = (a << 30) | (a >> (32 - 30));
			c += ((d << 5) | (d >> (32 - 5))) + Parity(e, a, b) + words[wStart++] + 0x6ED9EBA1;
			e = (e << 30) | (e >> (32 - 30));
			b += ((c << 5) | (c >> (32 - 5))) + Parity(d, e, a) + words[wStart++] + 0x6ED9EBA1;
			d = (d << 30) | (d >> (32 - 30));
			a += ((b << 5) | (b >> (32 - 5))) + Parity(c, d, e) + words[wStart++] + 0x6ED9EBA1;
			c = (c << 30) | (c >> (32 - 30));
		}

		/* Round 3 - f3, K3 = 0x8f1bbcdc - sqrt(5) * 2^30 */
		for (var j = 0; j < 4; j++)
		{
			e += ((a << 5) | (a >> (32 - 5))) + Majority(b, c, d) + words[wStart++] + 0x8F1BBCDC;
			b = (b << 30) | (b >> (32 - 30));
			d += ((e << 5) | (e >> (32 - 5))) + Majority(a, b, c) + words[wStart++] + 0x8F1BBCDC;
			a = (a << 30) | (a >> (32 - 30));
			c += ((d << 5) | (d >> (32 - 5))) + Majority(e, a, b) + words[wStart++] + 0x8F1BBCDC;
			e = (e << 30) | (e >> (32 - 30));
			b += ((c << 5) | (c >> (32 - 5))) + Majority(d, e, a) + words[wStart++] + 0x8F1BBCDC;
			d = (d << 30) | (d >> (32 - 30));
			a += ((b << 5) | (b >> (32 - 5))) + Majority(c, d, e) + words[wStart++] + 0x8F1BBCDC;
			c = (c << 30) | (c >> (32 - 30));
		}

		/* Round 4 - f2, K4 = 0xCA62C1D6 - sqrt(10) * 2^30 */
		for (var j = 0; j < 4; j++)
		{
			e += ((a << 5) | (a >> (32 - 5))) + Parity(b, c, d) + words[wStart++] + 0xCA62C1D6;
			b = (b << 30) | (b >> (32 - 30));
			d += ((e << 5) | (e >> (32 - 5))) + Parity(a, b, c) + words[wStart++] + 0xCA62C1D6;
			a = (a << 30) | (a >> (32 - 30));
			c += ((d << 5) | (d >> (32 - 5))) + Parity(e, a, b) + words[wStart++] + 0xCA62C1D6;
			e = (e << 30) | (e >> (32 - 30));
			b += ((c << 5) | (c >> (32 - 5))) + Parity(d, e, a) + words[wStart++] + 0xCA62C1D6;
			d = (d << 30) | (d >> (32 - 30));
			a += ((b << 5) | (b >> (32 - 5))) + Parity(c, d, e) + words[wStart++] + 0xCA62C1D6;
			c = (c << 30) | (c >> (32 - 30));
		}

		//add the result of this block to the previous result
		state0 += a;
		state1 += b;
		state2 += c;
		state3 += d;
		state4 += e;

		//cleanup
		wordIndex = 0;
		// Only words 0 to 15 need clearing: words 16 to 79 are recomputed for every block, and
		// padding relies on the unused words being zero.
		Array.Clear(words, 0, 16);
	}

	private static void Encode_int(uint input, byte[] array, int arrayOffset)
	{
		// Big-endian: the value 0x01020304 becomes the bytes 01 02 03 04.
		array[arrayOffset] = (byte) (input >> 24);
		array[arrayOffset + 1] = (byte) (input >> 16);
		array[arrayOffset + 2] = (byte) (input >> 8);
		array[arrayOffset + 3] = (byte) (input);
	}

	private static uint Decode_int(byte[] array, int arrayOffset)
	{
		return (uint) array[arrayOffset] << 24
		       | (uint) array[arrayOffset + 1] << 16
		       | (uint) array[arrayOffset + 2] << 8
		       | array[arrayOffset + 3];
	}

	public Sha1Hasher Clone() => new Sha1Hasher(this);

	/// <summary>
	/// Replaces this instance's entire state with a copy of value's, including the pending partial
	/// word.
	/// </summary>
	public void RestoreFrom(Sha1Hasher value)
	{
		CopyFrom(value);
	}
}
