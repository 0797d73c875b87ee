/*
 * Mutable struct with render settings: a transform, a layer, vertices, current, previous, target
 * and history frames, size, camera vectors, near and far distances, field of view and labels, plus
 * a private ChunkData handle. DebuggerBrowsable Never hides each field from debugger variable
 * windows. As a value type, assigning it copies every field, but copies still share the same
 * arrays and Frame2 objects.
 */
using System.Diagnostics;

internal struct RenderState2 : ISurfaceKeyAccessor
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ChunkData handle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public HeaderBlock2 Transform;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Layer;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Mode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector33[] Vertices;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Frame2 Current;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Slot;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Frame2[] History;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Width;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Height;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Tag;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Frame2 Previous;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Phase;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public char Symbol;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Depth;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Samples;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Frame2 Target;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Budget;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector33 Camera;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector33 Ambient;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector33 Focus;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Near;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Far;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public double Fov;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Caption;

	/// <summary>
	/// Being readonly, this getter can run on readonly instances without the struct first being
	/// copied.
	/// </summary>
	public readonly ChunkData GetHandle()
	{
		return handle;
	}

	/// <summary>
	/// Changes only the instance it runs on; on a copy, such as an element read from a List, the
	/// stored original keeps its old handle.
	/// </summary>
	public void SetHandle(ChunkData value)
	{
		handle = value;
	}
}
