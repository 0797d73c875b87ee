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
/// Managed counterpart of NativeNameBuffer; a null Name maps to a zero pointer both ways.
/// </summary>
internal struct NativeNameRecord
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Name;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Flags;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Length;

    internal void Release(ref NativeNameBuffer buffer)
    {
        buffer.FreeText();
    }

    internal void ReadFrom(ref NativeNameBuffer buffer)
    {
        Name = buffer.Text == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(buffer.Text);
        Flags = buffer.Flags;
        Length = buffer.Length;
    }

    internal void WriteTo(ref NativeNameBuffer buffer)
    {
        // Allocates unmanaged memory for the text; Release must run once per WriteTo to free it.
        buffer.Text = Name == null ? IntPtr.Zero : StringMarshaller.ToHGlobalAnsi(Name);
        buffer.Flags = Flags;
        buffer.Length = Length;
    }

    internal struct NativeNameBuffer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IntPtr Text;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Flags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Length;

        /// <summary>
        /// Frees only a non-zero pointer but leaves it set, so a second call would free it again.
        /// </summary>
        internal void FreeText()
        {
            if (Text != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Text);
            }
        }
    }
}
