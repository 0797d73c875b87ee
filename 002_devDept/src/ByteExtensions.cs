/*
 * Helpers that read a big-endian integer from leading bytes and copy dictionary entries,
 * overwriting existing keys.
 */
using System.Collections.Generic;

internal static class ByteExtensions
{
	public static int ReadBigEndian(this IReadOnlyList<byte> A_0, int A_1)
	{
		int num = 0;
		for (int i = 0; i < A_1; i++)
		{
			// For example, bytes {0x01, 0x02} with a count of 2 give 258.
			num <<= 8;
			num |= A_0[i] & 0xFF;
		}
		return num;
	}

	public static void CopyFrom<TKey, TValue>(this Dictionary<TKey, TValue> A_0, IReadOnlyDictionary<TKey, TValue> A_1)
	{
		foreach (KeyValuePair<TKey, TValue> item in A_1)
		{
			A_0[item.Key] = item.Value;
		}
	}
}
