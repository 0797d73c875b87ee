/*
 * Wraps a native pointer as a HandleBase<NativeContextInfo>. Casting an IntPtr of zero yields null
 * rather than a handle, so casts can return nothing.
 */
using System;
using System.Runtime.InteropServices;

[Guid("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
internal sealed class ContextInfoHandle : HandleBase<NativeContextInfo>
{
    public ContextInfoHandle(nint handle)
      : base(handle)
    {
    }

    public static explicit operator ContextInfoHandle(IntPtr handle)
    {
      if (!(handle == System.IntPtr.Zero))
      {
        return new ContextInfoHandle(handle);
      }
      return null;
    }
}
