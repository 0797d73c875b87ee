/*
 * Builds a BbHandle from an IntPtr on top of HandleBase<BbElement>; the explicit cast returns null
 * for a zero pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class BbHandle : HandleBase<BbElement>
{
    public BbHandle(IntPtr ptr) : base(ptr)
    {
    }

    public static explicit operator BbHandle(IntPtr ptr)
    {
        if (!(ptr == IntPtr.Zero))
        {
            return new BbHandle(ptr);
        }

        return null;
    }
}
