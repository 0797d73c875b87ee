/*
 * Computes a SHA-1 digest incrementally. Bytes collect four at a time in wordBuffer, and each full
 * word is read big-endian into words. Every sixteenth word triggers ProcessWords, which compresses
 * the block into h1 to h5. ComputeFinalHash pads the message, appends the bit length, writes the
 * 20-byte digest and resets, so an instance can be reused. Clone and LoadState copy the whole
 * state, which lets a running hash be forked or restored.
 */
using System;

internal sealed class Sha1Digest {
	/// <summary>
	/// Holds the 0 to 3 bytes of a word that is not yet complete; wordBufferOffset counts them.
	/// </summary>
	private byte[] wordBuffer;
	private int wordBufferOffset;
	/// <summary>
	/// Total number of bytes fed in, used for the length field when padding.
	/// </summary>
	private long byteCount;
	private uint h1;
	private uint h2;
	private uint h3;
	private uint h4;
	private uint h5;
	/// <summary>
	/// Number of words already stored for the current 64-byte block, from 0 to 15 between calls.
	/// </summary>
	private int wordOffset;
	/// <summary>
	/// Slots 0 to 15 take the block's words and slots 16 to 79 take the expanded schedule.
	/// </summary>
	private uint[] words = new uint[80];

	public Sha1Digest() {
		this.wordBuffer = new byte[4];
		this.Reset();
	}

	public Sha1Digest(Sha1Digest other) {
		this.CopyFrom(other);
	}

	public void UpdateByte(byte input) {
		this.wordBuffer[this.wordBufferOffset++] = input;
		if (this.wordBufferOffset == this.wordBuffer.Length) {
			this.ProcessBlock(this.wordBuffer, 0);
			this.wordBufferOffset = 0;
		}

		this.byteCount++;
	}

	/// <summary>
	/// Negative lengths count as zero. Example with three bytes already buffered and length 10: one
	/// byte completes the word, then ((10 - 1) &amp; ~3) + 1 = 9 marks the end of two whole words
	/// read straight from input, and the last byte is buffered.
	/// </summary>
	public void Update(byte[] input, int inOff, int length) {
		length = Math.Max(0, length);
		int consumed = 0;
		// Top up a partly filled word first, so that the whole-word loop starts aligned; if the
		// input runs out first, the word stays partial.
		if (this.wordBufferOffset != 0) {
			while (consumed < length) {
				this.wordBuffer[this.wordBufferOffset++] = input[inOff + consumed++];
				if (this.wordBufferOffset != 4) {
					continue;
				}

				this.ProcessBlock(this.wordBuffer, 0);
				this.wordBufferOffset = 0;
				break;
			}
		}

		// Rounds the remaining count down to a multiple of four.
		int wholeWordsEnd = (length - consumed & ~(4 - 1)) + consumed;
		while (consumed < wholeWordsEnd) {
			this.ProcessBlock(input, inOff + consumed);
			consumed += 4;
		}

		while (consumed < length) {
			this.wordBuffer[this.wordBufferOffset++] = input[inOff + consumed++];
		}

		this.byteCount += length;
	}

	public void PadMessage() {
		// The bit length is taken before any padding bytes are added, because UpdateByte increases
		// byteCount.
		long bitLength = this.byteCount * 8L;
		// Appends the 0x80 marker, then zero bytes until the last word is full.
		this.UpdateByte(128);
		while (this.wordBufferOffset != 0) {
			this.UpdateByte(0);
		}

		// WriteLengthBits only stores the length; this call compresses the final block.
		this.WriteLengthBits(bitLength);
		this.ProcessWords();
	}

	public int GetBlockSize() {
		return 64;
	}

	private void CopyFrom(Sha1Digest other) {
		this.wordBuffer = new byte[other.wordBuffer.Length];
		Buffer.BlockCopy(other.wordBuffer, 0, wordBuffer, 0, other.wordBuffer.Length);
		this.wordBufferOffset = other.wordBufferOffset;
		this.byteCount = other.byteCount;
		this.h1 = other.h1;
		this.h2 = other.h2;
		this.h3 = other.h3;
		this.h4 = other.h4;
		this.h5 = other.h5;
		Array.Copy(other.words, 0, words, 0, other.words.Length);
		this.wordOffset = other.wordOffset;
	}

	public int GetHashSize() {
		return 20;
	}

	public void ProcessBlock(byte[] block, int blockOffset) {
		this.words[this.wordOffset] = Sha1Digest.ReadUInt32BigEndian(block, blockOffset);
		this.wordOffset++;
		if (this.wordOffset == 16) {
			this.ProcessWords();
		}
	}

	public void WriteLengthBits(long length) {
		// The length needs words 14 and 15. With 15 words already used, that block is compressed
		// first, using the zeros left by the last clear as padding, and the length goes into a
		// fresh block. A 55-byte message fills exactly 14 words after the marker; a 56-byte
		// message pads out to 15 words and needs the extra block.
		if (this.wordOffset > 14) {
			this.ProcessWords();
		}

		this.words[14] = (uint)((ulong)length >> 32);
		this.words[15] = (uint)length;
	}

	/// <summary>
	/// output needs 20 bytes from outOff. h1 to h5 are written big-endian in order, then the state
	/// is reset for a new message.
	/// </summary>
	public int ComputeFinalHash(byte[] output, int outOff) {
		this.PadMessage();
		Sha1Digest.WriteUInt32BigEndian(this.h1, output, outOff);
		Sha1Digest.WriteUInt32BigEndian(this.h2, output, outOff + 4);
		Sha1Digest.WriteUInt32BigEndian(this.h3, output, outOff + 8);
		Sha1Digest.WriteUInt32BigEndian(this.h4, output, outOff + 12);
		Sha1Digest.WriteUInt32BigEndian(this.h5, output, outOff + 16);
		this.Reset();
		return 20;
	}

	public void Reset() {
		this.byteCount = 0L;
		this.wordBufferOffset = 0;
		Array.Clear(this.wordBuffer, 0, this.wordBuffer.Length);
		// Standard SHA-1 initial chaining values.
		this.h1 = 1732584193u;
		this.h2 = 4023233417u;
		this.h3 = 2562383102u;
		this.h4 = 271733878u;
		this.h5 = 3285377520u;
		this.wordOffset = 0;
		Array.Clear(this.words, 0, this.words.Length);
	}

	private static uint Choose(uint x, uint y, uint z) {
		return (x & y) | (~x & z);
	}

	private static uint Parity(uint x, uint y, uint z) {
		return x ^ y ^ z;
	}

	private static uint Majority(uint x, uint y, uint z) {
		return (x & y) | (x & z) | (y & z);
	}

	private void ProcessWords() {
		// Expands the 16 block words to 80; each new word is the XOR of four earlier words,
		// rotated left by one bit.
		for (int t = 16; t < 80; t++) {
			uint mixed = this.words[t - 3] ^ this.words[t - 8] ^ this.words[t - 14] ^ this.words[t - 16];
			this.words[t] = (mixed << 1) | (mixed >> 31);
		}

		uint va = this.h1;
		uint vb = this.h2;
		uint vc = this.h3;
		uint vd = this.h4;
		uint ve = this.h5;
		int index = 0;

		// Each of the four stages runs 20 steps as four passes of five. The variables swap roles
		// from step to step instead of being shifted, and each stage uses its own function with
		// the standard round constant.
		for (int round = 0; round < 4; round++) {
			ve += ((va << 5) | (va >> 27)) + Sha1Digest.Choose(vb, vc, vd) + this.words[index++] + 1518500249u;
			vb = (vb << 30) | (vb >> 2);
			vd += ((ve << 5) | (ve >> 27)) + Sha1Digest.Choose(va, vb, vc) + this.words[index++] + 1518500249u;
			va = (va << 30) | (va >> 2);
			vc += ((vd << 5) | (vd >> 27)) + Sha1Digest.Choose(ve, va, vb) + this.words[index++] + 1518500249u;
			ve = (ve << 30) | (ve >> 2);
			vb += ((vc << 5) | (vc >> 27)) + Sha1Digest.Choose(vd, ve, va) + this.words[index++] + 1518500249u;
			vd = (vd << 30) | (vd >> 2);
			va += ((vb << 5) | (vb >> 27)) + Sha1Digest.Choose(vc, vd, ve) + this.words[index++] + 1518500249u;
			vc = (vc << 30) | (vc >> 2);
		}

		for (int round = 0; round < 4; round++) {
			ve += ((va << 5) | (va >> 27)) + Sha1Digest.Parity(vb, vc, vd) + this.words[index++] + 1859775393u;
			vb = (vb << 30) | (vb >> 2);
			vd += ((ve << 5) | (ve >> 27)) + Sha1Digest.Parity(va, vb, vc) + this.words[index++] + 1859775393u;
			va = (va << 30) | (va >> 2);
			vc += ((vd << 5) | (vd >> 27)) + Sha1Digest.Parity(ve, va, vb) + this.words[index++] + 1859775393u;
			ve = (ve << 30) | (ve >> 2);
			vb += ((vc << 5) | (vc >> 27)) + Sha1Digest.Parity(vd, ve, va) + this.words[index++] + 1859775393u;
			vd = (vd << 30) | (vd >> 2);
			va += ((vb << 5) | (vb >> 27)) + Sha1Digest.Parity(vc, vd, ve) + this.words[index++] + 1859775393u;
			vc = (vc << 30) | (vc >> 2);
		}

		for (int round = 0; round < 4; round++) {
			ve += ((va << 5) | (va >> 27)) + Sha1Digest.Majority(vb, vc, vd) + this.words[index++] + 2400959708u;
			vb = (vb << 30) | (vb >> 2);
			vd += ((ve << 5) | (ve >> 27)) + Sha1Digest.Majority(va, vb, vc) + this.words[index++] + 2400959708u;
			va = (va << 30) | (va >> 2);
			vc += ((vd << 5) | (vd >> 27)) + Sha1Digest.Majority(ve, va, vb) + this.words[index++] + 2400959708u;
			ve = (ve << 30) | (ve >> 2);
			vb += ((vc << 5) | (vc >> 27)) + Sha1Digest.Majority(vd, ve, va) + this.words[index++] + 2400959708u;
			vd = (vd << 30) | (vd >> 2);
			va += ((vb << 5) | (vb >> 27)) + Sha1Digest.Majority(vc, vd, ve) + this.words[index++] + 2400959708u;
			vc = (vc << 30) | (vc >> 2);
		}

		for (int round = 0; round < 4; round++) {
			ve += ((va << 5) | (va >> 27)) + Sha1Digest.Parity(vb, vc, vd) + this.words[index++] + 3395469782u;
			vb = (vb << 30) | (vb >> 2);
			vd += ((ve << 5) | (ve >> 27)) + Sha1Digest.Parity(va, vb, vc) + this.words[index++] + 3395469782u;
			va = (va << 30) | (va >> 2);
			vc += ((vd << 5) | (vd >> 27)) + Sha1Digest.Parity(ve, va, vb) + this.words[index++] + 3395469782u;
			ve = (ve << 30) | (ve >> 2);
			vb += ((vc << 5) | (vc >> 27)) + Sha1Digest.Parity(vd, ve, va) + this.words[index++] + 3395469782u;
			vd = (vd << 30) | (vd >> 2);
			va += ((vb << 5) | (vb >> 27)) + Sha1Digest.Parity(vc, vd, ve) + this.words[index++] + 3395469782u;
			vc = (vc << 30) | (vc >> 2);
		}

		// Adds the working variables into the chaining values, modulo 2^32 through uint
		// wraparound.
		this.h1 += va;
		this.h2 += vb;
		this.h3 += vc;
		this.h4 += vd;
		this.h5 += ve;
		this.wordOffset = 0;
		// Only the first 16 words need clearing, because words 16 to 79 are rewritten by the next
		// expansion. The zeros matter when padding leaves words unset.
		Array.Clear(this.words, 0, 16);
	}

	private static void WriteUInt32BigEndian(uint word, byte[] outBytes, int outOff) {
		outBytes[outOff] = (byte)(word >> 24);
		outBytes[outOff + 1] = (byte)(word >> 16);
		outBytes[outOff + 2] = (byte)(word >> 8);
		outBytes[outOff + 3] = (byte)word;
	}

	private static uint ReadUInt32BigEndian(byte[] inBytes, int inOff) {
		return ((uint)inBytes[inOff] << 24) | ((uint)inBytes[inOff + 1] << 16) | ((uint)inBytes[inOff + 2] << 8) | inBytes[inOff + 3];
	}

	/// <summary>
	/// The copy shares no arrays with this instance, so both can continue independently.
	/// </summary>
	public Sha1Digest Clone() {
		return new Sha1Digest(this);
	}

	/// <summary>
	/// Overwrites this digest's entire state, including its buffered bytes, with that of another
	/// digest.
	/// </summary>
	public void LoadState(Sha1Digest other) {
		this.CopyFrom(other);
	}
}
