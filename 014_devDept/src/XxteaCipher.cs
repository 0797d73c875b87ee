/*
 * Encrypts a byte range in place with XXTEA, using the bytes of tgtArray as the key.
 * TransformInPlace checks its arguments, unpacks data and key into little-endian uint words, runs
 * Encipher over the words and packs the result back into the same range.
 */
using System;

internal static class XxteaCipher
{
	private static uint Mix(uint y, uint z, uint sum, int index, uint e, uint[] k)
	{
		return ((z >> 5 ^ y << 2) + (y >> 3 ^ z << 4)) ^ ((sum ^ y) + (k[(index & 3) ^ e] ^ z));
	}

	public static void TransformInPlace(byte[] srcArray, int srcOffset, int count, byte[] tgtArray)
	{
		if (srcArray.Length == 0 || srcArray.Length == 0)
			return;

		// Data must be at least 8 bytes, a multiple of 4 and inside the array, because the cipher
		// needs at least two words.
		if (srcOffset + count > srcArray.Length || count % 4 != 0 || count < 8)
			throw new ArgumentException(StringTable.Lookup(1542152763));
		// The key may be up to 16 bytes; key words not supplied stay zero. For example, an 8-byte
		// key fills key[0] and key[1] only.
		if (tgtArray == null || tgtArray.Length > 16)
			throw new ArgumentNullException(StringTable.Lookup(1542152758));

		var srcInt = new uint[count / 4];
		ToUInt32Array(srcArray, srcOffset, count, srcInt, 0);

		var key = new uint[4];
		ToUInt32Array(tgtArray, 0, tgtArray.Length, key, 0);

		Encipher(srcInt, key);

		ToByteArray(srcInt, 0, srcInt.Length, srcArray, srcOffset);
	}

	private static void Encipher(uint[] v, uint[] k)
	{
		var count = v.Length - 1;
		if (count < 1)
			return;

		uint sum = 0;
		uint z = v[count], e, d;

		const uint delta = 2654435769; // key schedule constant
		// The round count is 6 + 52/n for n words, so 2 words get 32 rounds and 4 words get 19.
		int q = 6 + 52 / (count + 1);
		while (0 < q--)
		{
			sum += delta;
			// Together with the low two bits of the position inside Mix, e picks the key word used
			// at each step.
			e = sum >> 2 & 3;

			int p;
			for (p = 0; p < count; p++)
			{ /* inner loop */
				// Each word is updated from its right neighbour y and the just-updated left
				// neighbour z; the last word wraps round to use v[0].
				var y = v[p + 1];
				uint z2_1;
				v[p] = z2_1 = v[p] + (d = Mix(y, z, sum, p, e, k));
				z = z2_1;
			}

			var y2 = v[0];
			uint z2_2;
			v[p] = z2_2 = v[p] + (d = Mix(y2, z, sum, p, e, k));
			z = z2_2;
		}
		/* basic cycle end */
	}

	private static uint[] ToUInt32Array(byte[] inBytes, int offset, int count, uint[] outUInts, int uintOffset)
	{
		if(offset + count > inBytes.Length)
			throw new ArgumentException();

		var ctUInts = count / 4;
		if (uintOffset + ctUInts > outUInts.Length)
			throw new ArgumentException();

		var end = offset + count;
		for (var i = offset; i < end; i += 4)
		{
			// Little-endian: the bytes 01 02 03 04 become 0x04030201.
			outUInts[uintOffset + (i - offset) / 4] 
				= (uint) inBytes[i] 
				| ((uint) inBytes[i + 1] << 8) 
				| ((uint) inBytes[i + 2] << 16) 
				| ((uint) inBytes[i + 3] << 24);
		}

		return outUInts;
	}

	private static void ToByteArray(uint[] uints, int uintOffset, int count, byte[] bytes, int offset)
	{
		if (uintOffset + count > uints.Length)
			throw new ArgumentException();

		var byteCount = count * 4;
		if (offset + byteCount > bytes.Length)
			throw new ArgumentException();

		var end = offset + byteCount;
		for (var i = offset; i < end; i += 4)
		{
			var currentByte /* current number to write. */ 
				= uints[(i - offset) / 4 + uintOffset];

			bytes[i] = (byte) currentByte;
			bytes[i + 1] = (byte) (currentByte >> 8);
			bytes[i + 2] = (byte) (currentByte >> 16);
			bytes[i + 3] = (byte) (currentByte >> 24);
		}
	}
}
