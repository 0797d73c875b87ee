/*
 * Decorates a struct ISegmentSink. Each Accept is forwarded to the inner sink, and then the value
 * from name.egj() is kept as lastSnapshot.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

/// <summary>
/// inner is held by value, so Accept changes only this copy of the wrapper. A copied wrapper keeps
/// its own separate state.
/// </summary>
internal struct Wrapper<T0> : ISegmentSink where T0 : struct, ISegmentSink
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public T0 inner;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public SharpDX.Matrix lastSnapshot;

	public void Accept(FloatSource name)
	{
		this.inner.Accept(name);
		this.lastSnapshot = name.egj();
	}

	[SpecialName]
	public int GetOrder()
	{
		// Returns the unmanaged size of this struct as reported by Marshal.SizeOf.
		return Marshal.SizeOf<Wrapper<T0>>(this);
	}
}
