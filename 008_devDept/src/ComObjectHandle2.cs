/*
 * Wraps a native COM pointer. The explicit cast maps IntPtr.Zero to null, and ReadResult returns
 * the ResourceSlot that afsy writes to its out parameter.
 */
using System;
using System.Runtime.InteropServices;

[Guid("11ec5a5f-51dc-4945-ab34-6e8c21300ea5")]
internal sealed partial class ComObjectHandle2 : ComHandleBase
{
    public ComObjectHandle2(IntPtr a) : base(a) { }

    public static explicit operator ComObjectHandle2(IntPtr a)
    {
        if (a == IntPtr.Zero) return null;
        return new ComObjectHandle2(a);
    }

    public ResourceSlot ReadResult()
    {
        ResourceSlot a;
        this.afsy(out a);
        return a;
    }
}
