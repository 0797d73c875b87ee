/*
 * Defines two fixed-layout particle structs whose sizes come from Marshal.SizeOf: a per-particle
 * state filled from a ParticleParams, and a vertex record copied whole from a VertexHolder.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SharpDX;

internal struct ParticleState : IParticleData
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public MotionState Motion;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float StartTime;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float Lifetime;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float Padding0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float Padding1;

	public void Load(ParticleParams a)
	{
		// Motion loads from the same params first, then cak and can supply the start time and
		// lifetime.
		Motion.Load(a);
		StartTime = a.cak;
		Lifetime = a.can;
	}

	[SpecialName]
	public int ByteSize()
	{
		return Marshal.SizeOf<ParticleState>(this);
	}
}

internal struct ParticleVertex : IVertexFormat
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public Vector2 Position;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Color;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Size;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Rotation;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public uint Flags;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float Padding0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float Padding1;

	[SpecialName]
	public int ByteSize()
	{
		// Sequential fields give 8+4+4+4+4 = 24 bytes, plus 8 of padding, so this returns 32.
		return Marshal.SizeOf<ParticleVertex>(this);
	}

	public void CopyFrom(VertexHolder a)
	{
		// Replaces every field, padding included, with the value held in bzl.
		this = a.bzl;
	}
}
