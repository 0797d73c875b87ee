/*
 * Pairs a managed record with a native layout of the same fields. ReadNative copies
 * NativeRecordData into this struct and turns TextPtr into an ANSI string. WriteNative copies the
 * fields back and marshals Text to a pointer. FreeNative releases that pointer.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct NativeRecord3
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public cbt Style;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bum Color;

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
	public string Text;

	/// <summary>
	/// Only the passed data is touched. FreeText frees with Marshal.FreeHGlobal, so TextPtr must
	/// come from an HGlobal allocation.
	/// </summary>
	internal void FreeNative(ref NativeRecord3.NativeRecordData data)
	{
		data.FreeText();
	}

	internal void ReadNative(ref NativeRecord3.NativeRecordData data)
	{
		Style = data.Style;
		Color = data.Color;
		Left = data.Left;
		Top = data.Top;
		Right = data.Right;
		Bottom = data.Bottom;
		Flags = data.Flags;
		// A zero pointer maps to a null string, so a null Text means no native text was present.
		Text = ((data.TextPtr == IntPtr.Zero) ? null : Marshal.PtrToStringAnsi(data.TextPtr));
	}

	internal void WriteNative(ref NativeRecord3.NativeRecordData data)
	{
		data.Style = Style;
		data.Color = Color;
		data.Left = Left;
		data.Top = Top;
		data.Right = Right;
		data.Bottom = Bottom;
		data.Flags = Flags;
		// Null Text writes IntPtr.Zero, which FreeText skips. Any other text gets a pointer from
		// StringMarshaller.abtb for the native side to read.
		data.TextPtr = ((Text == null) ? IntPtr.Zero : StringMarshaller.abtb(Text));
	}

	internal struct NativeRecordData
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public cbt Style;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public bum Color;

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
		public IntPtr TextPtr;

		internal void FreeText()
		{
			if (TextPtr != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(TextPtr);
			}
		}
	}
}
