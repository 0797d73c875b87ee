[System.Runtime.InteropServices.Guid("037e866e-f56d-4357-a8af-9dabbe6e250e")]
internal partial class ReadRangeWrapper : NativeHandleBase3
{
    /// <summary>
    /// Starts with a zero handle and lets the session's CreateReadRange set up this object from
    /// descriptor b, with no bindings.
    /// </summary>
    public ReadRangeWrapper(NativeSession a, DocumentState b) : base(System.IntPtr.Zero)
    {
        a.CreateReadRange(ref b, null, this);
    }

    /// <summary>
    /// Same as above, but forwards the binding entries c.
    /// </summary>
    public ReadRangeWrapper(NativeSession a, DocumentState b, BindingEntry[] c) : base(System.IntPtr.Zero)
    {
        a.CreateReadRange(ref b, c, this);
    }

    public ReadRangeWrapper(System.IntPtr a) : base(a)
    {
    }

    /// <summary>
    /// Fetches the descriptor on every call, sets c from ShiftClamp of a and the descriptor's
    /// Right, and returns MultiplyAdd of a, b and its Bottom.
    /// </summary>
    public override int ReadRange(int a, int b, out int c)
    {
        DocumentState d = GetDescriptor();
        c = NativeHandleBase3.ShiftClamp(a, d.Right);
        return NativeHandleBase3.MultiplyAdd(a, b, d.Bottom);
    }

    /// <summary>
    /// A zero pointer converts to null rather than to a wrapper.
    /// </summary>
    public static explicit operator ReadRangeWrapper(System.IntPtr a)
    {
        if (!(a == System.IntPtr.Zero))
        {
            return new ReadRangeWrapper(a);
        }

        return null;
    }

    public DocumentState GetDescriptor()
    {
        DocumentState a;
        QueryDescriptor(out a);
        return a;
    }
}
