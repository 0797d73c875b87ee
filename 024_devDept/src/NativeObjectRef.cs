/*
 * Managed handle to a native object. It either wraps an existing pointer or is created through a
 * session that is handed this wrapper to fill in. GetResult reads a data union back from the
 * native object.
 */
using System;
using System.Runtime.InteropServices;

[Guid("dfdba067-0b8d-4865-875b-d7b4516cc164")]
internal partial class NativeObjectRef : NativeResultHandle3
{
    public NativeObjectRef(NativeSession session, NativeHandleBase3 handle) : base(IntPtr.Zero)
    {
        // Starts from a zero pointer; the session's CreateInstance receives this instance and, in
        // this overload, no data.
        session.CreateInstance(handle, default(DataUnion?), this);
    }

    public NativeObjectRef(NativeSession session, NativeHandleBase3 handle, DataUnion data) : base(IntPtr.Zero)
    {
        session.CreateInstance(handle, data, this);
    }

    public NativeObjectRef(nint pointer) : base(pointer)
    {
    }

    /// <summary>
    /// A zero pointer gives null.
    /// </summary>
    public static explicit operator NativeObjectRef(nint pointer)
    {
        if (pointer != IntPtr.Zero)
        {
            return new NativeObjectRef(pointer);
        }

        return null;
    }

    public DataUnion GetResult()
    {
        GetResultCore(out DataUnion result);
        return result;
    }
}
