/// <summary>
/// Wraps a native pointer as a ComObjectBase; the explicit conversion gives null for a zero pointer
/// instead of a wrapper.
/// </summary>
[System.Runtime.InteropServices.Guid("4C8798B7-1D88-4A0F-B59B-B93F600DE8C8")]
internal sealed class NativeHandle2 : ComObjectBase {
    public NativeHandle2(nint handle) : base(handle) { }
    public static explicit operator NativeHandle2(nint handle) {
        if (!(handle == System.IntPtr.Zero))
            return new NativeHandle2(handle);

        return null;
    }
}
