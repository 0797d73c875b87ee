/*
 * Holds three managed arrays and moves them to and from unmanaged memory. A header struct
 * describes that memory as three count and pointer pairs. CopyToNative allocates one HGlobal block
 * per non-empty array and copies the elements into it. CopyFromNative replaces all three arrays
 * with new ones sized from the header counts and fills them. FreeNative releases whatever blocks
 * the header points to. Header handles come from CopyToNative, so each header filled that way
 * should pass through FreeNative exactly once.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class NativeBuffers
{
    internal int FirstCount;
    internal IntPtr FirstPointer;
    internal int SecondCount;
    internal IntPtr SecondPointer;
    internal int ThirdCount;
    internal IntPtr ThirdPointer;

    private NativeFirstItem[] _firsts;
    private LogLevel[] _seconds;
    private NativeThirdItem[] _thirds;

    public NativeFirstItem[] GetFirsts() => _firsts;

    public void SetFirsts(NativeFirstItem[] value) => _firsts = value;

    public LogLevel[] GetSeconds() => _seconds;

    public void SetSeconds(LogLevel[] value) => _seconds = value;

    public NativeThirdItem[] GetThirds() => _thirds;

    public void SetThirds(NativeThirdItem[] value) => _thirds = value;

    /// <summary>
    /// Releases the header's three blocks but leaves the pointers non-zero. Freeing the same header
    /// again, or reading from it afterwards, touches released memory.
    /// </summary>
    internal void FreeNative(ref NativeBufferHeader header)
    {
        header.FreeHandles();
    }

    /// <summary>
    /// All three arrays are always replaced. A count of zero yields an empty array rather than
    /// null, and no read is made for it.
    /// </summary>
    internal void CopyFromNative(ref NativeBufferHeader header)
    {
        SetFirsts(new NativeFirstItem[header.FirstCount]);
        if (header.FirstCount > 0)
            StringMarshaller.ReadArray<NativeFirstItem>(header.FirstHandle, GetFirsts(), 0, header.FirstCount);

        SetSeconds(new LogLevel[header.SecondCount]);
        if (header.SecondCount > 0)
            StringMarshaller.ReadArray<LogLevel>(header.SecondHandle, GetSeconds(), 0, header.SecondCount);

        SetThirds(new NativeThirdItem[header.ThirdCount]);
        if (header.ThirdCount > 0)
            StringMarshaller.ReadArray<NativeThirdItem>(header.ThirdHandle, GetThirds(), 0, header.ThirdCount);
    }

    internal void CopyToNative(ref NativeBufferHeader header)
    {
        // A null array counts as zero elements. In that case nothing is allocated and the handle
        // keeps its prior value, so a freshly zeroed header stays at IntPtr.Zero and FreeHandles
        // skips it.
        header.FirstCount = GetFirsts() == null ? 0 : GetFirsts().Length;
        if (header.FirstCount > 0)
        {
            // The size is fixed at 4 bytes per element, so 3 items take 12 bytes. Each element
            // type written here must fit in 4 bytes for WriteArray to stay within the block.
            header.FirstHandle = Marshal.AllocHGlobal(4 * header.FirstCount);
            StringMarshaller.WriteArray<NativeFirstItem>(header.FirstHandle, GetFirsts(), 0, header.FirstCount);
        }

        header.SecondCount = GetSeconds() == null ? 0 : GetSeconds().Length;
        if (header.SecondCount > 0)
        {
            header.SecondHandle = Marshal.AllocHGlobal(4 * header.SecondCount);
            StringMarshaller.WriteArray<LogLevel>(header.SecondHandle, GetSeconds(), 0, header.SecondCount);
        }

        header.ThirdCount = GetThirds() == null ? 0 : GetThirds().Length;
        if (header.ThirdCount > 0)
        {
            header.ThirdHandle = Marshal.AllocHGlobal(4 * header.ThirdCount);
            StringMarshaller.WriteArray<NativeThirdItem>(header.ThirdHandle, GetThirds(), 0, header.ThirdCount);
        }
    }

    /// <summary>
    /// Counts and pointers alternate in declaration order. Methods take the header by ref so that
    /// their writes reach the caller's copy.
    /// </summary>
    internal struct NativeBufferHeader
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int FirstCount;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public IntPtr FirstHandle;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int SecondCount;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public IntPtr SecondHandle;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int ThirdCount;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public IntPtr ThirdHandle;

        /// <summary>
        /// Each handle is checked against IntPtr.Zero, so a header whose arrays were never
        /// allocated is passed over without error.
        /// </summary>
        internal void FreeHandles()
        {
            if (FirstHandle != IntPtr.Zero)
                Marshal.FreeHGlobal(FirstHandle);
            if (SecondHandle != IntPtr.Zero)
                Marshal.FreeHGlobal(SecondHandle);
            if (ThirdHandle != IntPtr.Zero)
                Marshal.FreeHGlobal(ThirdHandle);
        }
    }
}
