using System;
using System.Runtime.InteropServices;


/// <summary>
///  Wrapper of a native object.
/// </summary>
[Guid("ddf57cba-9543-46e4-a12b-f207a0fe7fed")]
public sealed class NativeObjectWrapper : ComHandleBase
{
	/// <summary>
	/// Constructor that registers the object in the given registry.
	/// </summary>
	/// <param name="registry">Registry that creates the native object.</param>
	public NativeObjectWrapper(ObjectRegistry registry)
		: base(IntPtr.Zero)
	{
		// The wrapper starts with a zero pointer, and the registry takes it from there.
		registry.Register(this);
	}

	/// <summary>
	/// Constructor that takes the native pointer.
	/// </summary>
	/// <param name="IUnknownPtr">Native pointer.</param>
	public NativeObjectWrapper(IntPtr IUnknownPtr)
		: base(IUnknownPtr)
	{ }


	/// <summary>
	/// Converts a native pointer into a NativeObjectWrapper.
	/// </summary>
	public static explicit operator NativeObjectWrapper(IntPtr IUnknownPtr)
	{
		// A zero pointer converts to null, not to an empty wrapper.
		return IUnknownPtr != IntPtr.Zero ? new NativeObjectWrapper(IUnknownPtr) : null;
	}
}
