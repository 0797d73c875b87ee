/// <summary>
/// Derives block sizes from the bit length of a binding's primary handle and writes numbers into
/// fixed-width buffers. Initialize must run first because it stores the binding and sets both
/// sizes. For decryption, a 1024-bit handle gives a minimum of 128 and a maximum of 127; encryption
/// swaps the two.
/// </summary>
internal sealed class BlockLayout
{
	private SessionBinding parameters;

	private int bitLength;

	private int minimumSize;

	private int maximumSize;

	public void Initialize(bool forEncryption, SessionBinding binding)
	{
		parameters = binding;
		bitLength = parameters.GetPrimaryHandle().dhj();
		SetMinimumSize(ComputeMinimumSize(bitLength, forEncryption));
		SetMaximumSize(ComputeMaximumSize(bitLength, forEncryption));
	}

	public int GetMinimumSize()
	{
		return minimumSize;
	}

	private void SetMinimumSize(int size)
	{
		minimumSize = size;
	}

	public int GetMaximumSize()
	{
		return maximumSize;
	}

	private void SetMaximumSize(int size)
	{
		maximumSize = size;
	}

	private static int ComputeMinimumSize(int bits, bool forEncryption)
	{
		if (!forEncryption)
		{
			return (bits + 7) / 8;
		}
		return (bits - 1) / 8;
	}

	private static int ComputeMaximumSize(int bits, bool forEncryption)
	{
		if (!forEncryption)
		{
			return (bits - 1) / 8;
		}
		return (bits + 7) / 8;
	}

	public BigNumber CreateBuffer(byte[] data, int offset, int length)
	{
		return new BigNumber(1, data, offset, length);
	}

	/// <summary>
	/// Zero-fills the GetMaximumSize() - number.dig() leading bytes so that dih writes the number
	/// right-aligned, then reports the full maximum size as the count written.
	/// </summary>
	public int WritePadded(BigNumber number, byte[] target, int offset)
	{
		int count = GetMaximumSize() - number.dig();
		System.Array.Clear(target, offset, count);
		offset += count;
		number.dih(target, offset);
		return GetMaximumSize();
	}

	public BigNumber ApplyParameters(BigNumber number)
	{
		return number.dhq(parameters.GetSecondaryHandle(), parameters.GetPrimaryHandle());
	}
}
