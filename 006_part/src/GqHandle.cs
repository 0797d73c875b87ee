/*
 * Builds a GqHandle from an IntPtr on top of HandleBase<GqElement>; the explicit cast returns null
 * for a zero pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class GqHandle : HandleBase<GqElement>
{
    public GqHandle(IntPtr ptr) : base(ptr)
    {
    }

    public static explicit operator GqHandle(IntPtr ptr)
    {
        if (!(ptr == IntPtr.Zero))
        {
            return new GqHandle(ptr);
        }

        return null;
    }
}
