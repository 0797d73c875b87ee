/*
 * Pairs a ProxyWrapper with three native pointers, filled from a nested Record that holds raw
 * wrapper data and the same three pointers. LoadFrom copies a record in. Release releases only the
 * record's wrapper data and leaves this struct's fields untouched.
 */
using System;
using System.Diagnostics;

internal struct ResourceBinding2
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ProxyWrapper descriptor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr primaryHandle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr secondaryHandle;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public IntPtr tertiaryHandle;

	internal void Release(ref ResourceBinding2.Record other)
	{
		other.ReleaseInner();
	}

	internal void LoadFrom(ref ResourceBinding2.Record other)
	{
		// Resetting first means Load starts from a default descriptor rather than one left over
		// from an earlier load.
		this.descriptor = default(ProxyWrapper);
		this.descriptor.Load(ref other.entry);
		this.primaryHandle = other.primaryPointer;
		this.secondaryHandle = other.secondaryPointer;
		this.tertiaryHandle = other.tertiaryPointer;
	}

	internal struct Record
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProxyWrapper.ProxyWrapperData entry;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr primaryPointer;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr secondaryPointer;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public IntPtr tertiaryPointer;

		internal void ReleaseInner()
		{
			this.entry.Release();
		}
	}
}
