/*
 * Mutable struct of text settings: font id, size, weight, leading, tracking, kerning, fill,
 * stroke, alignment, a shift vector, a prefix and a style, with a private ChunkData handle behind
 * GetHandle and SetHandle. DebuggerBrowsable Never hides every field from debugger windows.
 */
using System.Diagnostics;

internal struct TextStyle3 : ISurfaceKeyAccessor
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ChunkData handle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint FontId;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Size;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Weight;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Leading;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ushort Tracking;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Kerning;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public FillStyle Fill;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Stroke;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Alignment;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector33 Shift;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Prefix;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Style;

	public readonly ChunkData GetHandle()
	{
		return handle;
	}

	/// <summary>
	/// As this is a struct, setting the handle on a copy leaves every other copy unchanged.
	/// </summary>
	public void SetHandle(ChunkData value)
	{
		handle = value;
	}
}
