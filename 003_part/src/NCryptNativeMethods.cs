/// <summary>
/// Declares the Windows CNG (ncrypt.dll) calls that open a key storage provider, import a key blob
/// into it and encrypt with the resulting key. A caller opens a provider into a SafeProviderHandle
/// and passes that handle to NCryptImportKey to get a SafeKeyHandle. It then hands the key handle
/// to NCryptEncrypt. Both handle types free their native object through NCryptFreeObject when
/// disposed or finalized. The calls return uint status codes, which ThrowIfFailed turns into
/// exceptions.
/// </summary>
internal static class NCryptNativeMethods
{
	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
	public static extern uint NCryptFreeObject(nint hObject);
	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
	public static extern uint NCryptEncrypt(NCryptNativeMethods.SafeKeyHandle hKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbInput, int cbInput, nint pPaddingInfo, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);
	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	public static extern uint NCryptImportKey(NCryptNativeMethods.SafeProviderHandle hProvider, nint hImportKey, string pszBlobType, nint pParameterList, out NCryptNativeMethods.SafeKeyHandle phKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);
	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out NCryptNativeMethods.SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);
	/// <summary>
	/// A status of zero means success and returns normally; any other status throws, with the code
	/// as an unsigned decimal string for the message.
	/// </summary>
	public static void ThrowIfFailed(uint a)
	{
        if (a != 0)
        {
            uint error = a;
            throw new System.InvalidOperationException(error.ToString());
        }
    }
	[System.Security.SecurityCritical]
	public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeProviderHandle() : base(ownsHandle: true)
		{
		}
		/// <summary>
		/// Narrows the base rule so that only zero counts as invalid, which means a handle value of
		/// -1 is treated as owned and freed.
		/// </summary>
		public override bool IsInvalid => handle == System.IntPtr.Zero;
		protected override bool ReleaseHandle()
		{
			// Reports a successful release to the runtime only when NCryptFreeObject returns
			// status zero.
			return NCryptNativeMethods.NCryptFreeObject(handle) == 0;
		}
	}
	[System.Security.SecurityCritical]
	public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeKeyHandle() : base(ownsHandle: true)
		{
		}
		public override bool IsInvalid => handle == System.IntPtr.Zero;
		protected override bool ReleaseHandle()
		{
			return NCryptNativeMethods.NCryptFreeObject(handle) == 0;
		}
	}
	public struct KeyBlobHeader
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public uint Version;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Length;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Offset;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Size;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Reserved;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public int Flags;
	}
}
