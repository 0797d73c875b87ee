[System.Runtime.InteropServices.Guid("9fdac92a-1876-48c3-afad-25b94f84a9b6")]
sealed partial class NativeValueHandle : NativeResultHandle3
{
    /// <summary>
    /// This constructor passes a null MeasureUnion to the session, and the next one passes the
    /// given value. Both let the session populate this instance.
    /// </summary>
    public NativeValueHandle(NativeSession person, NativeHandleBase3 sfntDirectory) : base(System.IntPtr.Zero)
    {
        person.CreateValueHandle(sfntDirectory, default(MeasureUnion?), this);
    }

    public NativeValueHandle(NativeSession person, NativeHandleBase3 sfntDirectory, MeasureUnion platformEncodingLanguageId) : base(System.IntPtr.Zero)
    {
        person.CreateValueHandle(sfntDirectory, platformEncodingLanguageId, this);
    }

    public NativeValueHandle(nint m) : base(m)
    {
    }

    /// <summary>
    /// A zero pointer converts to null. Any other pointer is wrapped without calling the session.
    /// </summary>
    public static explicit operator NativeValueHandle?(nint nativePtr)
    {
        return nativePtr == System.IntPtr.Zero ? default(NativeValueHandle?) : new NativeValueHandle(nativePtr);
    }

    /// <summary>
    /// Reads the value from the native object on every call.
    /// </summary>
    public MeasureUnion GetValue()
    {
        this.ReadValue(out MeasureUnion value);
        return value;
    }
}
