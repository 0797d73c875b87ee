using System;
using System.Runtime.InteropServices;

/// <summary>A base class for managed COM wrappers.</summary>
internal class ComObject : ComObjectBase, IUnknownProxy
{
	public ComObject(IntPtr pointer)
		: base(pointer)
	{
	}

	public ComObject(object instance)
	{
		// GetIUnknownForObject adds a reference, which the wrapper then owns.
		wtq(Marshal.GetIUnknownForObject(instance));
	}

	protected ComObject()
	{
	}

	/// <summary>
	/// Throws on a failing HRESULT. GetInterface is the form that does not throw.
	/// </summary>
	public virtual void QueryInterface(Guid iid, out IntPtr pointer)
	{
		((IUnknownProxy)this).ResolveInterface(ref iid, out pointer).adpg();
	}

	/// <summary>Queries the interface with the specified identifier and returns its pointer.</summary>
	/// <param name="iid">The unique identifier of the queried interface.</param>
	/// <returns>Access to the requested interface.</returns>
	public virtual IntPtr GetInterface(Guid iid)
	{
		// A failed query leaves the pointer zero rather than throwing.
		IntPtr pointer = IntPtr.Zero;
		((IUnknownProxy)this).ResolveInterface(ref iid, out pointer);
		return pointer;
	}

	/// <summary>Compares two <see cref="ComObject" /> instances using COM rules.</summary>
	/// <typeparam name="T">A type inheriting from <see cref="ComObject" />.</typeparam>
	/// <param name="first">The first COM object to compare.</param>
	/// <param name="second">The second COM object to compare.</param>
	/// <returns><see langword="true" /> if the COM objects are the same; otherwise, <see langword="false" />.</returns>
	public static bool SameObject<T>(T first, T second) where T : ComObject
	{
		// Reference equality or both null counts as the same. Otherwise the raw pointers are
		// compared, which matches COM identity only when both hold the same interface.
		if (object.Equals(first, second))
		{
			return true;
		}
		if (first == null || second == null)
		{
			return false;
		}
		return first.wtp() == second.wtp();
	}

	public static explicit operator ComObject(IntPtr pointer)
	{
		if (pointer != IntPtr.Zero)
		{
			return new ComObject(pointer);
		}
		return null;
	}

	protected void AttachTo<T>(T target) where T : ComObject
	{
		// Queries the target for the interface named by this type's GUID and adopts the resulting
		// pointer.
		target.QueryInterface(StringMarshaller.abst(GetType()), out var pointer);
		wtq(pointer);
	}

	ResourceOwner IUnknownProxy.ResolveInterface(ref Guid iid, out IntPtr pointer)
	{
		return (ResourceOwner)Marshal.QueryInterface(wtp(), ref iid, out pointer);
	}

	int IUnknownProxy.Retain()
	{
		if (wtp() == IntPtr.Zero)
		{
			throw new InvalidOperationException(ResourceStrings.GetString(984714544));
		}
		return Marshal.AddRef(wtp());
	}

	int IUnknownProxy.Release()
	{
		if (wtp() == IntPtr.Zero)
		{
			throw new InvalidOperationException(ResourceStrings.GetString(984714544));
		}
		return Marshal.Release(wtp());
	}

	/// <summary>
	/// Creation and release are reported to akm only while bot.yzf is set.
	/// </summary>
	protected override void OnAcquire()
	{
		if (bot.yzf)
		{
			akm.pcf(this);
		}
	}

	protected override void OnRelease(IntPtr pointer)
	{
		if (bot.yzf)
		{
			akm.pcd(this);
		}
	}
}
