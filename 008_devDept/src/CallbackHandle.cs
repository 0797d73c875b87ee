/*
 * Wraps a native callback pointer: one constructor starts from a zero pointer and passes itself
 * with an index to the table's yru, the other adopts an existing pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("aba496dd-b617-4cb8-a866-bc44d7eb1fa2")]
internal sealed class CallbackHandle : NativeHandleBase2
{
    public CallbackHandle(HandleTable table, int index) : base(IntPtr.Zero)
    {
        table.yru(index, this);
    }

    public CallbackHandle(IntPtr pointer) : base(pointer)
    {
    }

    public static explicit operator CallbackHandle(IntPtr pointer)
    {
        // A zero pointer yields null instead of a wrapper.
        return pointer == IntPtr.Zero ? null : new CallbackHandle(pointer);
    }
}
