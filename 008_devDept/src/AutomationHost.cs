/*
 * Wraps a native COM object identified by the class GUID and turns its status-returning calls into
 * bool results. Objects made with the parameterless constructor are created through
 * ComponentFactory and get a SessionHandle tied to this wrapper. Objects wrapped from an existing
 * pointer get no session until SetSession is called. Each Try method forwards to its matching Core
 * method and reports success when the returned ResourceOwner is zero. Overloads with an out
 * parameter also hand back that raw value.
 */
using SharpDX.Mathematics.Interop;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

[Guid("81BDCBCA-64D4-426d-AE8D-AD0147F4275C")]
internal partial class AutomationHost : SharpDX.ComObject
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private SessionHandle session;

	public AutomationHost()
	{
		this.Attach((ComObjectBase)ComponentFactory.Create(32));
		this.SetSession(new SessionHandle(this));
	}

	/// <summary>
	/// Wraps an existing native pointer without creating a SessionHandle, so GetSession returns
	/// null for this instance until SetSession supplies one.
	/// </summary>
	public AutomationHost(IntPtr pointer)
		: base(pointer)
	{
	}

	public static void EnsureAvailable()
	{
		// Returns without effect when PlatformCheck reports support; otherwise throws
		// InvalidStateException with a resource message and no format arguments.
		if (!PlatformCheck.IsSupported())
		{
			throw new InvalidStateException(ResourceStrings.GetString(984718500), new object[0]);
		}
	}

	public SessionHandle GetSession()
	{
		return this.session;
	}

	internal void SetSession(SessionHandle value)
	{
		this.session = value;
	}

	public bool TryCreate(int id, ContextHandle2 context, Brush2 first, Brush2 second, Brush2 third)
	{
		return this.CreateCore(id, context, first, second, third) == 0;
	}

	public bool TryCreate(int id, ContextHandle2 context, Brush2 first, Brush2 second, Brush2 third, out ResourceOwner result)
	{
		result = this.CreateCore(id, context, first, second, third);
		// Zero is the only success value; any other value reaches the caller through result, so
		// the failure code can be inspected.
		return result == (ResourceOwner)0;
	}

	public bool TryInsert(int id, ContextHandle2 context, Brush2 source, BufferLayout layout, ResourceType block, Brush2 target)
	{
		// The layout enum reaches InsertCore as its underlying int value.
		return this.InsertCore(id, context, source, (int)layout, block, target) == 0;
	}

	public bool TryInsert(int id, ContextHandle2 context, Brush2 source, BufferLayout layout, ResourceType block, Brush2 target, out ResourceOwner result)
	{
		result = this.InsertCore(id, context, source, (int)layout, block, target);
		return result == (ResourceOwner)0;
	}

	public bool TryAdd(int id, ContextHandle2 context, Brush2 source, Brush2 target)
	{
		return this.AddCore(id, context, source, target) == 0;
	}

	public bool TryAdd(int id, ContextHandle2 context, Brush2 source, Brush2 target, out ResourceOwner result)
	{
		result = this.AddCore(id, context, source, target);
		return result == (ResourceOwner)0;
	}

	public bool TryRead(int id, ContextHandle2 context, Brush2 source, bool flag, Pen2 pen)
	{
		// This overload discards the count that ReadCore produces.
		int count;
		// The bool is converted to RawBool, the interop boolean struct from
		// SharpDX.Mathematics.Interop that the native call expects.
		return this.ReadCore(id, context, source, (RawBool)flag, pen, out count) == 0;
	}

	public bool TryRead(int id, ContextHandle2 context, Brush2 source, bool flag, Pen2 pen, out int count)
	{
		return this.ReadCore(id, context, source, (RawBool)flag, pen, out count) == 0;
	}

	public bool TryRead(int id, ContextHandle2 context, Brush2 source, bool flag, Pen2 pen, out int count, out ResourceOwner result)
	{
		result = this.ReadCore(id, context, source, (RawBool)flag, pen, out count);
		return result == (ResourceOwner)0;
	}

	public bool TrySet(int id, ContextHandle2 context, Brush2 source, Brush2 target, bool flag)
	{
		return this.SetCore(id, context, source, target, (RawBool)flag) == 0;
	}

	public bool TrySet(int id, ContextHandle2 context, Brush2 source, Brush2 target, bool flag, out ResourceOwner result)
	{
		result = this.SetCore(id, context, source, target, (RawBool)flag);
		return result == (ResourceOwner)0;
	}

	public PackageInfo GetChild(int index)
	{
		// Passes 0 as the second argument of the two-argument GetChild overload.
		return this.GetChild(index, 0);
	}

	public static explicit operator AutomationHost(IntPtr pointer)
	{
		// A zero pointer yields null rather than a wrapper around IntPtr.Zero.
		if (pointer == IntPtr.Zero)
		{
			return null;
		}
		return new AutomationHost(pointer);
	}

	public int GetCount()
	{
		return this.GetCountCore();
	}
}
