/*
 * Wraps a native object handle. It is built either around an existing pointer or by asking a
 * Session to create the native object into this instance, which starts with a zero pointer. The
 * explicit cast maps a zero pointer to null, and GetKind reads the kind back through ReadKind.
 */
using System;
using System.Runtime.InteropServices;
[Guid("28acf509-7f5c-48f6-8611-f316010a6380")]
internal partial class NativeObjectHandle2 : ComHandleBase
{
    public NativeObjectHandle2(System.IntPtr pointer) : base(pointer)
    {
    }

    public NativeObjectHandle2(Session session, Key2 key) : base(System.IntPtr.Zero)
    {
        // Passing a null kind lets the session call proceed without a specific ObjectKind; the
        // three-argument overload supplies one.
        session.CreateHandle(key, default(ObjectKind?), this);
    }

    public NativeObjectHandle2(Session session, Key2 key, ObjectKind kind) : base(System.IntPtr.Zero)
    {
        session.CreateHandle(key, kind, this);
    }

    public static explicit operator NativeObjectHandle2(System.IntPtr pointer)
    {
        return pointer == System.IntPtr.Zero ? null : new NativeObjectHandle2(pointer);
    }

    public ObjectKind GetKind()
    {
        ObjectKind kind;
        this.ReadKind(out kind);
        return kind;
    }
}
