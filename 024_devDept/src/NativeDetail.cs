/*
 * Moves a record of values between managed code and a sequentially laid-out native struct.
 * WriteNative copies every field into NativeDetailData and allocates unmanaged ANSI copies of Text
 * and Caption for the two pointer fields. ReadNative copies everything back, decoding those two
 * pointers into strings, and ReleaseNative frees the two allocations. The expected order is
 * WriteNative, the native exchange, then ReleaseNative on the same data. ReadNative neither
 * allocates nor frees, so it can be used on data that native code filled in.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Managed mirror of NativeDetailData, with the same fields in the same order, except that two
/// strings stand in for NamePtr and CaptionPtr. Because this is a struct, ReadNative only updates
/// the variable it is called on; calling it on a copy, such as a value read through a list indexer,
/// leaves the stored value unchanged.
/// </summary>
internal struct NativeDetail {
    /// <summary>
    /// Every field here carries DebuggerBrowsable Never, so none of them appear in debugger
    /// variable windows.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Code;
    /// <summary>
    /// Crosses to native code as NamePtr rather than under a matching name; a null Text becomes a
    /// zero pointer, and a zero pointer reads back as null.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public string Text;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Left;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Top;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Right;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Bottom;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Style;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Mode;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Index;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Priority;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Weight;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Scale;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Angle;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Shift;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Gap;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Span;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Margin;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Padding;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Border;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Shade;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Tint;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Opacity;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Blend;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Filter;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Mask;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Layer;
    /// <summary>
    /// Tag, Anchor, Pivot and Bounds are copied as whole values of their own types in both
    /// directions, with no conversion.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public ItemTag Tag;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public long Stamp;
    /// <summary>
    /// Crosses as CaptionPtr, an ANSI string allocated by WriteNative and freed by ReleaseNative.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public string Caption;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public int Rank;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public NativeBool Anchor;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public NativeBool Pivot;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public NativeBool Bounds;
    /// <summary>
    /// Frees the two strings that WriteNative allocated into a, and uses none of this struct's own
    /// fields. The pointer fields are not cleared afterwards, so run it exactly once for each
    /// WriteNative, and only after native code has finished reading the strings.
    /// </summary>
    internal void ReleaseNative(ref NativeDetailData a)
    {
        // FreeHGlobal does nothing for a zero pointer, so a null Text or Caption needs no special
        // case here.
        global::System.Runtime.InteropServices.Marshal.FreeHGlobal(a.NamePtr);
        global::System.Runtime.InteropServices.Marshal.FreeHGlobal(a.CaptionPtr);
    }
    /// <summary>
    /// Overwrites every field from a and decodes NamePtr and CaptionPtr as ANSI strings. It takes
    /// no ownership of those pointers; whoever allocated them still has to free them.
    /// </summary>
    internal void ReadNative(ref NativeDetailData a)
    {
        Code = a.Code;
        // PtrToStringAnsi reads up to the first zero byte and returns null for a zero pointer.
        Text = global::System.Runtime.InteropServices.Marshal.PtrToStringAnsi(a.NamePtr);
        Left = a.Left;
        Top = a.Top;
        Right = a.Right;
        Bottom = a.Bottom;
        Style = a.Style;
        Mode = a.Mode;
        Index = a.Index;
        Priority = a.Priority;
        Weight = a.Weight;
        Scale = a.Scale;
        Angle = a.Angle;
        Shift = a.Shift;
        Gap = a.Gap;
        Span = a.Span;
        Margin = a.Margin;
        Padding = a.Padding;
        Border = a.Border;
        Shade = a.Shade;
        Tint = a.Tint;
        Opacity = a.Opacity;
        Blend = a.Blend;
        Filter = a.Filter;
        Mask = a.Mask;
        Layer = a.Layer;
        Tag = a.Tag;
        Stamp = a.Stamp;
        Caption = global::System.Runtime.InteropServices.Marshal.PtrToStringAnsi(a.CaptionPtr);
        Rank = a.Rank;
        Anchor = a.Anchor;
        Pivot = a.Pivot;
        Bounds = a.Bounds;
    }
    /// <summary>
    /// Copies every field into a and allocates fresh unmanaged copies of Text and Caption on each
    /// call. Any pointers already in a are overwritten without being freed, so release them first.
    /// After the native call, pass the same a to ReleaseNative.
    /// </summary>
    internal void WriteNative(ref NativeDetailData a)
    {
        a.Code = Code;
        // StringToHGlobalAnsi encodes with the system ANSI code page, so characters that code page
        // cannot represent may not come back unchanged through ReadNative.
        a.NamePtr = global::System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Text);
        a.Left = Left;
        a.Top = Top;
        a.Right = Right;
        a.Bottom = Bottom;
        a.Style = Style;
        a.Mode = Mode;
        a.Index = Index;
        a.Priority = Priority;
        a.Weight = Weight;
        a.Scale = Scale;
        a.Angle = Angle;
        a.Shift = Shift;
        a.Gap = Gap;
        a.Span = Span;
        a.Margin = Margin;
        a.Padding = Padding;
        a.Border = Border;
        a.Shade = Shade;
        a.Tint = Tint;
        a.Opacity = Opacity;
        a.Blend = Blend;
        a.Filter = Filter;
        a.Mask = Mask;
        a.Layer = Layer;
        a.Tag = Tag;
        a.Stamp = Stamp;
        // This is the second allocation; if it throws, the NamePtr allocation above is already
        // stored in a and still has to be released.
        a.CaptionPtr = global::System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Caption);
        a.Rank = Rank;
        a.Anchor = Anchor;
        a.Pivot = Pivot;
        a.Bounds = Bounds;
    }
    /// <summary>
    /// Sequential layout keeps the fields in declaration order, so reordering, inserting or
    /// retyping a field shifts every later offset and must be matched in both copy methods. The
    /// CharSet setting has no effect on the two pointer fields, whose text encoding is chosen by
    /// WriteNative.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
    internal struct NativeDetailData {

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Code;

        /// <summary>
        /// Pointer-sized, so the offsets of all later fields differ between 32-bit and 64-bit
        /// processes.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public nint NamePtr;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Left;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Top;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Right;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Bottom;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Style;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Mode;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Index;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Priority;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Weight;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Scale;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Angle;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Shift;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Gap;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Span;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Margin;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Padding;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Border;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Shade;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tint;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Opacity;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Blend;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Filter;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Mask;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Layer;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public ItemTag Tag;

        /// <summary>
        /// This is the one 64-bit field, and sequential layout may insert padding before it to
        /// align it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public long Stamp;

        /// <summary>
        /// Holds the allocation made in WriteNative until ReleaseNative frees it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public nint CaptionPtr;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Rank;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NativeBool Anchor;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NativeBool Pivot;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NativeBool Bounds;
    }
}
