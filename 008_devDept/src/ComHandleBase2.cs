/*
 * Wraps a native document handle and adds a Query overload that returns its two out results
 * together as one QueryResult2.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

[Guid("61F21C45-3C0E-4a74-9CEA-67100D9AD5E4")]
internal partial class ComHandleBase2 : DocumentHandle2
{
    public ComHandleBase2(IntPtr nativeHandle)
        : base(nativeHandle)
    {
    }


    /// <summary>
    /// Safe cast from a native pointer to a CLR wrapper.
    /// </summary>
    /// <param name="nativeHandle"></param>
    /// <returns></returns>
    public static explicit operator ComHandleBase2 ( IntPtr nativeHandle ) 
    {
        // A zero pointer yields null rather than a wrapper around nothing.
        return nativeHandle == IntPtr.Zero ? null : new ComHandleBase2(nativeHandle);
    }

    public QueryResult2 Query(NativeHandleWrapper3 target, OwnerRef owner)
    {
        int retValue;
        IntPtr ppRetVal;
        // Calls the out-parameter Query overload, then packs the returned pointer and integer into
        // one result object.
        Query(target, owner, out retValue, out ppRetVal);
        return new QueryResult2(ppRetVal, retValue);
    }
}
