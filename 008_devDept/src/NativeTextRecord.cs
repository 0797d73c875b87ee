using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

internal struct NativeTextRecord
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Text;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Matrix4Data Kind;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Handle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Extra;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr Extra2;

	internal void FreeNative(ref NativeTextRecord.NativeTextBlock block)
	{
		block.FreeTextPointer();
	}

	internal void ReadFromNative(ref NativeTextRecord.NativeTextBlock block)
	{
		// A zero pointer reads back as null rather than an empty string, so null survives a
		// write-then-read round trip.
		Text = ((block.TextPointer == IntPtr.Zero) ? null : Marshal.PtrToStringAnsi(block.TextPointer));
		Kind = block.Kind;
		Handle = block.Handle;
		Extra = block.Extra;
		Extra2 = block.Extra2;
	}

	/// <summary>
	/// The string written here is a new native copy whenever Text is not null. The block then owns
	/// it and must be released through FreeNative once the native side is done with it.
	/// </summary>
	internal void WriteToNative(ref NativeTextRecord.NativeTextBlock block)
	{
		block.TextPointer = ((Text == null) ? IntPtr.Zero : StringMarshaller.abtb(Text));
		block.Kind = Kind;
		block.Handle = Handle;
		block.Extra = Extra;
		block.Extra2 = Extra2;
	}

	/// <summary>
	/// Mirrors NativeTextRecord field for field with the string held as a raw pointer. Field order must
	/// match the outer struct and the native layout.
	/// </summary>
	internal struct NativeTextBlock
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr TextPointer;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public Matrix4Data Kind;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr Handle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr Extra;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr Extra2;

		internal void FreeTextPointer()
		{
			// Freeing is skipped for a zero pointer, which is what a null Text writes. TextPointer
			// is not reset afterwards, so the same block must not be freed twice.
			if (TextPointer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(TextPointer);
			}
		}
	}
}
