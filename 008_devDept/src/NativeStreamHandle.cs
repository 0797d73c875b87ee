/*
 * Wraps a native stream object as a SharpDX ComObject and exposes its offset, size, capacity,
 * limit, start, end, flags, state and owner flag. Each accessor only forwards to the matching
 * Native-suffixed method, with no caching in this class.
 */
using SharpDX.Mathematics.Interop;
[System.Runtime.InteropServices.Guid("6543dbb6-1b48-42f5-ab82-e97ec74326f6")]
internal sealed partial class NativeStreamHandle : SharpDX.ComObject {
    public NativeStreamHandle(System.IntPtr pointer) : base(pointer) {
    }
    public static explicit operator NativeStreamHandle(System.IntPtr pointer) {
        // A zero pointer gives null, so callers must check the result before use.
        if (!(pointer == System.IntPtr.Zero)) {
            return new NativeStreamHandle(pointer);
        }
        return null;
    }
    public long GetOffset() {
        return GetOffsetNative();
    }
    public void SetOffset(long offset) {
        SetOffsetNative(offset);
    }
    public long GetSize() {
        return GetSizeNative();
    }
    public long GetCapacity() {
        return GetCapacityNative();
    }
    public long GetLimit() {
        return GetLimitNative();
    }
    public long GetStart() {
        return GetStartNative();
    }
    public long GetEnd() {
        return GetEndNative();
    }
    public int GetFlags() {
        return GetFlagsNative();
    }
    public int GetState() {
        return GetStateNative();
    }
    public RawBool GetOwner() {
        return GetOwnerNative();
    }
    public void SetOwner(RawBool owner) {
        SetOwnerNative(owner);
    }
}
