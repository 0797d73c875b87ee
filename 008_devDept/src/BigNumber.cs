using System;
using System.Numerics;

/// <summary>
/// Non-negative big integer for the RSA arithmetic of the signature and stream checks, made from
/// big-endian magnitude bytes.
/// </summary>
internal sealed class BigNumber
{
	private readonly BigInteger value;

	private BigNumber(BigInteger value)
	{
		this.value = value;
	}

	/// <summary>
	/// sign is 1 (positive), 0 or -1; magnitude is big-endian.
	/// </summary>
	public BigNumber(int sign, byte[] magnitude) : this(sign, magnitude, 0, magnitude.Length)
	{
	}

	public BigNumber(int sign, byte[] data, int offset, int length)
	{
		// BigInteger reads little-endian two's complement, so the bytes are reversed and a zero
		// byte is appended to keep the value non-negative.
		byte[] little = new byte[length + 1];
		for (int i = 0; i < length; i++)
			little[i] = data[offset + length - 1 - i];
		value = new BigInteger(little) * Math.Sign(sign);
	}

	public static BigNumber ValueOf(ulong value)
	{
		return new BigNumber(new BigInteger(value));
	}

	public static BigNumber FromUInt64(ulong value)
	{
		return ValueOf(value);
	}

	public static BigNumber dij(ulong value)
	{
		return ValueOf(value);
	}

	/// <summary>
	/// Number of bytes of the unsigned big-endian magnitude.
	/// </summary>
	public int dig()
	{
		return ToUnsignedBigEndian().Length;
	}

	/// <summary>
	/// Writes the unsigned big-endian magnitude at offset; returns the number of bytes written.
	/// </summary>
	public int dih(byte[] target, int offset)
	{
		byte[] bytes = ToUnsignedBigEndian();
		Buffer.BlockCopy(bytes, 0, target, offset, bytes.Length);
		return bytes.Length;
	}

	/// <summary>
	/// This number to the power exponent, modulo modulus.
	/// </summary>
	public BigNumber dhq(BigNumber exponent, BigNumber modulus)
	{
		return new BigNumber(BigInteger.ModPow(value, exponent.value, modulus.value));
	}

	private byte[] ToUnsignedBigEndian()
	{
		byte[] little = BigInteger.Abs(value).ToByteArray();
		int length = little.Length;
		// Drop the sign byte BigInteger adds when the top bit is set, and any leading zeros.
		while (length > 1 && little[length - 1] == 0)
			length--;
		if (value.IsZero)
			return new byte[0];

		byte[] big = new byte[length];
		for (int i = 0; i < length; i++)
			big[i] = little[length - 1 - i];
		return big;
	}
}
