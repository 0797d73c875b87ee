/*
 * Holds creation parameters on the managed side and copies them into a sequential native struct
 * for interop. Five scalar fields copy straight across. PackInto turns each of the six ResourceRef
 * fields into an IntPtr through NativeObject.GetCallbackHandle, so the native copy carries handles
 * rather than managed references. Callers fill the managed fields first and then call PackInto on
 * a native block.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics;

internal struct CreateInfoBlock
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeBool identifier;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int depth;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int flags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceRef primaryResource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceRef secondaryResource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceRef tertiaryResource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceRef quaternaryResource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceRef quinaryResource;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceRef senaryResource;

    internal void Unpack(ref CreateInfoBlock.CreateInfoBlockNative data)
    {
    }

    /// <summary>
    /// Overwrites every field of data. Resource handles are looked up at pack time, so a
    /// ResourceRef assigned after this call does not show up in data until PackInto runs again.
    /// </summary>
    internal void PackInto(ref CreateInfoBlock.CreateInfoBlockNative data)
    {
        data.identifier = identifier;
        data.width = width;
        data.height = height;
        data.depth = depth;
        data.flags = flags;
        data.primaryPointer = NativeObject.GetCallbackHandle<ResourceRef>(primaryResource);
        data.secondaryPointer = NativeObject.GetCallbackHandle<ResourceRef>(secondaryResource);
        data.tertiaryPointer = NativeObject.GetCallbackHandle<ResourceRef>(tertiaryResource);
        data.quaternaryPointer = NativeObject.GetCallbackHandle<ResourceRef>(quaternaryResource);
        data.quinaryPointer = NativeObject.GetCallbackHandle<ResourceRef>(quinaryResource);
        data.senaryPointer = NativeObject.GetCallbackHandle<ResourceRef>(senaryResource);
    }

    /// <summary>
    /// Sequential layout makes field order the memory order, so adding, removing or reordering
    /// fields changes the binary layout. The Unicode CharSet has no effect here because no field is
    /// a string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct CreateInfoBlockNative
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeBool identifier;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int width;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int height;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int depth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int flags;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr primaryPointer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr secondaryPointer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr tertiaryPointer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr quaternaryPointer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr quinaryPointer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr senaryPointer;
    }
}
