[System.Runtime.InteropServices.Guid("068346e8-aaec-4b84-add7-137f513f77a1")]
internal sealed partial class NativeResourceRef : ComObjectHandle
{
    public NativeResourceRef(
        nint a)
        : base(a)
    {
    }

    /// <summary>
    /// A zero pointer converts to null rather than to a wrapper.
    /// </summary>
    public static explicit operator
        NativeResourceRef(
        nint a)
    {
        return a == nint.Zero
            ? null
            : new NativeResourceRef(a);
    }

    /// <summary>
    /// Each call runs a new QueryResource and returns that result; nothing is cached.
    /// </summary>
    public NativeResource2 GetResource()
    {
        QueryResource(out NativeResource2 a);

        return a;
    }
}
