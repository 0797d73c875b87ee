/*
 * Declares bindings to the Windows CNG key storage functions in ncrypt.dll for opening a storage
 * provider, importing a key blob and encrypting, plus safe handle types that free provider and key
 * handles through NCryptFreeObject. A caller opens a provider, imports a key into that provider
 * handle, then encrypts with the returned key handle. Each native call returns a status code that
 * ThrowOnError can turn into an exception.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint FreeObject(IntPtr hObject);

    /// <summary>
    /// The byte counts are passed apart from the arrays, so cbInput and cbOutput must not exceed
    /// their arrays' lengths; pcbResult receives the count of bytes produced.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint Encrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint ImportKey(SafeProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr parameterList, out SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint OpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    /// <summary>
    /// Any nonzero status becomes an InvalidOperationException whose message is the status in
    /// decimal, so a status of 5 gives the message "5".
    /// </summary>
    public static void ThrowOnError(uint resultValue)
    {
        if (resultValue != 0)
        {
            uint error = resultValue;
            throw new InvalidOperationException(error.ToString());
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(ownsHandle: true) { }

        /// <summary>
        /// Only zero counts as invalid here, so a handle value of -1 is treated as valid.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        /// <summary>
        /// Release reports success only when NCryptFreeObject returns zero.
        /// </summary>
        protected override bool ReleaseHandle() => NCryptNative.FreeObject(handle) == 0;
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(ownsHandle: true) { }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle() => NCryptNative.FreeObject(handle) == 0;
    }

    public struct KeyBlobHeader
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint Magic;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int HeaderSize;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int KeyLength;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int BlockSize;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Flags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int DataLength;
    }
}
