/*
 * Mirrors a native buffer record in a managed object that frees the element block it points to.
 * ReadNative and WriteNative copy the fields across, turning the ANSI name pointer into a string
 * and back. Elements is copied as a bare pointer, so both sides refer to the same block. ToArray
 * reads ElementCount native pairs from that block into NativeStringPair objects. Dispose frees
 * each pair's text and then the block itself.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal sealed class NativeBuffer4 : CallbackBase
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public NativeUnion Descriptor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal IntPtr Elements;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Handle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int ElementCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Context;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Tag;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntPtr Reserved;

    public NativeBuffer4()
    {
    }

    internal void ReleaseNative(ref NativeBufferEntry @ref)
    {
        @ref.FreeName();
    }

    internal void ReadNative(ref NativeBufferEntry @ref)
    {
        // Because Elements takes the same pointer as @ref.Data, disposing this object later frees
        // the block the native record points to.
        Name = @ref.NamePtr == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(@ref.NamePtr);
        Descriptor = @ref.Descriptor;
        Elements = @ref.Data;
        Handle = @ref.Handle;
        ElementCount = @ref.Count;
        Context = @ref.Context;
        Tag = @ref.Tag;
        Reserved = @ref.Reserved;
    }

    internal void WriteNative(ref NativeBufferEntry @ref)
    {
        // The name copy is allocated here and stays until ReleaseNative frees it.
        @ref.NamePtr = Name == null ? IntPtr.Zero : StringMarshaller.StringToHGlobalAnsi(Name);
        @ref.Descriptor = Descriptor;
        @ref.Data = Elements;
        @ref.Handle = Handle;
        @ref.Count = ElementCount;
        @ref.Context = Context;
        @ref.Tag = Tag;
        @ref.Reserved = Reserved;
    }

    public NativeStringPair[] ToArray()
    {
        // Both arrays are sized ElementCount, so a zero count returns an empty array without
        // touching Elements.
        var result = new NativeStringPair[ElementCount];
        NativeStringPair.NativeLayout[] nativeData = new NativeStringPair.NativeLayout[ElementCount];
        if ((ElementCount > 0))
        {
            // Copies ElementCount native layouts starting at Elements, and each is then converted
            // through its own ReadNative.
            StringMarshaller.Read(this.Elements, nativeData, 0, ElementCount);
            for (int i = 0; i < nativeData.Length; i++)
            {
                NativeStringPair.NativeLayout struct1 = nativeData[i];
                var refreturns = new NativeStringPair();
                refreturns.ReadNative(ref struct1);
                result[i] = refreturns;
            }
        }
        return result;
    }

    protected override void Dispose(bool disposing)
    {
        // Frees the native memory whether or not disposing is true.
        FreeElements();
    }

    private unsafe void FreeElements()
    {
        // Elements and ElementCount are reset after freeing, so a later call finds a zero pointer
        // and does nothing.
        if (Elements != IntPtr.Zero)
        {
            for (int i = 0; i < ElementCount; i++)
            {
                ((NativeStringPair.NativeLayout*)Elements.ToPointer())[i].FreeTextPointer();
            }
            Marshal.FreeHGlobal(Elements);
            Elements = IntPtr.Zero;
            ElementCount = 0;
        }
    }

    internal struct NativeBufferEntry
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr NamePtr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public NativeUnion Descriptor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Data;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Handle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Count;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Context;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Tag;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Reserved;

        internal void FreeName()
        {
            if ((NamePtr != IntPtr.Zero))
                Marshal.FreeHGlobal(NamePtr);
        }
    }
}
