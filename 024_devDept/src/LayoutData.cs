using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
struct LayoutData
{
	[DebuggerBrowsable(
		DebuggerBrowsableState.Never)]
	public int
	Type;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public
		nint
		Data;
	[DebuggerBrowsable(
		DebuggerBrowsableState.Never)]
	public
		int
		Size;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public nint
		Extra;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int
		Flags;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public
		int
		Count;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public
		NativeHandleBase3
		Owner;
	internal void ReadFrom(
		ref LayoutData.LayoutDataNative native)
	{
	}

	internal void
		WriteTo(
		ref LayoutData.LayoutDataNative native)
	{
		native.Type =
			Type;

		native.Data =
			Data;

		native.Size =
			Size;

		native.Extra
			= Extra;

		native.Flags =
			Flags;

		native.Count =
			Count;

		native.Owner =
			NativeObject.
			GetCallbackHandle<NativeHandleBase3>(Owner);
	}

	[StructLayout(
		LayoutKind.Sequential,
		CharSet = CharSet.Unicode)]
	internal struct LayoutDataNative
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int Type;
		[DebuggerBrowsable(
			DebuggerBrowsableState.Never)]
		public
			nint
			Data;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public
			int
			Size;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public nint
			Extra;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int
			Flags;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int
			Count;

		[DebuggerBrowsable(
			DebuggerBrowsableState.Never)]
		public
			nint
			Owner;
	}
}
