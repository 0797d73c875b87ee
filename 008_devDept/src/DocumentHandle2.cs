/*
 * Wraps a native COM pointer, forwards strings to it through aizh, and fetches a Session from it
 * on first request. The cached Session is released and the field cleared in two cases: when the
 * base class releases the native pointer, and when the object is disposed explicitly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[global::System.Runtime.InteropServices.GuidAttribute("1841e5c8-16b0-489b-bcc8-44cfb0d5deae")]
internal partial class DocumentHandle2 : SharpDX.ComObject
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    protected internal Session session;

    public DocumentHandle2(System.IntPtr a) : base(a)
    {
    }

    public void SetString(System.String a)
    {
        // Null and empty strings both go through as length 0 with a zero pointer, so no marshalled
        // copy is made for them.
        if (System.String.IsNullOrEmpty(a))
        {
            aizh(cop.aevf, 0, System.IntPtr.Zero);
            return;
        }
        var pointer = StringMarshaller.abtb(a);
        // The length passed is the byte count of the ANSI copy, not the character count.
        aizh(cop.aevf, System.Text.Encoding.Default.GetByteCount(a), pointer);
    }

    protected override void OnRelease(System.IntPtr a)
    {
        ReleaseSession();
        base.OnRelease(a);
    }

    protected override void Dispose(System.Boolean a)
    {
        if (a)
        {
            ReleaseSession();
        }
        base.Dispose(a);
    }

    private void ReleaseSession()
    {
        if (session != null)
        {
            ((IUnknownProxy)session).Release();
            // Setting the field to null makes a later release a no-op, so OnRelease followed by
            // Dispose releases the Session only once.
            session = null;
        }
    }

    public static explicit operator DocumentHandle2(System.IntPtr a)
    {
        if (!(a == System.IntPtr.Zero))
        {
            return new DocumentHandle2(a);
        }
        return null;
    }

    public Session GetNativeObject()
    {
        if (session == null)
        {
            aizf(out session);
        }
        return session;
    }
}
