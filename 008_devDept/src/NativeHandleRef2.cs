/// <summary>
/// Wraps a native pointer as a SharpDX CppObject. The explicit conversion turns a zero pointer into
/// null instead of an empty wrapper.
/// </summary>
internal sealed class NativeHandleRef2 : SharpDX.CppObject {
    public NativeHandleRef2(System.IntPtr pointer) : base(pointer) {
    }
    public static explicit operator NativeHandleRef2(System.IntPtr pointer) {
        if (!(pointer == System.IntPtr.Zero)) {
            return new NativeHandleRef2(pointer);
        }
        return null;
    }
}
