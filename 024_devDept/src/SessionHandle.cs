/*
 * Wraps a native handle held by the NativeText base and exposes typed calls over it. One
 * constructor starts from a zero handle and passes itself to list.zrb together with the owner and
 * info. The other constructor wraps an existing handle. The explicit conversion turns a zero
 * pointer into null instead of a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("310d36a0-d2e7-4c0a-aa04-6a9d23b8886a")]
internal partial class SessionHandle : NativeText
{
    public SessionHandle(NativeItemList list, ComObjectBase owner, ProcessWindowInfo info)
        : base(IntPtr.Zero)
    {
        list.zrb(owner, ref info, this);
    }

    public SessionHandle(IntPtr handle)
        : base(handle)
    {
    }

    public FileStampRecord OpenSession()
    {
        // aitp is called on the value that rjn returns, not on the record itself.
        rjn(out FileStampRecord result).aitp();
        return result;
    }

    public bool ReadFlag()
    {
        // The second out value is disposed when it is present, so only the flag leaves the method.
        rji(out var arg, out var handle);
        if (handle != null)
        {
            handle.Dispose();
        }

        return (bool)arg;
    }

    public void SetFlag(bool value)
    {
        rjh((NativeBool)value, null);
    }

    public ComInterface2 OpenChannel(int index, bpc options)
    {
        ComInterface2 channel = rjf(index, options);
        channel.aitp();
        return channel;
    }

    public static explicit operator SessionHandle(IntPtr handle)
    {
        if (!(handle == IntPtr.Zero))
        {
            return new SessionHandle(handle);
        }

        return null;
    }

    public ProcessWindowInfo GetState()
    {
        rjj(out var arg);
        return arg;
    }

    public NativeHandleBase2 GetBuffer()
    {
        rjm(out var arg);
        return arg;
    }

    public int GetCount()
    {
        rjo(out var arg);
        return arg;
    }
}
