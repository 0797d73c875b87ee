[System.Runtime.InteropServices.Guid("3015A308-DCBD-47aa-A747-192486D14D4A")]
internal sealed partial class NativeStringCollection : DocumentHandle2
{
    public NativeStringCollection(System.IntPtr a) : base(a)
    {
    }

    /// <summary>
    /// A zero pointer gives null rather than a wrapper.
    /// </summary>
    public static explicit operator NativeStringCollection(System.IntPtr a)
    {
        return (a != System.IntPtr.Zero) ? new NativeStringCollection(a) : null;
    }

    /// <summary>
    /// Wraps the out-parameter call so callers get the count as a return value.
    /// </summary>
    public int GetCount()
    {
        GetCountCore(out int a);
        return a;
    }

    /// <summary>
    /// Uses the same out-parameter wrapping for the handle.
    /// </summary>
    public System.IntPtr GetHandle()
    {
        GetHandleCore(out System.IntPtr a);
        return a;
    }
}
