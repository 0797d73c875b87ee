/*
 * Wraps a native COM resource. The NativeResource constructor starts with a zero pointer and lets
 * CreateResource(0, this) attach the native object. The pointer constructor and the explicit
 * conversion wrap an existing object, and the conversion maps zero to null.
 */
using SharpDX.Mathematics.Interop;
[System.Runtime.InteropServices.Guid("420d5b32-b90c-4da4-bef0-359f6a24a83a")]
internal partial class ResourceBundle : ComInterfaceBase {
    public ResourceBundle(NativeResource resource) : base(System.IntPtr.Zero) {
        resource.CreateResource(0, this);
    }
    public ResourceBundle(System.IntPtr pointer) : base(pointer) {
    }
    public static explicit operator ResourceBundle(System.IntPtr pointer) {
        if (!(pointer == System.IntPtr.Zero)) {
            return new ResourceBundle(pointer);
        }
        return null;
    }
    public RawBool GetComObject() {
        return GetComObjectNative();
    }
}
