/*
 * Wraps a native pointer in a managed object. The parameterless constructor starts from a zero
 * pointer and attaches a new session and inner state, while the pointer constructor and the
 * explicit cast only wrap an existing pointer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;



[Guid("02177241-69FC-400C-8FF1-93A44DF6861D")]
internal sealed partial class NativeWrapper : AutomationHost
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private NativeState inner;

	public NativeWrapper() : base(IntPtr.Zero)
	{
		ComponentFactory.ynu(32, this);
		SetSession(new SessionHandle(this));
		SetInner(new NativeState(this));
	}

	/// <summary>
	/// This constructor leaves inner unset, so GetInner returns null here.
	/// </summary>
	public NativeWrapper(IntPtr ptr) : base(ptr)
	{
	}

	public NativeResult2 FindItem(int index)
	{
		NativeError error;
		// The error output is discarded; callers needing it must use the two-argument overload.
		return FindItem(index, out error);
	}

	public NativeState GetInner()
	{
		return inner;
	}

	private void SetInner(NativeState value)
	{
		inner = value;
	}

	public static explicit operator NativeWrapper(IntPtr ptr)
	{
		// A zero pointer maps to null instead of an empty wrapper.
		return ((ptr != IntPtr.Zero) ? new NativeWrapper(ptr) : null);
	}
}






