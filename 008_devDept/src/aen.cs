using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Ten colour values laid out in sequence, copied wholesale from a SourceState.
/// </summary>
internal struct ResourceTable : IStateBinder
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue Color0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue Color1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue Color2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue Color3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue Color4;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue Color5;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue Color6;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue Color7;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue Color8;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ColorValue Color9;

	[SpecialName]
	public int GetSlot()
	{
		// Returns the marshalled size in bytes, not an index.
		return Marshal.SizeOf<ResourceTable>(this);
	}

	public void CopyFrom(SourceState state)
	{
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
