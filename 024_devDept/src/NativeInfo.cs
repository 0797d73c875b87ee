/// <summary>
/// Managed counterpart of NativeData that carries a labelled record to native code and back.
/// WriteNative copies the fields and allocates a UTF-16 copy of Label into NativeText. ReadNative
/// copies the fields back and decodes NativeText, and ReleaseNative frees that single allocation.
/// Unlike NativeDetail, the text here is Unicode, so the native side has to read it as wide
/// characters.
/// </summary>
internal struct NativeInfo {
    /// <summary>
    /// Carried natively as NativeText; a null Label becomes a zero pointer and reads back as null.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public string Label;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Kind;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Size;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Offset;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stride;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Length;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Width;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Height;
    /// <summary>
    /// A 16-byte Guid, copied by value in both directions.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public global::System.Guid Id;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Depth;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Rank;
    /// <summary>
    /// Frees only NativeText, and the field is not cleared afterwards. Call it exactly once for
    /// each WriteNative, after native code has finished with the string.
    /// </summary>
    internal void ReleaseNative(ref NativeData a)
    {
        global::System.Runtime.InteropServices.Marshal.FreeHGlobal(a.NativeText);
    }
    /// <summary>
    /// Overwrites every field from a without taking ownership of NativeText; the caller still frees
    /// it if the caller allocated it.
    /// </summary>
    internal void ReadNative(ref NativeData a)
    {
        // PtrToStringUni reads UTF-16 characters up to the first zero character.
        Label = global::System.Runtime.InteropServices.Marshal.PtrToStringUni(a.NativeText);
        Kind = a.Kind;
        Size = a.Size;
        Offset = a.Offset;
        Stride = a.Stride;
        Length = a.Length;
        Width = a.Width;
        Height = a.Height;
        Id = a.Id;
        Depth = a.Depth;
        Rank = a.Rank;
    }
    /// <summary>
    /// Allocates a new unmanaged string on every call, and any NativeText already in a is
    /// overwritten rather than freed, so release it first.
    /// </summary>
    internal void WriteNative(ref NativeData a)
    {
        a.NativeText = global::System.Runtime.InteropServices.Marshal.StringToHGlobalUni(Label);
        a.Kind = Kind;
        a.Size = Size;
        a.Offset = Offset;
        a.Stride = Stride;
        a.Length = Length;
        a.Width = Width;
        a.Height = Height;
        a.Id = Id;
        a.Depth = Depth;
        a.Rank = Rank;
    }
    /// <summary>
    /// The sequential field order must match the native definition. The leading pointer makes later
    /// offsets differ between 32-bit and 64-bit processes, and the long fields may be padded for
    /// alignment.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
    internal struct NativeData {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public nint NativeText;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Kind;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public long Size;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public long Offset;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public long Stride;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public long Length;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Width;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Height;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Guid Id;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Depth;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Rank;
    }
}
