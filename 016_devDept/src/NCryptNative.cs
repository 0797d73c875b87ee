/*
 * Wraps ncrypt.dll so managed code can open a key storage provider, import a key from a byte blob
 * and encrypt with it. The provider handle from NCryptOpenStorageProvider is passed to
 * NCryptImportKey, and the key handle that call returns is passed to NCryptEncrypt. Both handle
 * types free themselves through NCryptFreeObject. Each import returns a status code that
 * CheckResult turns into an exception.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// The imports report failure only through their returned status, since SetLastError is false, so
/// each result has to reach CheckResult for errors to surface.
/// </summary>
internal static class NCryptNative
{
    /// <summary>
    /// Calls ncrypt.dll's NCryptOpenStorageProvider.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode, SetLastError = false)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle provider, string providerName, uint flags);

    /// <summary>
    /// Calls ncrypt.dll's NCryptImportKey.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode, SetLastError = false)]
    public static extern uint NCryptImportKey(SafeProviderHandle provider,
                                              nint importKey,
                                              string blobType,
                                              nint parameterList,
                                              out SafeKeyHandle key,
                                              [MarshalAs(UnmanagedType.LPArray)] byte[] data,
                                              int dataLength,
                                              uint flags);

    /// <summary>
    /// Calls ncrypt.dll's NCryptEncrypt.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt", SetLastError = false)]
    public static extern uint NCryptEncrypt(SafeKeyHandle key,
                                            [MarshalAs(UnmanagedType.LPArray)] byte[] input,
                                            int inputLength,
                                            nint paddingInfo,
                                            [MarshalAs(UnmanagedType.LPArray)] byte[] output,
                                            int outputLength,
                                            out int resultLength,
                                            int flags);

    /// <summary>
    /// Calls ncrypt.dll's NCryptFreeObject.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", SetLastError = false)]
    public static extern uint NCryptFreeObject(nint handle);

    /// <summary>
    /// Throws an exception based on the given error code.
    /// </summary>
    public static void CheckResult(uint status)
    {
        // Zero is success. Any other status throws, with its decimal text as the message, so a
        // status of 5 gives "5".
        if (status != 0)
        {
            uint num = status;
            throw new InvalidOperationException(num.ToString());
        }
    }

    [SecurityCritical]
	public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Passing ownsHandle true makes disposal or finalization call ReleaseHandle.
		/// </summary>
		public SafeKeyHandle()
			: base(ownsHandle: true)
		{
		}

		/// <summary>
		/// Only zero counts as invalid here, replacing the base rule that also rejects minus one,
		/// so a handle of minus one would still be released.
		/// </summary>
		public override bool IsInvalid => handle == IntPtr.Zero;

		protected override bool ReleaseHandle()
		{
			// Release counts as successful only when NCryptFreeObject returns a zero status.
			return NCryptFreeObject(handle) == 0;
		}
	}

	[SecurityCritical]
	public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Built the same way as SafeKeyHandle, with the same zero-only validity rule and the same
		/// release through NCryptFreeObject.
		/// </summary>
		public SafeProviderHandle()
			: base(ownsHandle: true)
		{
		}

		public override bool IsInvalid => handle == IntPtr.Zero;

		protected override bool ReleaseHandle()
		{
			return NCryptFreeObject(handle) == 0;
		}
	}

	/// <summary>
	/// A C# struct is laid out sequentially by default, so this field order fixes the header's byte
	/// layout.
	/// </summary>
	public struct RsaKeyBlob
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public uint Magic;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int BitLength;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int PublicExponentLength;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int ModulusLength;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Prime1Length;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Prime2Length;
    }
}
