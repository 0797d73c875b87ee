/*
 * Declares managed bindings to the Windows CNG key storage functions in ncrypt.dll. A caller opens
 * a storage provider, imports a key blob into it and encrypts with the resulting key handle.
 * Provider and key handles both close through NCryptFreeObject, and ThrowOnNCryptError turns a
 * nonzero status into an exception.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

static class NCryptNative
{
    /// <summary>
    /// Sequential fields in the order of the CNG RSA key blob header; each size is a byte count of
    /// a value that follows the header in the blob.
    /// </summary>
    public struct RsaKeyBlob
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
        public int PrimeOneSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int PrimeTwoSize;
    }

    [SecurityCritical]
    public sealed class SafeNCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only a zero handle counts as invalid here, so a handle of minus one would still be
        /// released.
        /// </summary>
        public override bool IsInvalid => base.handle == IntPtr.Zero;

        /// <summary>
        /// Reports success only when NCryptFreeObject returns status zero.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(base.handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeNCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptProviderHandle()
            : base(true)
        {
        }

        public override bool IsInvalid => base.handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(base.handle) == 0;
        }
    }

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeNCryptProviderHandle phProvider, string pszProviderName, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeNCryptProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeNCryptKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    /// <summary>
    /// Sizes are byte counts; pcbResult receives how many output bytes were produced or needed.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeNCryptKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// Any nonzero status throws; the message is the status as an unsigned decimal, so status 5
    /// gives "5".
    /// </summary>
    public static void ThrowOnNCryptError(uint status)
    {
        if (status != 0)
        {
            uint code = status;
            throw new InvalidOperationException(code.ToString());
        }
    }
}
