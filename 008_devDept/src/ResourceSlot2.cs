/*
 * Pairs a ProxyWrapper with an int count, loaded from a nested Record that holds raw wrapper data
 * and a size. Release acts only on the record passed in; LoadFrom copies the record's size into
 * count.
 */
using devDept.Geometry;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;

internal struct ResourceSlot2
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public ProxyWrapper descriptor;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int count;

	internal void Release(ref ResourceSlot2.Record other)
	{
		other.ReleaseInner();
	}

	internal void LoadFrom(ref ResourceSlot2.Record other)
	{
		// The descriptor is reset to its default before Load fills it from the record's entry.
		this.descriptor = default(ProxyWrapper);
		this.descriptor.Load(ref other.entry);
		this.count = other.size;
	}

	internal struct Record
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ProxyWrapper.ProxyWrapperData entry;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public int size;

		internal void ReleaseInner()
		{
			this.entry.Release();
		}
	}
}
