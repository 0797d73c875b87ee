using SharpDX.Mathematics.Interop;
using System;
using System.Runtime.InteropServices;

[Guid("9bb4ab81-ab1a-4d8f-b506-fc04200b6ee7")]
internal partial class NativeRequest : DocumentHandle2
{
    public NativeRequest(IntPtr pUnk)
        : base(pUnk)
    {
    }

    /// <summary>
    /// The native document is created by the session and attached to this wrapper, which starts
    /// with a zero pointer.
    /// </summary>
    public NativeRequest(Session session, Payload clsid)
        : base(IntPtr.Zero)
    {
        session.CreateDocument(ref clsid, this);
    }

    public static explicit operator NativeRequest(IntPtr ptr)
    {
        if (ptr != System.IntPtr.Zero)
            return new NativeRequest(ptr);
        else return null;
    }

    public Payload GetResult()
    {
        Payload result;
        QueryResult(out result);
        return result;
    }
}
