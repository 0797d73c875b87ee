using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

internal struct RenderState : IStateBinder
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector2 FirstVector;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector2 SecondVector;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue FirstSlot;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue SecondSlot;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue ThirdSlot;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue FourthSlot;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Width;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Height;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float ScaleX;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float ScaleY;

	[SpecialName]
	public int GetSlot()
	{
		// Same rule as ScreenPoint: the value is the marshalled size, so field changes alter it.
		return Marshal.SizeOf<RenderState>(this);
	}

	public void CopyFrom(SourceState source)
	{
		// Overwrites every field at once from the source's copy of the struct.
		this = source.yzv;
	}
}
