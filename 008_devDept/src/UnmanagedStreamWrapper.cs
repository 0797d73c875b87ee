/*
 * Wraps a native COM stream pointer, identified by its Guid attribute. Casting IntPtr.Zero yields
 * null.
 */
using System;
using System.Runtime.InteropServices;

[Guid("0000000c-0000-0000-c000-000000000046")]
internal sealed partial class UnmanagedStreamWrapper : NativeHandle, IComStream, IEventSink, IComCallback, System.IDisposable
{
    public UnmanagedStreamWrapper(IntPtr a) : base(a) { }

    public static explicit operator UnmanagedStreamWrapper(IntPtr a)
    {
        if (a == IntPtr.Zero) return null;
        return new UnmanagedStreamWrapper(a);
    }

    /// <summary>
    /// The target stream is converted to its native pointer first. The value aftg writes to c is
    /// both returned and passed back through the out parameter.
    /// </summary>
    public long CopyTo(IComStream a, long b, out long c)
    {
        this.aftg(GetPointer(a), b, out c);
        return c;
    }

    public static IntPtr GetPointer(IComStream a)
    {
        return ComStreamVTable.aazn(a);
    }
}
