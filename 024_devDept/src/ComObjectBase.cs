using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
[Guid("00000000-0000-0000-C000-000000000046")]
internal class ComObjectBase : NativeObject, IHandleProvider, IDisposableChain, IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static Action<string> LogAction = message => { };

	ComInterface2 IHandleProvider.QueryHandle(ref global::System.Guid iid, out IntPtr pointer)
	{
		return (ComInterface2)Marshal.QueryInterface(GetHandle(), in iid, out pointer);
	}

	/// <summary>
	/// This calls AddRef, so every call raises the native count by one and has to be paired with a
	/// Release.
	/// </summary>
	int IHandleProvider.GetRefCount()
	{
		if (GetHandle() == IntPtr.Zero)
		{
			throw new InvalidOperationException(StringTable.lha(873905399));
		}
		return Marshal.AddRef(GetHandle());
	}

	int IHandleProvider.Release()
	{
		if (GetHandle() == IntPtr.Zero)
		{
			throw new InvalidOperationException(StringTable.lha(873905399));
		}
		return Marshal.Release(GetHandle());
	}

	/// <summary>
	/// Unlike GetInterfacePointer, this passes the query result to aitp().
	/// </summary>
	public virtual void QueryInterface(global::System.Guid iid, out IntPtr pointer)
	{
		((IHandleProvider)this).QueryHandle(ref iid, out pointer).aitp();
	}

	/// <summary>
	/// The query result is ignored, so a failed query gives back whatever pointer was written,
	/// which starts as IntPtr.Zero.
	/// </summary>
	public virtual IntPtr GetInterfacePointer(global::System.Guid iid)
	{
		IntPtr pointer = IntPtr.Zero;
		((IHandleProvider)this).QueryHandle(ref iid, out pointer);
		return pointer;
	}

	/// <summary>
	/// True if the two are equal or wrap the same native pointer. A single null argument gives
	/// false.
	/// </summary>
	public static bool AreSameObject<T>(T first, T second) where T : ComObjectBase
	{
		if (Equals(first, second))
		{
			return true;
		}
		if ((object)first == null || (object)second == null)
		{
			return false;
		}
		return first.GetHandle() == second.GetHandle();
	}

	/// <summary>
	/// Replaces this handle with the interface that source exposes for this type's GUID.
	/// </summary>
	protected void AssignFrom<T>(T source) where T : ComObjectBase
	{
		source.QueryInterface(NativeMemory.GetGuid(GetType()), out var pointer);
		SetHandle(pointer);
	}

	protected override void OnHandleReleasing()
	{
		if (FeatureFlags.LegacyMode)
		{
			TrackedRegistry.Unregister(this);
		}
	}

	protected override void OnHandleReleased(IntPtr handle)
	{
		if (FeatureFlags.LegacyMode)
		{
			TrackedRegistry.Register(this);
		}
	}

	public static explicit operator ComObjectBase?(nint a)
	{
		if (!(a == IntPtr.Zero))
		{
			return new ComObjectBase(a);
		}
		return null;
	}

	public ComObjectBase(object comObject)
	{
		SetHandle(Marshal.GetIUnknownForObject(comObject));
	}

	protected ComObjectBase()
	{
	}

	public ComObjectBase(nint handle)
		: base(handle)
	{
	}
}
