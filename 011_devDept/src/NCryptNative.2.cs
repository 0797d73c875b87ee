/*
 * Wraps the Windows CNG key storage functions in ncrypt.dll for opening a provider, importing a
 * key blob and encrypting with it. Native calls return a status code that ThrowIfError turns into
 * an exception. The provider handle from NCryptOpenStorageProvider is needed to call
 * NCryptImportKey, whose key handle then feeds NCryptEncrypt. Both handle classes close their
 * native object through NCryptFreeObject.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", CharSet = CharSet.None, ExactSpelling = false)]
    public static extern uint NCryptFreeObject(nint hObject);

    [DllImport("ncrypt.dll", CharSet = CharSet.None, ExactSpelling = false)]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, nint pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, ExactSpelling = false)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, nint hImportKey, string pszBlobType, nint pParameterList, out SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, ExactSpelling = false)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    public struct BufferInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint Flags;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Length;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Offset;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Capacity;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Padding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Reserved;
    }

    /// <summary>
    /// Any nonzero status becomes an InvalidOperationException whose message is the status in
    /// decimal, so the caller sees the number and not a description.
    /// </summary>
    public static void ThrowIfError(uint ret)
    {
        if (ret != 0L)
        {
            uint ret2 = ret;
            throw new InvalidOperationException(ret2.ToString());
        }
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(ownsHandle: true)
        { }

        /// <summary>
        /// Only a zero handle counts as invalid here, so a value of -1 is treated as a live handle
        /// and will be freed.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reports success to the runtime only when NCryptFreeObject returns zero.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(ownsHandle: true)
        { }

        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }
}
