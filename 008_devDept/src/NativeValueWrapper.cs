/*
 * SharpDX CppObject wrapper over a native pointer. Casting IntPtr.Zero gives null, and ReadValue
 * returns the cmb value that afvh writes to its out parameter.
 */
using System;
using System.Runtime.InteropServices;

[Guid("42757488-334f-47fe-982e-1a65d08cc462")]
internal sealed partial class NativeValueWrapper : SharpDX.CppObject
{
    public NativeValueWrapper(IntPtr a) : base(a) { }

    public static explicit operator NativeValueWrapper(IntPtr a)
    {
        if (a == IntPtr.Zero) return null;
        return new NativeValueWrapper(a);
    }

    public cmb ReadValue()
    {
        cmb a;
        this.afvh(out a);
        return a;
    }
}
