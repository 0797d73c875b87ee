/*
 * Wraps a native pointer; GetValue returns whatever GetValueCore writes to its out parameter.
 */
using System;

[System.Runtime.InteropServices.Guid("EB62D63D-93DD-4318-8AE8-C6F83AD371B8")]
internal sealed partial class NativeObject3 : NativeObject
{
    public NativeObject3(nint pointer) : base(pointer)
    {
    }

    public static explicit operator NativeObject3(nint pointer)
    {
        // A zero pointer casts to null rather than to a wrapper.
        if (!(pointer == System.IntPtr.Zero))
        {
            return new NativeObject3(pointer);
        }

        return null;
    }

    public ace GetValue()
    {
        ace value;
        GetValueCore(out value);
        return value;
    }
}
