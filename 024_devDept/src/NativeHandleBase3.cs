/*
 * Wraps a native object pointer with accessors that forward to native calls, plus two integer
 * helpers for index and size arithmetic.
 */
using System;
using System.Runtime.InteropServices;

[Guid("dc8e63f3-d12b-4952-b47b-5e45026a862d")]
internal partial class NativeHandleBase3 : NativeObject2
{
    public NativeHandleBase3(IntPtr ptr): base(ptr)
    {
    }

    /// <summary>
    /// Computes a row-major index: column 3 in row 2 of a 10-wide grid is 2 * 10 + 3 = 23.
    /// </summary>
    public static int MultiplyAdd(int col, int width, int y)
    {
        return y * width + col;
    }

    /// <summary>
    /// Shifts b right by a bits and clamps the result to at least 1: 20 &gt;&gt; 2 = 5, while 4
    /// &gt;&gt; 3 = 0 becomes 1.
    /// </summary>
    public static int ShiftClamp(int a, int b)
    {
        b >>= a;
        if (b <= 0)
            return 1;
        else
            return b;
    }

    public static explicit operator NativeHandleBase3(IntPtr ptr)
    {
        return ptr == IntPtr.Zero ? null : new NativeHandleBase3(ptr);
    }

    public ResourceDimension GetResult()
    {
        ResourceDimension result;
        pun(out result);
        return result;
    }

    public int GetState()
    {
        return pup();
    }

    public void SetFlags(int flags)
    {
        puo(flags);
    }
}
