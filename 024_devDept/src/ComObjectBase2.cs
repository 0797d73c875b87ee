/*
 * Wraps a native handle through the aol base; the explicit IntPtr conversion returns null for a
 * zero handle instead of creating a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("dc7dca35-2196-414d-9F53-617884032a60")]
internal class ComObjectBase2 : aol
{
    #region Constructors
    public ComObjectBase2(IntPtr handle)
        : base(handle)
    {
    }
    public static explicit operator ComObjectBase2(IntPtr handle)
    {
        return handle == IntPtr.Zero ? null : new ComObjectBase2(handle);
    }
    #endregion
}
