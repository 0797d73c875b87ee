/*
 * Computes an HMAC over Sha1Digest. SetKey prepares keyed inner and outer digest states, Update
 * feeds message bytes, and FinalizeHash completes one tag and rewinds to the keyed inner state for
 * the next message. SetKey must come before Update.
 */
using System;

internal sealed class HmacContext
{
	private readonly Sha1Digest digest = new Sha1Digest();

	private readonly int hashSize;

	private readonly int blockSize;

	private Sha1Digest innerState;

	private Sha1Digest outerState;

	private readonly byte[] innerPad;

	private readonly byte[] outerPad;

	public HmacContext()
	{
		hashSize = digest.GetHashSize();
		blockSize = digest.GetBlockSize();
		innerPad = new byte[blockSize];
		// The extra hashSize bytes at the end hold the inner hash during FinalizeHash.
		outerPad = new byte[blockSize + hashSize];
	}

	public void SetKey(byte[] key)
	{
		digest.Reset();
		int length = key.Length;
		// A key longer than one block is hashed first, leaving hashSize key bytes in innerPad.
		if (length > blockSize)
		{
			digest.Update(key, 0, length);
			digest.ComputeFinalHash(innerPad, 0);
			length = hashSize;
		}
		else
		{
			Array.Copy(key, 0, innerPad, 0, length);
		}
		Array.Clear(innerPad, length, blockSize - length);
		Array.Copy(innerPad, 0, outerPad, 0, blockSize);
		// 54 and 92 are the HMAC ipad and opad bytes, 0x36 and 0x5C.
		XorPad(innerPad, blockSize, 54);
		XorPad(outerPad, blockSize, 92);
		outerState = digest.Clone();
		outerState.Update(outerPad, 0, blockSize);
		digest.Update(innerPad, 0, innerPad.Length);
		innerState = digest.Clone();
	}

	public int GetOutputSize()
	{
		return hashSize;
	}

	public void Update(byte[] input, int offset, int length)
	{
		digest.Update(input, offset, length);
	}

	public int FinalizeHash(byte[] output, int offset)
	{
		digest.ComputeFinalHash(outerPad, blockSize);
		digest.LoadState(outerState);
		digest.Update(outerPad, blockSize, digest.GetHashSize());
		int result = digest.ComputeFinalHash(output, offset);
		Array.Clear(outerPad, blockSize, hashSize);
		digest.LoadState(innerState);
		return result;
	}

	private static void XorPad(byte[] pad, int length, byte mask)
	{
		for (int i = 0; i < length; i++)
		{
			pad[i] ^= mask;
		}
	}
}
