/*
 * Computes an Adler-32 checksum by folding each byte into two running sums, each kept modulo
 * 65521.
 */
using System.Collections.Generic;


internal static class Adler32Checksum
{

	public static int ComputeAdler32(IEnumerable<byte> data)
	{
		int low = 1;
		int high = 0;
		foreach (byte b in data)
		{
			low = (low + (int)b) % 65521;
			high = (low + high) % 65521;
		}
		// The high sum goes in the upper 16 bits and the low sum in the lower 16; empty input
		// returns 1.
		return high * 65536 + low;
	}
}
