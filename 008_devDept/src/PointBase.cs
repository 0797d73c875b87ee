/*
 * Value record that copies the rotation, the surface handle, and the brush and pen colors from a
 * PointSource into its Front and Back fields, and passes the context to its private state as well.
 * GetProcessedCount reports the struct's marshaled size in bytes.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

internal struct PointBase : IItemProcessor
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BaseState state;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Matrix Rotation;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public TripleHandle Surface;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Color4 Front;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Color4 Back;
	public int GetProcessedCount()
	{
		return Marshal.SizeOf<PointBase>(this);
	}
	public void CopyFrom(PointSource context)
	{
		this.state.__ncec1881d7f043a3efc08791a(context);
		Rotation = context.Rotation;
		Surface = context.Surface;
		Front = context.Brush;
		Back = context.Pen;
	}
}
