/*
 * Wraps a native cipher keyed from a SessionBinding. The constructor derives block sizes from the
 * primary handle's bit length and lets bg.dmt fill keyHandle. It then builds a blob of a marshaled
 * bg.bh header followed by handle bytes and passes it to bg.dms, which fills cipherHandle. Callers
 * use TryCreate, which returns null instead of throwing. DecryptBlock works one block at a time
 * through reusable buffers.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

internal sealed class KeyedCipher : AsymmetricCipherBase, IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected bg.bj keyHandle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected bg.bi cipherHandle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	protected int blockSize;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int minimumSize;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int maximumSize;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private byte[] inputBuffer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private byte[] outputBuffer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool buffersReady;

	/// <summary>
	/// Shared by all instances. Once false it stays false, so later TryCreate calls return null at
	/// once.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static bool isAvailable = true;

	/// <summary>
	/// Protected, so instances come from TryCreate, whose catch turns any exception here into a
	/// null result.
	/// </summary>
	protected KeyedCipher(bool forEncryption, SessionBinding binding)
	{
		if (binding == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984721497));
		}
		int bitLength = binding.GetPrimaryHandle().dhj();
		blockSize = ComputeBlockSize(bitLength);
		SetMinimumSize(ComputeMinimumSize(bitLength, forEncryption));
		SetMaximumSize(ComputeMaximumSize(bitLength, forEncryption));
		bg.dmp(bg.dmt(out keyHandle, ResourceStrings.GetString(984721480), 0u));
		byte[] keyBlob = BuildKeyBlobWithName(binding, out var blobType);
		bg.dmp(bg.dms(keyHandle, IntPtr.Zero, blobType, IntPtr.Zero, out cipherHandle, keyBlob, keyBlob.Length, 64u));
	}

	public static KeyedCipher TryCreate(bool forEncryption, SessionBinding binding)
	{
		if (!isAvailable)
		{
			return null;
		}
		if (!PlatformSupport.IsSessionSupported())
		{
			isAvailable = false;
			return null;
		}
		KeyedCipher cipher = null;
		try
		{
			cipher = new KeyedCipher(forEncryption, binding);
		}
		catch
		{
			cipher?.Dispose();
			isAvailable = false;
			return null;
		}
		return cipher;
	}

	[SpecialName]
	public int GetMinimumSize()
	{
		return minimumSize;
	}

	private void SetMinimumSize(int size)
	{
		minimumSize = size;
	}

	[SpecialName]
	public int GetMaximumSize()
	{
		return maximumSize;
	}

	private void SetMaximumSize(int size)
	{
		maximumSize = size;
	}

	private static int ComputeMinimumSize(int bitLength, bool forEncryption)
	{
		if (!forEncryption)
		{
			return (bitLength + 7) / 8;
		}
		return (bitLength - 1) / 8;
	}

	private static int ComputeMaximumSize(int bitLength, bool forEncryption)
	{
		if (!forEncryption)
		{
			return (bitLength - 1) / 8;
		}
		return (bitLength + 7) / 8;
	}

	/// <summary>
	/// Rounds the bit count up to whole bytes: 2048 and 2047 bits give 256, and 2049 bits give 257.
	/// </summary>
	private static int ComputeBlockSize(int bitLength)
	{
		return (bitLength + 7) / 8;
	}

	/// <summary>
	/// The buffers are made once, sized to blockSize, and reused by every later call, so concurrent
	/// calls on one instance share them.
	/// </summary>
	private void EnsureBuffers()
	{
		if (!buffersReady)
		{
			inputBuffer = new byte[blockSize];
			outputBuffer = new byte[blockSize];
			buffersReady = true;
		}
	}

	public int DecryptBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
	{
		EnsureBuffers();
		byte[] array = inputBuffer;
		// Short input is right-aligned in the block behind leading zeros: with blockSize 256 and
		// 250 input bytes, six zeros come first.
		int padding = array.Length - inputCount;
		if (padding > 0)
		{
			Array.Clear(array, 0, padding);
		}
		Buffer.BlockCopy(input, inputOffset, array, padding, inputCount);
		bg.dmp(bg.dmr(cipherHandle, array, array.Length, IntPtr.Zero, outputBuffer, blockSize, out var paddedOutputLength, 1));
		// Only the last GetMaximumSize() bytes of the result are returned, which is 255 for a
		// 2048-bit decryptor.
		int resultLength = GetMaximumSize();
		int sourceOffset = paddedOutputLength - resultLength;
		Buffer.BlockCopy(outputBuffer, sourceOffset, output, outputOffset, resultLength);
		return resultLength;
	}

	protected byte[] BuildKeyBlobWithName(SessionBinding binding, out string blobType)
	{
		blobType = ResourceStrings.GetString(984721438);
		return BuildKeyBlob(binding);
	}

	protected static byte[] BuildKeyBlob(SessionBinding binding)
	{
		// The blob is the header, then the secondary handle's bytes, then the primary's, so the
		// array length adds both dig() sizes to the header size.
		int headerSize = Marshal.SizeOf(typeof(bg.bh));
		byte[] array = new byte[headerSize + binding.GetSecondaryHandle().dig() + binding.GetPrimaryHandle().dig()];
		bg.bh structure = default(bg.bh);
		structure.dmu = 826364754u;
		structure.dmv = binding.GetPrimaryHandle().dhj();
		structure.dmw = binding.GetSecondaryHandle().dig();
		structure.dmx = binding.GetPrimaryHandle().dig();
		WriteStructure(structure, array, 0);
		int offset = headerSize;
		offset += binding.GetSecondaryHandle().dih(array, offset);
		offset += binding.GetPrimaryHandle().dih(array, offset);
		return array;
	}

	protected static void WriteStructure(bg.bh header, byte[] target, int offset)
	{
		int size = Marshal.SizeOf(header);
		if (offset + size > target.Length)
		{
			throw new ArgumentException(ResourceStrings.GetString(984721418));
		}
		// The empty try puts the marshaling in a finally block, which a thread abort on .NET
		// Framework cannot cut short between AllocHGlobal and FreeHGlobal.
		try
		{
		}
		finally
		{
			IntPtr intPtr = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(header, intPtr, fDeleteOld: false);
			Marshal.Copy(intPtr, target, offset, size);
			Marshal.DestroyStructure(intPtr, typeof(bg.bh));
			Marshal.FreeHGlobal(intPtr);
		}
	}

	/// <summary>
	/// Each handle is nulled after disposal, so calling Dispose again does nothing.
	/// </summary>
	public void Dispose()
	{
		if (keyHandle != null)
		{
			keyHandle.Dispose();
			keyHandle = null;
		}
		if (cipherHandle != null)
		{
			cipherHandle.Dispose();
			cipherHandle = null;
		}
	}
}
