using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal struct MarshalledRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public clj Details;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Start;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Length;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bwh Kind;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ayo Style;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Offset;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Count;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Limit;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Handle;

    /// <summary>
    /// Call this after the native side is done with a buffer filled by WriteToNative, or the name
    /// string stays allocated.
    /// </summary>
    internal void ReleaseNative(ref MarshalledRecord.NativeBuffer @ref)
    {
        @ref.FreeNative();
    }

    internal void ReadFromNative(ref MarshalledRecord.NativeBuffer @ref)
    {
        // A zero pointer maps back to null, matching WriteToNative, so a null name survives a
        // round trip through native memory.
        Name = @ref.Name == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(@ref.Name);
        Details = @ref.Details;
        Start = @ref.Start;
        Length = @ref.Length;
        Kind = @ref.Kind;
        Style = @ref.Style;
        Index = @ref.Index;
        Offset = @ref.Offset;
        Flags = @ref.Flags;
        Count = @ref.Count;
        Limit = @ref.Limit;
        Handle = @ref.Handle;
    }

    internal void WriteToNative(ref MarshalledRecord.NativeBuffer @ref)
    {
        // Name is copied into newly allocated unmanaged memory on every call; a null Name writes
        // IntPtr.Zero so FreeNative has nothing to release for it.
        @ref.Name = Name == null ? IntPtr.Zero : StringMarshaller.abtb(Name);
        @ref.Details = Details;
        @ref.Start = Start;
        @ref.Length = Length;
        @ref.Kind = Kind;
        @ref.Style = Style;
        @ref.Index = Index;
        @ref.Offset = Offset;
        @ref.Flags = Flags;
        @ref.Count = Count;
        @ref.Limit = Limit;
        @ref.Handle = Handle;
    }

    /// <summary>
    /// Mirrors MarshalledRecord field for field, with the name held as a pointer to an ANSI string;
    /// field order must stay the same as the outer struct.
    /// </summary>
    internal struct NativeBuffer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public clj Details;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Start;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Length;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bwh Kind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ayo Style;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Index;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Offset;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Flags;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Limit;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Handle;

        /// <summary>
        /// Releases only the name string with FreeHGlobal; Handle and the other fields are left
        /// alone. Calling it twice without clearing Name would free the same block twice.
        /// </summary>
        internal void FreeNative()
        {
            if (Name != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Name);
            }
        }
    }
}

internal sealed class ClosePathValue : ExportBase
{
    public const string Symbol = "h";

    private ClosePathValue()
    {
    }

    /// <summary>
    /// The private constructor makes this the only instance, so tokens can be compared by
    /// reference.
    /// </summary>
    public static readonly ClosePathValue Instance = new ClosePathValue();

    [SpecialName]
    public string Label()
    {
        return ResourceStrings.GetString(984692607);
    }

    public void ApplyValue(Visitor visitor)
    {
        Nullable<Point2D2> result;
        // The point is passed on only when the visitor returns a value; a null result leaves the
        // visitor unchanged.
        if ((result = visitor.__n37f2caf3283b20815039bda0()).HasValue)
        {
            visitor.__n630ef6aaaa347af730a4e9a7(result.Value);
        }
    }

    public void Serialize(System.IO.Stream stream)
    {
        // The label is written followed by a false byte; readers of this stream must expect both
        // in that order.
        StreamWriterExtensions.WriteText(stream, ResourceStrings.GetString(984692607), false);
        StreamWriterExtensions.WriteFalseByte(stream);
    }

    public override string ToString()
    {
        return ResourceStrings.GetString(984692607);
    }
}

internal static class BlobResolver
{
    /// <summary>
    /// The temporary flag picks which table is searched; a string entry is tried before a text
    /// entry, and null is returned when neither exists.
    /// </summary>
    private static byte[] ResolveBytes(ValueDictionary values, ComponentKind kind, bool temporary)
    {
        ComponentTypes type = temporary ? ComponentTypes.tmp : ComponentTypes.tgr;

        StringItem item;

        if (LookupExtensions.TryGetTable(values, type, kind, out item))
        {
            return ByteEncoder.GetBytes(item.GetValue());
        }

        TextItem text;

        if (LookupExtensions.TryGetTable(values, type, kind, out text))
        {
            return Enumerable.ToArray<byte>(text.xvu());
        }

        return null;
    }
}
