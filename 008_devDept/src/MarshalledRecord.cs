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
