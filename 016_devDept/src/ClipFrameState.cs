/*
 * Copies one frame's clip planes, scene flags and view size into a fixed sequence of Vector4 and
 * float fields. Attach fills every field from a FrameData, and GetIndex reports the struct's
 * marshalled byte size, so adding, removing or reordering fields changes that value.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using devDept.Geometry;
using SharpDX;

internal struct ClipFrameState : IRenderTarget
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 Corner0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 Corner1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 Corner2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 Corner3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 Corner4;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 Corner5;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector4 FlagBits;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float IsClipped;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float IsAlphaBlended;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float ViewWidth;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float ViewHeight;

	public int GetIndex()
	{
		// Returns the marshalled size of the whole struct in bytes rather than a position.
		return Marshal.SizeOf(this);
	}

	public void Attach(FrameData frame)
	{
		// frame.ClipPlanes needs at least six entries; entries 0 to 5 map to Corner0 to Corner5 in
		// order.
		Corner0 = frame.ClipPlanes[0];
		Corner1 = frame.ClipPlanes[1];
		Corner2 = frame.ClipPlanes[2];
		Corner3 = frame.ClipPlanes[3];
		Corner4 = frame.ClipPlanes[4];
		Corner5 = frame.ClipPlanes[5];
		for (int i = 0; i < 4; i++)
		{
			// Component i of FlagBits becomes 1 when Scene bit i is set, otherwise 0; for example
			// i = 2 tests flag value 4.
			FlagBits[i] = (float)(FlagsHelper.IsSet(frame.Scene, (Scene)(1 << i)) ? 1 : 0);
		}
		// IsClipped and IsAlphaBlended come from the ReceiveNativeShadows and ReceiveMappedShadows
		// flags, stored as 1 or 0.
		IsClipped = ((FlagsHelper.IsSet(frame.Scene, Scene.ReceiveNativeShadows)) ? 1 : 0);
		IsAlphaBlended = ((FlagsHelper.IsSet(frame.Scene, Scene.ReceiveMappedShadows)) ? 1 : 0);
		ViewWidth = frame.ViewSize.Width;
		ViewHeight = frame.ViewSize.Height;
	}
}
