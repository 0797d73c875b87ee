/*
 * Declares P/Invoke entry points into the Windows CNG library ncrypt.dll for opening a storage
 * provider, importing a key blob into it and encrypting with the resulting key. Each call returns
 * a uint status where 0 is success, and ThrowIfFailed turns any other status into an exception.
 * The provider handle from NCryptOpenStorageProvider is passed to NCryptImportKey, whose key
 * handle is then passed to NCryptEncrypt. Both handle types release their native object through
 * NCryptFreeObject when disposed or finalized.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(nint handle);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputSize, nint paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle provider, nint importKey, string blobType, nint parameterList, out SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle provider, string providerName, uint flags);

    /// <summary>
    /// The exception message is just the status in decimal; for example, a status of 5 gives "5".
    /// </summary>
    public static void ThrowIfFailed(uint status)
    {
        if (status != 0u)
        {
            throw new InvalidOperationException(status.ToString());
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, narrowing the base class rule that also rejects -1.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Returns true only when NCryptFreeObject reports 0; false tells the runtime the release
        /// failed.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0u;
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
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Same release rule as the provider handle: success only on a zero status.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0u;
        }
    }

    /// <summary>
    /// Six 4-byte fields laid out in declaration order, since C# structs default to sequential
    /// layout.
    /// </summary>
    public struct KeyBlobHeader
    {
        public uint Version;
        public int ByteLength;
        public int Alignment;
        public int Offset;
        public int Capacity;
        public int Reserved;
    }
}
