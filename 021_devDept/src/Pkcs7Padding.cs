/*
 * Applies and removes PKCS#7 padding in place on a byte block. The class holds no state, so Reset
 * does nothing.
 */
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Windows;

internal sealed class Pkcs7Padding : IPadding
{
	public Pkcs7Padding()
	{
	}

	public void Reset()
	{
	}

	[SpecialName]
	public string GetAlgorithmName()
	{
		return StringResolver.Lookup(966132696);
	}

	/// <summary>
	/// Fills from offset to the end of the block with the pad length and returns that length. For
	/// example, a 16-byte block with offset 13 gets three bytes of 3. When offset equals the
	/// length, nothing is written and 0 is returned.
	/// </summary>
	public int Pad(byte[] block, int offset)
	{
		byte padValue = (byte)(block.Length - offset);
		while (offset < block.Length)
		{
			block[offset] = padValue;
			offset++;
		}
		return (int)padValue;
	}

	/// <summary>
	/// Checks that the last byte is between 1 and the block length and that that many trailing
	/// bytes all hold it. It returns the count and leaves the block unchanged.
	/// </summary>
	public int Unpad(byte[] block)
	{
		int padCount = block[block.Length - 1];
		if (padCount < 1 || padCount > block.Length)
		{
			throw new PaddingException(StringResolver.Lookup(966132692));
		}
		for (int i = 1; i <= padCount; i++)
		{
			if ((int)block[block.Length - i] != padCount)
			{
				throw new PaddingException(StringResolver.Lookup(966132692));
			}
		}
		return padCount;
	}
}
