/*
 * SharpDX COM wrapper over a native pointer. The explicit conversion maps IntPtr.Zero to null, and
 * ReadInt32 forwards to ReadInt32Core.
 */
using System;
using System.Runtime.InteropServices;

#nullable enable

[Guid("10EC4D5B-975A-4689-B9E4-D0AAC30FE333")]
internal partial class ComHandleWrapper2 : SharpDX.ComObject
{
    public ComHandleWrapper2(IntPtr native)
        : base(native)
    {
    }

    public static explicit operator ComHandleWrapper2?(IntPtr native)
    {
        return native == IntPtr.Zero ? null : new ComHandleWrapper2(native);
    }

    public int ReadInt32()
    {
        return ReadInt32Core();
    }
}
