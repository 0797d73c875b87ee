/*
 * Converts between a managed string-and-count record and its native form, which holds an ANSI
 * string pointer. ToNative allocates unmanaged memory for non-null text and FromNative reads it
 * back. FreeNative must be called on that buffer to release it, and null text maps to a zero
 * pointer in both directions.
 */
using System;
using System.Diagnostics;

internal struct NativeStringRecord
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Text;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Count;
	internal void FreeNative(ref NativeRecordBuffer value)
	{
		value.FreeBuffer();
	}
	internal void FromNative(ref NativeRecordBuffer value)
	{
		this.Text = (value.Pointer == IntPtr.Zero) ? null : System.Runtime.InteropServices.Marshal.PtrToStringAnsi(value.Pointer);
		this.Count = value.Count;
	}
	internal void ToNative(ref NativeRecordBuffer value)
	{
		value.Pointer = ((this.Text == null) ? IntPtr.Zero : SharpDX.Utilities.StringToHGlobalAnsi(this.Text));
		value.Count = this.Count;
	}

	internal struct NativeRecordBuffer
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr Pointer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Count;
		internal void FreeBuffer()
		{
			if (this.Pointer != IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(this.Pointer);
			}
		}
	}
}
