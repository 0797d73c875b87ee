/*
 * Builds a QeHandle from an IntPtr on top of HandleBase<QeElement>; the explicit cast returns null
 * for a zero pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class QeHandle : HandleBase<QeElement>
{
    public QeHandle(IntPtr ptr) : base(ptr)
    {
    }

    public static explicit operator QeHandle(IntPtr ptr)
    {
        if (!(ptr == IntPtr.Zero))
        {
            return new QeHandle(ptr);
        }

        return null;
    }
}
