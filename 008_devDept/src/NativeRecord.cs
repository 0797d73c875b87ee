/*
 * Moves a flat record of integers, nested value structs and one string between managed code and a
 * native-layout buffer, and also wraps a native handle and pairs a rectangle with a weight.
 * NativeRecord holds the managed view, and its nested NativeRecordBuffer holds the same data with
 * the name kept as a raw pointer. WriteTo fills a buffer and turns the name into unmanaged ANSI
 * memory. ReadFrom copies a buffer back and turns the pointer into a managed string. ReleaseNative
 * frees that pointer, so a buffer filled by WriteTo needs a later ReleaseNative on that same
 * buffer, or its name memory stays allocated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Graphics;

/// <summary>
/// Managed counterpart of NativeRecordBuffer. Every field except Name has the same name and type in
/// both structs, so the copy methods move values one to one. Name is a managed string here and an
/// IntPtr there.
/// </summary>
internal struct NativeRecord
{
    /// <summary>
    /// This attribute hides each field from the debugger's variable windows. A field can still be
    /// evaluated by name in a watch expression.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Id;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeStyle Kind;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Left;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Top;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Right;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Bottom;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Row;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Column;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Depth;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Layer;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Style;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Weight;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Alpha;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Red;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Green;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Blue;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Group;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Owner;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Order;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Visible;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Locked;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Scale;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Offset;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeBounds Bounds;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Mode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ByteBuffer Matrix;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Start;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Length;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Step;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeRange Range;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeVector Vector;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeShape Shape;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Capacity;

    /// <summary>
    /// Frees the unmanaged name held by the caller's buffer and ignores this record's own fields.
    /// The buffer is passed by ref, so the free acts on the caller's variable. The pointer value is
    /// left in place afterwards, so that buffer's name must not be read or freed again.
    /// </summary>
    internal void ReleaseNative(ref NativeRecordBuffer buffer)
    {
        buffer.FreeNativeString();
    }

    /// <summary>
    /// Overwrites every field of this record from the buffer. NativeRecord is a struct, so call
    /// this on a variable or field. If it is called on a copy, such as a list element returned by
    /// an indexer, the values are lost.
    /// </summary>
    internal void ReadFrom(ref NativeRecordBuffer buffer)
    {
        Id = buffer.Id;
        // A zero pointer becomes a null Name. Otherwise the bytes up to the first zero byte are
        // decoded as ANSI into a new managed string. The buffer keeps its pointer, and nothing is
        // freed here.
        Name = buffer.Name == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(buffer.Name);
        Kind = buffer.Kind;
        Flags = buffer.Flags;
        Left = buffer.Left;
        Top = buffer.Top;
        Right = buffer.Right;
        Bottom = buffer.Bottom;
        Row = buffer.Row;
        Column = buffer.Column;
        Depth = buffer.Depth;
        Layer = buffer.Layer;
        Style = buffer.Style;
        Weight = buffer.Weight;
        Alpha = buffer.Alpha;
        Red = buffer.Red;
        Green = buffer.Green;
        Blue = buffer.Blue;
        Group = buffer.Group;
        Owner = buffer.Owner;
        Order = buffer.Order;
        Visible = buffer.Visible;
        Locked = buffer.Locked;
        Scale = buffer.Scale;
        Offset = buffer.Offset;
        Tag = buffer.Tag;
        Bounds = buffer.Bounds;
        Mode = buffer.Mode;
        Matrix = buffer.Matrix;
        Start = buffer.Start;
        Length = buffer.Length;
        Step = buffer.Step;
        Range = buffer.Range;
        Vector = buffer.Vector;
        Shape = buffer.Shape;
        Index = buffer.Index;
        Count = buffer.Count;
        Capacity = buffer.Capacity;
    }

    /// <summary>
    /// Copies every field into the caller's buffer. Any pointer already in buffer.Name is replaced
    /// without being released, so call ReleaseNative between two writes to the same buffer.
    /// </summary>
    internal void WriteTo(ref NativeRecordBuffer buffer)
    {
        buffer.Id = Id;
        // A null Name stores a zero pointer, which FreeNativeString skips. Any other name goes
        // through StringMarshaller.ToHGlobalAnsi, and FreeNativeString later releases the result
        // with Marshal.FreeHGlobal.
        buffer.Name = Name == null ? IntPtr.Zero : StringMarshaller.ToHGlobalAnsi(Name);
        buffer.Kind = Kind;
        buffer.Flags = Flags;
        buffer.Left = Left;
        buffer.Top = Top;
        buffer.Right = Right;
        buffer.Bottom = Bottom;
        buffer.Row = Row;
        buffer.Column = Column;
        buffer.Depth = Depth;
        buffer.Layer = Layer;
        buffer.Style = Style;
        buffer.Weight = Weight;
        buffer.Alpha = Alpha;
        buffer.Red = Red;
        buffer.Green = Green;
        buffer.Blue = Blue;
        buffer.Group = Group;
        buffer.Owner = Owner;
        buffer.Order = Order;
        buffer.Visible = Visible;
        buffer.Locked = Locked;
        buffer.Scale = Scale;
        buffer.Offset = Offset;
        buffer.Tag = Tag;
        buffer.Bounds = Bounds;
        buffer.Mode = Mode;
        buffer.Matrix = Matrix;
        buffer.Start = Start;
        buffer.Length = Length;
        buffer.Step = Step;
        buffer.Range = Range;
        buffer.Vector = Vector;
        buffer.Shape = Shape;
        buffer.Index = Index;
        buffer.Count = Count;
        buffer.Capacity = Capacity;
    }

    /// <summary>
    /// Holds the same fields, in the same order, as the outer struct, but keeps the name as an
    /// IntPtr so this struct carries no managed string reference.
    /// </summary>
    internal struct NativeRecordBuffer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeStyle Kind;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Flags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Left;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Top;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Right;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Bottom;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Row;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Column;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Depth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Layer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Style;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Weight;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Alpha;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Red;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Green;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Blue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Group;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Owner;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Order;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Visible;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Locked;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Scale;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Offset;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeBounds Bounds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Mode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ByteBuffer Matrix;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Start;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Length;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Step;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeRange Range;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeVector Vector;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeShape Shape;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Index;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Capacity;

        /// <summary>
        /// Releases the name memory. A zero pointer is skipped, so a buffer written with a null
        /// Name can be released safely as a no-op.
        /// </summary>
        internal void FreeNativeString()
        {
            if (Name != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Name);
            }
        }
    }
}

[Guid("035f3ab4-482e-4e50-b41f-8a7f8bd8960b")]
internal partial class NativeHandle4 : NativeHandleBase
{
    /// <summary>
    /// Passes the raw handle straight to the base class without checking it. Only the explicit
    /// conversion below maps a zero handle to null.
    /// </summary>
    public NativeHandle4(IntPtr handle) : base(handle)
    {
    }

    /// <summary>
    /// Example: (NativeHandle4)IntPtr.Zero yields null, while any nonzero value yields a new
    /// wrapper. Two casts of the same pointer therefore give two distinct objects.
    /// </summary>
    public static explicit operator NativeHandle4(IntPtr handle)
    {
        if (!(handle == IntPtr.Zero))
        {
            return new NativeHandle4(handle);
        }
        return null;
    }

    /// <summary>
    /// Returns whatever GetHandleCore writes to its out parameter, which turns the out-style call
    /// into a plain return value.
    /// </summary>
    public IntPtr GetHandle()
    {
        IntPtr handle;
        GetHandleCore(out handle);
        return handle;
    }

    /// <summary>
    /// Returns the index that GetIndexCore writes to its out parameter, in the same way as
    /// GetHandle.
    /// </summary>
    public int GetIndex()
    {
        int index;
        GetIndexCore(out index);
        return index;
    }

    /// <summary>
    /// Forwards the value unchanged, with no range check on this side.
    /// </summary>
    public void SetIndex(int index)
    {
        SetIndexCore(index);
    }
}


/// <summary>
/// Immutable pairing of a PdfRectangle with a double weight. Both values are fixed at construction
/// and exposed only through the two getters.
/// </summary>
internal sealed class WeightedItem
{
    private readonly PdfRectangle item;
    private readonly double weight;

    /// <summary>
    /// No check is made on either argument, so a null rectangle or a NaN or negative weight is
    /// stored as given.
    /// </summary>
    internal WeightedItem(PdfRectangle item, double weight)
    {
        this.item = item;
        this.weight = weight;
    }

    public PdfRectangle GetItem()
    {
        return item;
    }

    public double GetWeight()
    {
        return weight;
    }
}




