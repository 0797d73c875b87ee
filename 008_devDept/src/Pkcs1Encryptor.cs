/*
 * Delegates to a BlockLayout initialized with the direction flag and the SessionBinding. Block
 * sizes are taken from the layout's minimum and maximum sizes once, at construction. Each
 * TransformBlock builds a BigNumber from the input slice, applies the parameters, writes the
 * padded result to the output and returns the count that WritePadded reports.
 */
using System.Security.Cryptography;

internal sealed class Pkcs1Encryptor : AsymmetricCipherBase {
	private BlockLayout layout;
	private readonly int inputBlockSize;
	private readonly int outputBlockSize;

	public Pkcs1Encryptor(bool forEncryption, SessionBinding parameters) {
		this.layout = new BlockLayout();
		this.layout.Initialize(forEncryption, parameters);
		this.inputBlockSize = this.layout.GetMinimumSize();
		this.outputBlockSize = this.layout.GetMaximumSize();
	}

	public int InputBlockSize() {
		return this.inputBlockSize;
	}

	public int OutputBlockSize() {
		return this.outputBlockSize;
	}

	public int TransformBlock(byte[] input, int inOff, int length, byte[] output, int outOff, RandomNumberGenerator random) {
		BigNumber buffer = this.layout.CreateBuffer(input, inOff, length);
		BigNumber result = this.layout.ApplyParameters(buffer);
		return this.layout.WritePadded(result, output, outOff);
	}
}
