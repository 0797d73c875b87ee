[System.Runtime.InteropServices.Guid("B18B10CE-2649-405a-870F-95F777D4313A")]
internal sealed partial class TextFactory : DocumentHandle3 {
    /// <summary>
    /// Each constructor starts the base with a zero pointer and passes this to CreateNative, which
    /// attaches the native object. This overload forwards the settings array as given, with no
    /// result array.
    /// </summary>
    public TextFactory(NativeWrapper wrapper, int driverType, ContextHandle2 context, System.IntPtr module, CreationFlags flags, params BackBufferSettings[] settings) : base(System.IntPtr.Zero) {
        wrapper.CreateNative(driverType, context, module, (int)flags, settings, null, this);
    }
    public TextFactory(NativeWrapper wrapper, int driverType, ContextHandle2 context, System.IntPtr module, CreationFlags flags, BackBufferSettings setting) : base(System.IntPtr.Zero) {
        // Wraps the single setting in a one-element array for CreateNative.
        wrapper.CreateNative(driverType, context, module, (int)flags, new BackBufferSettings[]{setting}, null, this);
    }
    public TextFactory(NativeWrapper wrapper, int driverType, ContextHandle2 context, System.IntPtr module, CreationFlags flags, BackBufferSettings setting, NativeResult2 result) : base(System.IntPtr.Zero) {
        // A null result becomes a null array rather than an array holding null.
        wrapper.CreateNative(driverType, context, module, (int)flags, new BackBufferSettings[]{setting}, result == null ? null : new NativeResult2[]{result}, this);
    }
    public TextFactory(NativeWrapper wrapper, int driverType, ContextHandle2 context, System.IntPtr module, CreationFlags flags, BackBufferSettings[] settings, NativeResult2[] results) : base(System.IntPtr.Zero) {
        wrapper.CreateNative(driverType, context, module, (int)flags, settings, results, this);
    }
    public TextFactory(System.IntPtr pointer) : base(pointer) {
    }
    public NativeCollection GetCollection(System.IntPtr pointer) {
        return (NativeCollection)GetCollectionNative(pointer).GetCode();
    }
    public NativeArray GetArray(NativeComBase[] items) {
        // Passes items.Length as the count, so a null array throws before the native call is made.
        return (NativeArray)GetArray(items, items.Length).GetCode();
    }
    public NativeResult2 GetItem(int index) {
        return GetItem(index, System.IntPtr.Zero);
    }
    public void SetState(NativeFlags2 flags) {
        // Sends all four pointers as zero, so only the flags reach the native call.
        SetState(System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero, (int)flags);
    }
    public void SetState(NativeFlags2 flags, NativeRect2 first, NativeRect2 second) {
        SetState(flags, first, second, System.IntPtr.Zero);
    }
    public unsafe void SetState(NativeFlags2 flags, NativeRect2 first, NativeRect2 second, System.IntPtr data) {
        // first and second are by-value copies on this method's stack. Their addresses are valid
        // only until the call returns, and taking them requires unsafe code.
        SetState(new System.IntPtr((void*)(&first)), new System.IntPtr((void*)(&second)), data, System.IntPtr.Zero, (int)flags);
    }
    public unsafe void SetState(NativeFlags2 flags, NativeRect2 first, NativeRect2 second, System.IntPtr data, System.IntPtr extra) {
        // Same as the overload above, but passes extra as the fourth pointer instead of zero.
        SetState(new System.IntPtr((void*)(&first)), new System.IntPtr((void*)(&second)), data, extra, (int)flags);
    }
    public void Configure(ref BackBufferSettings settings) {
        Configure(ref settings, System.IntPtr.Zero);
    }
    public unsafe void Configure(ref BackBufferSettings settings, NativeResult2 result) {
        NativeResult2.Snapshot snapshot = NativeResult2.CreateSnapshot();
        // The result is copied into a stack snapshot whose address goes to the native Configure.
        // That pointer is valid only for the duration of that call.
        result.SaveToSnapshot(ref snapshot);
        Configure(ref settings, new System.IntPtr((void*)(&snapshot)));
    }
    public static explicit operator TextFactory(System.IntPtr pointer) {
        if (!(pointer == System.IntPtr.Zero)) {
            return new TextFactory(pointer);
        }
        return null;
    }
    public int GetCount() {
        int count;
        // The native getter reports through an out parameter, which this wrapper returns as a
        // plain value.
        GetCountNative(out count);
        return count;
    }
    public void SetCount(int count) {
        SetCountNative(count);
    }
    public int GetIndex() {
        int index;
        GetIndexNative(out index);
        return index;
    }
    public void SetIndex(int index) {
        SetIndexNative(index);
    }
}
