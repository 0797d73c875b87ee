/*
 * Wraps a native DataBlock pointer; casting IntPtr.Zero gives null, while any nonzero pointer
 * becomes a new handle.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class DataBlockHandle : HandleBase<DataBlock>
{
    public DataBlockHandle(IntPtr a)
        : base(a)
    {
    }
    
    public static explicit operator DataBlockHandle(IntPtr a)
    {
        return a != IntPtr.Zero ? new DataBlockHandle(a) : null;
    }
}
