/*
 * Removes block-type-2 padding after the wrapped Pkcs1Cipher has transformed a block. Block sizes
 * are read from the cipher once, in the constructor. Each TransformBlock writes into one reused
 * buffer, checks the type byte and the zero separator, and copies everything after the separator
 * to the caller's output. Dispose releases the cipher and clears the reference.
 */
using System;
using System.Security.Cryptography;

internal sealed class Pkcs1Decryptor : AsymmetricCipherBase, IDisposable {
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private Pkcs1Cipher cipher;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private byte[] blockBuffer;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly int inputBlockSize;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private readonly int outputBlockSize;

	public Pkcs1Decryptor(Pkcs1Cipher keyParameter) {
		if (keyParameter == null) {
			throw new ArgumentNullException();
		}

		// A cipher for which dfy() returns true is refused with NotSupportedException.
		if (keyParameter.dfy()) {
			throw new NotSupportedException();
		}

		this.cipher = keyParameter;
		this.blockBuffer = new byte[keyParameter.OutputBlockSize()];
		this.inputBlockSize = this.GetCipherInputBlockSize();
		this.outputBlockSize = this.GetMaxPlainLength();
	}

	private int GetCipherInputBlockSize() {
		return this.cipher.InputBlockSize();
	}

	private int GetMaxPlainLength() {
		// Ten bytes are reserved for the type byte, at least eight padding bytes and the zero
		// separator, so a 128-byte block yields at most 118 bytes.
		return this.cipher.OutputBlockSize() - 10;
	}

	public int InputBlockSize() {
		return this.inputBlockSize;
	}

	public int OutputBlockSize() {
		return this.outputBlockSize;
	}

	public int TransformBlock(byte[] input, int inOff, int length, byte[] output, int outOff, RandomNumberGenerator random) {
		return this.DecodeBlock(input, inOff, length, output, outOff, random);
	}

	private int DecodeBlock(byte[] input, int inOff, int length, byte[] output, int outOff, RandomNumberGenerator random) {
		int separatorIndex;
		int blockLength = this.cipher.OutputBlockSize();
		// Every call reuses blockBuffer, so calls on one instance must not overlap.
		byte[] block = this.blockBuffer;
		this.cipher.TransformBlock(input, inOff, length, block, 0, random);
		byte blockType = block[0];
		int resultLength;
		bool badType = blockType != 2;
		// FindSeparator returns -1 when no zero byte follows the type byte, and the increment
		// turns that into 0, which fails the check. A separator at index 9 gives 10, the smallest
		// accepted start, which requires bytes 1 to 8 to be non-zero padding.
		separatorIndex = Pkcs1Decryptor.FindSeparator(blockType, block, 0, blockLength);
		separatorIndex++;
		if (badType || separatorIndex < 10) {
			throw new InvalidOperationException(ResourceStrings.GetString(984721471));
		}
		resultLength = blockLength - separatorIndex;
		// The result is everything after the separator: a 128-byte block with its zero at index 20
		// copies 107 bytes.
		Buffer.BlockCopy(block, separatorIndex, output, outOff, resultLength);
		return resultLength;
	}

	private static int FindSeparator(byte blockType, byte[] block, int start, int length) {
		for (int i = start + 1; i != start + length; i++) {
			if (block[i] == 0) {
				return i;
			}
		}

		return -1;
	}

	public void Dispose() {
		if (this.cipher != null) {
			this.cipher.Dispose();
			this.cipher = null;
		}
	}
}
