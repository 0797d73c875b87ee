[System.Runtime.InteropServices.Guid("cc86fabe-da55-401d-85e7-e3c9de2877e9")]
internal sealed partial class ObjectHandle2 : NativeObject4 {
    /// <summary>
    /// Starts the base with a zero pointer, then hands itself and the target to context.Initialize.
    /// </summary>
    public ObjectHandle2(NativeContext context, ComTarget target) : base(System.IntPtr.Zero) {
        context.Initialize(ref target, this);
    }
    public ObjectHandle2(System.IntPtr pointer) : base(pointer) {
    }
    public static explicit operator ObjectHandle2(System.IntPtr pointer) {
        // A zero pointer yields null instead of a wrapper around nothing.
        if (!(pointer == System.IntPtr.Zero)) {
            return new ObjectHandle2(pointer);
        }
        return null;
    }
    public ComTarget GetTarget() {
        // Reports whatever QueryTarget places in its out parameter.
        ComTarget target;
        QueryTarget(out target);
        return target;
    }
}
