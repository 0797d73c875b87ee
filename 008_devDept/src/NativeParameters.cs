/*
 * Wraps a native COM pointer as a SharpDX ComObject and exposes its values through plain getters
 * and one setter. Each one forwards to the matching Query or Store member of this partial class.
 * The explicit cast turns a zero pointer into null rather than an object.
 */
using System;
using System.Runtime.InteropServices;

[Guid("ac8948ec-f86d-43e2-96de-31fc35f96d9e")]
internal sealed partial class NativeParameters : SharpDX.ComObject
{

    public NativeParameters(IntPtr pointer)
        : base(pointer) { }

    public int GetInt0()
    {
        return QueryInt0();
    }

    public int GetInt1()
    {
        return QueryInt1();
    }

    public int GetInt2()
    {
        return QueryInt2();
    }

    public int GetInt3()
    {
        return QueryInt3();
    }

    public int GetInt4()
    {
        return QueryInt4();
    }

    public double GetDouble()
    {
        return QueryDouble();
    }

    public float GetFloat()
    {
        return QueryFloat();
    }

    public void SetFloat(float value)
    {
        StoreFloat(value);
    }

    public int GetInt5()
    {
        return QueryInt5();
    }

    public static explicit operator NativeParameters(IntPtr pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new NativeParameters(pointer);
        }
        else
        {
            return null;
        }
    }
}
