/*
 * Declares Windows ncrypt.dll bindings for opening a key storage provider, importing a key blob
 * into it, encrypting with that key, and freeing the handles. NCryptOpenStorageProvider yields the
 * provider handle that NCryptImportKey needs, and the key handle it returns is then passed to
 * NCryptEncrypt. Each call returns a uint status that ThrowIfFailed turns into an exception. Both
 * handle classes free their native object through NCryptFreeObject when released.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class _NCrypt
{
    /// <summary>
    /// Closes an open handle returned by any of the NCrypt functions.
    /// </summary>
    /// <remarks>
    /// https://learn.microsoft.com/en-us/windows/win32/api/ncrypt/nf-ncrypt-ncryptfreeobject
    /// Deletion (or rather, dereferencing) is automatic with SafeHandle.
    /// </remarks>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);
    /// <summary>
    /// The caller supplies pbOutput sized by cbOutput, and pcbResult receives the number of bytes
    /// the call reports.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int flags);
    /// <summary>
    /// CharSet.Unicode marshals pszBlobType and the provider name as UTF-16 strings for the
    /// wide-character ncrypt entry points.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeNCryptProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeNCryptProviderHandle hProvider, string pszProviderName, uint dwFlags);
    /// <summary>
    /// Any nonzero status throws, and the message is the status in decimal, so a status of 5 gives
    /// "5".
    /// </summary>
    public static void ThrowIfFailed(uint ntstatus)
    {
        if (ntstatus != 0)
        {
            uint status = ntstatus;
            throw new InvalidOperationException(status.ToString());
        }
    }
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true)
        {
        }
        public override bool IsInvalid
        {
            get
            {
                // Only zero counts as invalid here, so a handle value of -1 is treated as open and
                // will be passed to ReleaseHandle.
                return base.handle == IntPtr.Zero;
            }
        }
        protected override bool ReleaseHandle()
        {
            // Reports success only when NCryptFreeObject returns zero.
            return NCryptFreeObject(base.handle) == 0u;
        }
    }
    [SecurityCritical]
    public sealed class SafeNCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptProviderHandle() : base(true)
        {
        }
        public override bool IsInvalid
        {
            get
            {
                // Same rule as the key handle: only a zero handle is invalid.
                return base.handle == IntPtr.Zero;
            }
        }
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(base.handle) == 0u;
        }
    }
    /// <summary>
    /// A C# struct defaults to sequential layout, so the fields are marshalled to native code in
    /// the declared order.
    /// </summary>
    public struct BCRYPT_OAEP_PADDING_INFO
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint pszAlgId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int pbLabel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int cbLabel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int cbOAEPHash;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int cbSource;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int pSource;
    }
}
