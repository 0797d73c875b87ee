/*
 * Wraps a native pointer through NativeHandleBase and exposes its descriptor and locking through
 * zpf and zpg. LockStream locks first, then wraps the locked range in a BufferView whose length is
 * the descriptor's Height times the range's Length.
 */
using System;
using System.Runtime.InteropServices;

[Guid("cafcb56c-6ac3-4889-bf47-9e23bbd260ec")]
internal partial class NativeHandle7 : NativeHandleBase
{
    public NativeHandle7(IntPtr pointer)
        : base(pointer)
    {
    }

    public static explicit operator NativeHandle7(IntPtr pointer)
    {
        // A zero pointer converts to null rather than to a wrapper.
        if (pointer != IntPtr.Zero)
        {
            return new NativeHandle7(pointer);
        }
        return null;
    }

    public ResourceView GetDescriptor()
    {
        ResourceView descriptor;
        zpf(out descriptor);
        return descriptor;
    }

    public HandleRange Lock(cnn mode)
    {
        cvm locked;
        zpg(out locked, (int)mode);
        return new HandleRange(locked.agcc, locked.agcb);
    }

    public HandleRange LockStream(cnn mode, out BufferView view)
    {
        HandleRange range = Lock(mode);
        view = new BufferView(range.Handle, (long)(GetDescriptor().Height * range.Length), true, true);
        return range;
    }

    public static NativeHandle7 Create(ComEventWrapper source, int index)
    {
        IntPtr pointer;
        source.ageo(index, StringMarshaller.abst(typeof(NativeHandle7)), out pointer);
        // Unlike the explicit conversion, Create wraps the returned pointer even when it is zero.
        return new NativeHandle7(pointer);
    }
}
