using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

internal sealed class NativeBuffer5
{
    internal struct NativeHeader
    {
        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Left;

        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Top;

        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Right;

        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Bottom;

        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Flags;

        [System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never)]
        public System.IntPtr Buffer;

        internal void Free()
        {
            // A zero Buffer means nothing was allocated.
            if (Buffer != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(Buffer);
            }
        }
    }

    public int[] Items;

    public int Left;

    public int Top;

    public int Right;

    public int Bottom;

    public int Flags;

    internal System.IntPtr Handle;

    internal void Release(ref NativeBuffer5.NativeHeader header)
    {
        header.Free();
    }

    internal void ReadFrom(ref NativeBuffer5.NativeHeader header)
    {
        Left = header.Left;
        Top = header.Top;
        Right = header.Right;
        Bottom = header.Bottom;
        Flags = header.Flags;
        // Only the pointer is taken over; Items is left unchanged.
        Handle = header.Buffer;
    }

    internal void WriteTo(ref NativeBuffer5.NativeHeader header)
    {
        header.Left = Left;
        header.Top = Top;
        header.Right = Right;
        header.Bottom = Bottom;
        header.Flags = Flags;
        header.Buffer = System.IntPtr.Zero;

        if (Items != null)
        {
            // Four bytes per int, so 10 items take 40 bytes. The block belongs to the header and
            // is released through Release. Buffer stays zero when Items is null.
            header.Buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(Items.Length * 4);
        }
    }
}
