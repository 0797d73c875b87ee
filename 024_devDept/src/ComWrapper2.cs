/*
 * Wraps a native result handle: the session constructors start from a zero handle and pass this
 * object to CreateControl, with or without a payload, while the IntPtr constructor adopts an
 * existing pointer; ReadResult returns what QueryResult reports.
 */
using System;
using System.Runtime.InteropServices;

[Guid("28acf509-7f5c-48f6-8611-f316010a6380")]
internal partial class ComWrapper2 : NativeResultHandle3
{
    public ComWrapper2(NativeSession realNative, NativeHandleBase3 es) : base(IntPtr.Zero)
    {
        realNative.CreateControl(es, default(PayloadUnion?), this);
    }

    public ComWrapper2(NativeSession realNative, NativeHandleBase3 es, PayloadUnion tId) : base(IntPtr.Zero)
    {
        realNative.CreateControl(es, new PayloadUnion?(tId), this);
    }

    public ComWrapper2(IntPtr p) : base(p)
    {
    }

    public static explicit operator ComWrapper2(IntPtr p)
    {
        // A zero pointer yields null rather than a wrapper around no handle.
        if (p != IntPtr.Zero)
            return new ComWrapper2(p);
        return null;
    }

    public PayloadUnion ReadResult()
    {
        PayloadUnion rr;
        QueryResult(out rr);
        return rr;
    }
}
