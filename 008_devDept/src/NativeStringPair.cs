/*
 * Managed counterpart of NativeLayout, pairing a GradientFill with a string. WriteNative copies
 * the text into a newly allocated ANSI buffer, ReadNative copies it back, and FreeNative releases
 * the buffer, so each write needs exactly one matching free.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
internal struct NativeStringPair
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public GradientFill Fill;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] public string Text;

    internal void FreeNative(ref NativeLayout layout)
    {
        layout.FreeTextPointer();
    }

    internal void ReadNative(ref NativeLayout layout)
    {
        Fill = layout.Fill;
        // A zero pointer reads back as null, mirroring WriteNative, which writes a null string as
        // a zero pointer.
        Text = layout.TextPointer == System.IntPtr.Zero
            ? null
            : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(layout.TextPointer);
    }

    internal void WriteNative(ref NativeLayout layout)
    {
        layout.Fill = Fill;
        layout.TextPointer = Text == null ? System.IntPtr.Zero : SharpDX.Utilities.StringToHGlobalAnsi(Text);
    }

    internal struct NativeLayout
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public GradientFill Fill;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] public System.IntPtr TextPointer;

        /// <summary>
        /// Does not reset TextPointer after freeing it, so it must run only once for each
        /// allocation made by WriteNative.
        /// </summary>
        internal void FreeTextPointer()
        {
            if (TextPointer != System.IntPtr.Zero)
            {
                Marshal.FreeHGlobal(TextPointer);
            }
        }
    }
}
