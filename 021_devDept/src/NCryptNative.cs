/*
 * Declares P/Invoke entry points into the Windows CNG library ncrypt.dll, together with
 * safe-handle wrappers for providers and keys. From the signatures, a caller opens a storage
 * provider, imports a key blob through that provider to get a KeyHandle, and passes that handle to
 * NCryptEncrypt. Each call returns a status that ThrowOnError turns into an exception. Both handle
 * types free their native object through NCryptFreeObject when released.
 */
using System;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
	[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
	public static extern uint NCryptFreeObject(IntPtr handle);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
	public static extern uint NCryptEncrypt(NCryptNative.KeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey(NCryptNative.StorageProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out NCryptNative.KeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out NCryptNative.StorageProviderHandle provider, string providerName, uint flags);

	/// <summary>
	/// Zero means success. Any other status throws InvalidOperationException whose message is the
	/// status as unsigned decimal text.
	/// </summary>
	public static void ThrowOnError(uint status)
	{
		if (status != 0U)
		{
			uint code = status;
			throw new InvalidOperationException(code.ToString());
		}
	}

	[SecurityCritical]
	public sealed class StorageProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public StorageProviderHandle() : base(true)
		{
		}

		/// <summary>
		/// Only a zero handle counts as invalid here, unlike the base class, which also rejects −1.
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				return base.handle == IntPtr.Zero;
			}
		}

		/// <summary>
		/// Returns true only when NCryptFreeObject reports status 0.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			return NCryptNative.NCryptFreeObject(base.handle) == 0U;
		}
	}

	[SecurityCritical]
	public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public KeyHandle() : base(true)
		{
		}

		public override bool IsInvalid
		{
			get
			{
				return base.handle == IntPtr.Zero;
			}
		}

		protected override bool ReleaseHandle()
		{
			return NCryptNative.NCryptFreeObject(base.handle) == 0U;
		}
	}

	/// <summary>
	/// The fields keep their declaration order, because a C# struct is laid out sequentially by
	/// default.
	/// </summary>
	public struct KeyBlobHeader
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public uint magic;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int size;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int flags;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int reserved;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int count;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int offset;
	}
}
