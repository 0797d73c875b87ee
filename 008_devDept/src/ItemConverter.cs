/*
 * Wraps a native object pointer and forwards each call to a native method. ConvertItems allocates
 * a result array the same length as its input and lets aizj fill it.
 */
using System;
using System.Runtime.InteropServices;

[global::System.Runtime.InteropServices.GuidAttribute("54ec77fa-1377-44e6-8c32-88fd5f44c84c")]
internal partial class ItemConverter : NativeObject
{
    public ItemConverter(System.IntPtr a) : base(a)
    {
    }

    public bpn[] ConvertItems(ComObject[] a)
    {
        var count = a.Length;
        var array = new bpn[count];
        // The count passed with both arrays is the input length, so the result has exactly one
        // slot per input item.
        aizj(a, array, count);
        return array;
    }

    public static explicit operator ItemConverter(System.IntPtr a)
    {
        if (!(a == System.IntPtr.Zero))
        {
            return new ItemConverter(a);
        }
        return null;
    }

    public coj GetOutput()
    {
        aizn(out var result);
        return result;
    }

    public System.Int32 GetCount()
    {
        aizq(out var result);
        return result;
    }

    public void SetCount(System.Int32 a)
    {
        aizp(a);
    }
}
