using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

internal struct ScreenPoint : IItemProcessor
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public PointBase Anchor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Y;

	/// <summary>
	/// The reserved fields keep padding in the marshalled layout. They are never written here.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float reserved1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float reserved2;

	public void CopyFrom(PointSource source)
	{
		Anchor.__ncec1881d7f043a3efc08791a(source);
		X = source.xry;
		Y = source.xrz;
	}

	[SpecialName]
	public int GetProcessedCount()
	{
		// Reports the marshalled size of this struct, so adding, removing or reordering fields,
		// including the reserved ones, changes the value native code sees.
		return Marshal.SizeOf<ScreenPoint>(this);
	}
}
