/*
 * Ten public Vector4 colors form one block, and IntPoint is a plain pair of integer coordinates.
 * SetState overwrites the whole block at once from the given state's yzt value, and GetSlot
 * reports the block's marshaled size.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal struct LightColorBlock : IStateBinder
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Color0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Color1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Color2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Color3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Color4;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Color5;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Color6;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Color7;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Color8;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Vector4 Color9;

	[SpecialName]
	public int GetSlot()
	{
		// Marshal.SizeOf gives the unmanaged size: ten 16-byte vectors in sequential layout come
		// to 160 bytes.
		return Marshal.SizeOf<LightColorBlock>(this);
	}

	public void SetState(SourceState state)
	{
		// Assigning to this replaces all ten fields together, so no mix of old and new colors can
		// remain.
		this = state.yzt;
	}
}
internal struct IntPoint
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int X;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Y;

	public IntPoint(int x, int y)
	{
		X = x;
		Y = y;
	}
}
