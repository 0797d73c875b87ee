/// <summary>
/// Wraps a native address in a sequential-layout class. It converts implicitly from IntPtr and to
/// void*, and explicitly the other way. Equality and hashing follow the address alone, and text
/// forms use a looked-up format string with the current culture.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal sealed class NativePointer {
    public System.IntPtr Handle;
    public NativePointer(System.IntPtr handle) {
        Handle = handle;
    }
    public unsafe NativePointer(void* pointer) {
        Handle = new System.IntPtr(pointer);
    }
    /// <summary>
    /// Reads Handle with no null check, so the instance passed in must be non-null.
    /// </summary>
    public static explicit operator System.IntPtr(NativePointer pointer) {
        return pointer.Handle;
    }
    public static implicit operator NativePointer(System.IntPtr handle) {
        return new NativePointer(handle);
    }
    public static unsafe implicit operator void*(NativePointer pointer) {
        return (void*)pointer.Handle;
    }
    public static unsafe explicit operator NativePointer(void* pointer) {
        return new NativePointer(pointer);
    }
    public override string ToString() {
        return string.Format((System.IFormatProvider)System.Globalization.CultureInfo.CurrentCulture, ResourceStrings.GetString(984716616), new object[]{Handle});
    }
    public string ToFormattedString(string format) {
        // With a null format it falls back to ToString. Otherwise the address is pre-formatted, so
        // "X" yields hexadecimal digits inside the same outer template.
        if (format == null) {
            return ToString();
        }
        return string.Format((System.IFormatProvider)System.Globalization.CultureInfo.CurrentCulture, ResourceStrings.GetString(984716616), new object[]{Handle.ToString(format)});
    }
    public override int GetHashCode() {
        return Handle.GetHashCode();
    }
    /// <summary>
    /// Compares raw addresses, so two separate wrappers of one address are equal. other must be
    /// non-null.
    /// </summary>
    public bool EqualsHandle(NativePointer other) {
        return Handle == other.Handle;
    }
    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
        }
        // Requires the exact runtime type. The class is sealed, so only NativePointer instances
        // can pass this check.
        if ((object)obj.GetType() != (object)typeof(NativePointer)) {
            return false;
        }
        return EqualsHandle((NativePointer)obj);
    }
}
