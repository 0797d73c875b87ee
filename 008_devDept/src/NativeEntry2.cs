/*
 * Managed mirror of a native entry record: ReadFrom copies a NativeEntryData value field by field,
 * converting its header into a ProxyWrapper, and Release frees the header held by the native data.
 */
using System;
using System.Diagnostics;

internal struct NativeEntry2
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ProxyWrapper header;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int count;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceHandle kind;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr buffer;

    /// <summary>
    /// Frees only the data's header; the fields of this instance are left untouched.
    /// </summary>
    internal void Release( ref NativeEntryData data )
    {
        data.ReleaseHeader( );
    }

    internal void ReadFrom( ref NativeEntryData data )
    {
        // A new ProxyWrapper is created on each read, so the header is rebuilt from the data every
        // time.
        header = new ProxyWrapper();
        header.ReadFrom(ref data.header );
        count = data.count ;
        kind = data.kind ;
        buffer = data.buffer ;
    }

    internal struct NativeEntryData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ProxyWrapper.ProxyWrapperData header;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int count;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ResourceHandle kind;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr buffer;

        internal void ReleaseHeader( ) { header.Release(); }
    }
}
