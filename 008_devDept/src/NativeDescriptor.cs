/*
 * Wraps a native interface pointer and maps ranges of the object it points to. One constructor
 * adopts an existing pointer. The other two start from a zero pointer and pass the new instance to
 * the owner's fmz call, which fills it. GetDesc reads a SessionState through pbj, and both mapping
 * methods get their pointer from pbh.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

[System.Runtime.InteropServices.GuidAttribute(
        "B64BB1B5-FD70-4df6-BF91-19D0A12455E3")]
internal sealed partial class NativeDescriptor : NativeComBase
{
    public NativeDescriptor(System.IntPtr pointer) : base(pointer)
    {
    }

    public NativeDescriptor(
            DocumentHandle3 owner,
            int length,
            BufferLayout layout,
            bjm pool,
            ExtraData extra) : base(System.IntPtr.Zero)
    {
        owner.fmz(length, layout, pool, extra, this, System.IntPtr.Zero);
    }

    public unsafe NativeDescriptor(
            DocumentHandle3 owner,
            int length,
            BufferLayout layout,
            bjm pool,
            ExtraData extra,
            ref System.IntPtr sharedHandle) : base(System.IntPtr.Zero)
    {
        // Zeroed first, so the caller sees zero unless the native call writes a handle. Pinning
        // keeps the address fixed while it is passed on.
        sharedHandle = System.IntPtr.Zero;
        fixed (void* ptr = &sharedHandle)
        {
            owner.fmz(length, layout, pool, extra, this, new System.IntPtr(ptr));
        }
    }

    public static explicit operator NativeDescriptor(System.IntPtr pointer)
    {
        return pointer == System.IntPtr.Zero ? null : new NativeDescriptor(pointer);
    }

    public SessionState GetDesc()
    {
        this.pbj(out var pSize);
        return pSize;
    }

    public BufferView Map(int offset, int size, BufferFlags flags)
    {
        this.pbh(offset, size, out var pTask, flags);
        // pbh has already received the requested size here, so a zero size is replaced by the
        // descriptor's Flags only for the view's length. MapPointer replaces it before calling
        // pbh.
        if (size == 0)
        {
            size = this.GetDesc().Flags;
        }

        return new BufferView(
                pTask,
                size,
                true,
                (flags & BufferFlags.ReadOnly) == 0);
    }

    public System.IntPtr MapPointer(int offset, int size, BufferFlags flags)
    {
        if (size == 0)
        {
            size = this.GetDesc().Flags;
        }

        this.pbh(offset, size, out var pTask, flags);
        return pTask;
    }
}
