/*
 * Holds a small block of offset, flag, range and count values that is replaced wholesale from the
 * frame's transparency-pass data.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using SharpDX;

internal struct RawBounds : IRenderTarget
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector2 Offset;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Flags;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float MinValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float MaxValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Count;

	/// <summary>
	/// The two padding floats bring the struct from 24 to 32 bytes, a multiple of 16.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float padding0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float padding1;

	public int GetIndex()
	{
		return Marshal.SizeOf(this);
	}

	public void Attach(FrameData frame)
	{
		// Overwrites every field, padding included, with the RawBounds value held in
		// frame.TransparencyPass.
		this = frame.TransparencyPass;
	}
}
