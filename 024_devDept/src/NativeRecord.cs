/*
 * Holds a managed copy of a record that crosses to native code through NativeRecordLayout, a
 * sequential struct with the same fields except that the text travels as a pointer. WriteNative
 * fills a layout from this value and allocates an unmanaged ANSI copy of Label for it. ReadNative
 * copies a layout back, turning that pointer into a managed string, and FreeNative releases the
 * pointer's memory. A caller that writes a layout must free it with FreeNative once native code is
 * done with it, while every other field is copied one to one in both directions.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct NativeRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Id;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Label;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public RecordHandle Kind;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Right;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Bottom;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Style;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ExStyle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Mode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int State;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Color;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Weight;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Size;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Offset;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Target;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Source;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Length;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Depth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Priority;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Timeout;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Delay;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Scale;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativePoint Origin;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Revision;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeRectangle Border;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Padding;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Spacing;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Margin;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeFont Font;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeBrush Brush;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativePen Pen;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Angle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Opacity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Visibility;
    /// <summary>
    /// Releases the unmanaged text that WriteNative allocated, leaving this struct's fields alone.
    /// Call it exactly once for each WriteNative, since TextPointer keeps its value afterwards and
    /// still refers to the released block.
    /// </summary>
    internal void FreeNative(ref NativeRecordLayout layout)
    {
        Marshal.FreeHGlobal(layout.TextPointer);
    }

    /// <summary>
    /// Every layout field is copied into the matching field of this struct. Because this is a
    /// struct method, the changes land on the variable it is called on, so calling it through a
    /// copy, such as a value read from a readonly field, leaves the original unchanged.
    /// </summary>
    internal void ReadNative(ref NativeRecordLayout layout)
    {
        this.Id = layout.Id;
        // PtrToStringAnsi builds a new managed string from the bytes up to the first zero, so the
        // layout's memory can be freed afterwards without affecting Label. A zero TextPointer
        // gives a null Label.
        this.Label = Marshal.PtrToStringAnsi(layout.TextPointer);
        this.Kind = layout.Kind;
        this.Left = layout.Left;
        this.Top = layout.Top;
        this.Right = layout.Right;
        this.Bottom = layout.Bottom;
        this.Flags = layout.Flags;
        this.Style = layout.Style;
        this.ExStyle = layout.ExStyle;
        this.Mode = layout.Mode;
        this.State = layout.State;
        this.Color = layout.Color;
        this.Weight = layout.Weight;
        this.Size = layout.Size;
        this.Offset = layout.Offset;
        this.Count = layout.Count;
        this.Target = layout.Target;
        this.Source = layout.Source;
        this.Index = layout.Index;
        this.Length = layout.Length;
        this.Depth = layout.Depth;
        this.Priority = layout.Priority;
        this.Timeout = layout.Timeout;
        this.Delay = layout.Delay;
        this.Scale = layout.Scale;
        this.Origin = layout.Origin;
        this.Revision = layout.Revision;
        this.Border = layout.Border;
        this.Padding = layout.Padding;
        this.Spacing = layout.Spacing;
        this.Margin = layout.Margin;
        this.Font = layout.Font;
        this.Brush = layout.Brush;
        this.Pen = layout.Pen;
        this.Angle = layout.Angle;
        this.Opacity = layout.Opacity;
        this.Visibility = layout.Visibility;
    }

    /// <summary>
    /// Overwrites TextPointer with a fresh allocation, so a layout that already held one must go
    /// through FreeNative first or that earlier block is never released. The field copies mirror
    /// ReadNative one for one, and a field added to either struct needs a line in both methods.
    /// </summary>
    internal void WriteNative(ref NativeRecordLayout layout)
    {
        layout.Id = this.Id;
        // StringToHGlobalAnsi allocates with AllocHGlobal, which matches the FreeHGlobal in
        // FreeNative, and a null Label gives a zero pointer. Characters the ANSI code page cannot
        // represent are changed by the conversion, so ReadNative may not return the same text.
        layout.TextPointer = Marshal.StringToHGlobalAnsi(this.Label);
        layout.Kind = this.Kind;
        layout.Left = this.Left;
        layout.Top = this.Top;
        layout.Right = this.Right;
        layout.Bottom = this.Bottom;
        layout.Flags = this.Flags;
        layout.Style = this.Style;
        layout.ExStyle = this.ExStyle;
        layout.Mode = this.Mode;
        layout.State = this.State;
        layout.Color = this.Color;
        layout.Weight = this.Weight;
        layout.Size = this.Size;
        layout.Offset = this.Offset;
        layout.Count = this.Count;
        layout.Target = this.Target;
        layout.Source = this.Source;
        layout.Index = this.Index;
        layout.Length = this.Length;
        layout.Depth = this.Depth;
        layout.Priority = this.Priority;
        layout.Timeout = this.Timeout;
        layout.Delay = this.Delay;
        layout.Scale = this.Scale;
        layout.Origin = this.Origin;
        layout.Revision = this.Revision;
        layout.Border = this.Border;
        layout.Padding = this.Padding;
        layout.Spacing = this.Spacing;
        layout.Margin = this.Margin;
        layout.Font = this.Font;
        layout.Brush = this.Brush;
        layout.Pen = this.Pen;
        layout.Angle = this.Angle;
        layout.Opacity = this.Opacity;
        layout.Visibility = this.Visibility;
    }

    /// <summary>
    /// Sequential layout keeps fields in declaration order, so the order here must match what the
    /// native side expects, and reordering or inserting a field shifts every later offset.
    /// CharSet.Unicode affects only string and char fields, and there are none here, because the
    /// text is an IntPtr converted explicitly as ANSI.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct NativeRecordLayout
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Id;
        /// <summary>
        /// Points to unmanaged memory held by whoever called WriteNative until FreeNative releases
        /// it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr TextPointer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public RecordHandle Kind;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Left;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Top;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Right;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Bottom;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Flags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Style;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int ExStyle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Mode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int State;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Color;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Weight;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Size;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Offset;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Target;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Source;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Index;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Length;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Depth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Priority;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Timeout;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Delay;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Scale;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativePoint Origin;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Revision;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeRectangle Border;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Padding;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Spacing;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Margin;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeFont Font;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeBrush Brush;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativePen Pen;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Angle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Opacity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Visibility;
    }
}
