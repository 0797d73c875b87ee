/*
 * Declares bindings to the Windows CNG key storage functions in ncrypt.dll, plus handle wrappers
 * that free provider and key objects through NCryptFreeObject. A caller opens a storage provider,
 * imports a key blob into it to get a key handle, then encrypts with that key. Each native call
 * returns a status code that ThrowIfFailed turns into an exception.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNativeMethods
{
	[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
	public static extern uint NCryptFreeObject(IntPtr handle);

	/// <summary>
	/// resultSize receives the number of bytes the call reports as produced.
	/// </summary>
	[DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
	public static extern uint NCryptEncrypt(NCryptNativeMethods.SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey(NCryptNativeMethods.SafeProviderHandle provider, IntPtr importKey, [MarshalAs(UnmanagedType.LPWStr)] string blobType, IntPtr parameterList, out NCryptNativeMethods.SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out NCryptNativeMethods.SafeProviderHandle provider, [MarshalAs(UnmanagedType.LPWStr)] string providerName, uint flags);

	/// <summary>
	/// Any nonzero status counts as failure, and the exception message is the raw status written in
	/// decimal.
	/// </summary>
	public static void ThrowIfFailed(uint status)
	{
		if (status != 0U)
		{
			uint num = status;
			throw new InvalidOperationException(num.ToString());
		}
	}

	[SecurityCritical]
	public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeKeyHandle() : base(true)
		{
		}

		/// <summary>
		/// Overrides the base check so that only zero is invalid. A value of -1 therefore counts as
		/// a live handle and is passed to NCryptFreeObject on release.
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				return this.handle == IntPtr.Zero;
			}
		}

		/// <summary>
		/// Reports success only when NCryptFreeObject returns a zero status.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			return NCryptNativeMethods.NCryptFreeObject(this.handle) == 0U;
		}
	}

	[SecurityCritical]
	public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeProviderHandle() : base(true)
		{
		}

		public override bool IsInvalid
		{
			get
			{
				return this.handle == IntPtr.Zero;
			}
		}

		protected override bool ReleaseHandle()
		{
			return NCryptNativeMethods.NCryptFreeObject(this.handle) == 0U;
		}
	}

	/// <summary>
	/// Field order matters for the layout: a magic value, the key length in bits, then the sizes of
	/// the public exponent, modulus and two primes.
	/// </summary>
	public struct RsaKeyBlobHeader
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public uint Magic;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int BitLength;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int PublicExponentSize;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int ModulusSize;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Prime1Size;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Prime2Size;
	}
}
