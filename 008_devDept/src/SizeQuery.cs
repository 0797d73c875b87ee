/*
 * Wraps a native pointer as a NativeObjectHandle3, converting IntPtr.Zero to null. The four
 * dimension getters return the khn, kho, khp and khq results directly; GetOutputValue returns what
 * khw writes to its out parameter.
 */
using System;
using System.Runtime.InteropServices;

[Guid("8875769a-d579-4088-aaeb-534d1ad84e96")]
internal sealed unsafe partial class SizeQuery : NativeObjectHandle3
{
    public SizeQuery(IntPtr ptr) : base(ptr) { }

    public static explicit operator SizeQuery(IntPtr from)
    {
        return (from == IntPtr.Zero) ? null : new SizeQuery(from);
    }

    public int GetWidth2()
    {
        return this.khn();
    }

    public int GetHeight2()
    {
        return this.kho();
    }

    public int GetDepth2()
    {
        return this.khp();
    }

    public int GetSampleCount()
    {
        return this.khq();
    }

    public int GetOutputValue()
    {
        int value;
        this.khw(out value);
        return value;
    }
}
