/*
 * COM object wrapper whose explicit cast turns IntPtr.Zero into null. ReadItem returns the
 * ValueUnion2 that aftj fills through its out parameter.
 */
using System;
using System.Runtime.InteropServices;

[Guid("ffbe2e23-f011-418a-ac56-5ceed7c5b94b")]
internal sealed partial class NativeItemWrapper : ComObjectHandle
{
    public NativeItemWrapper(IntPtr a) : base(a) { }

    public static explicit operator NativeItemWrapper(IntPtr a)
    {
        if (a == IntPtr.Zero) return null;
        return new NativeItemWrapper(a);
    }

    public ValueUnion2 ReadItem()
    {
        ValueUnion2 a;
        this.aftj(out a);
        return a;
    }
}
