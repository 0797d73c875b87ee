using System;
using System.Runtime.InteropServices;


/// <summary>
/// Native result wrapper.
/// </summary>
[Guid("1217d7a6-5039-418c-b042-9cbe256afd6e")]
internal partial class NativeResultWrapper : ComObjectBase
{
	/// <summary>
	/// The base starts with a zero pointer, and the factory creates the native object for this
	/// instance.
	/// </summary>
	public NativeResultWrapper(ResourceFactory factory, OutputDescriptor descriptor)
		: base(IntPtr.Zero)
	{
		factory.Create(ref descriptor, this);
	}

	public NativeResultWrapper(IntPtr IUnknownPtr)
		: base(IUnknownPtr)
	{ }

	/// <summary>
	/// Converts a native pointer into a NativeResultWrapper.
	/// </summary>
	public static explicit operator NativeResultWrapper(IntPtr IUnknownPtr)
	{
		// A zero pointer converts to null, never to a wrapper over zero.
		return IUnknownPtr != IntPtr.Zero ? new NativeResultWrapper(IUnknownPtr) : null;
	}

	/// <summary>
	/// Retrieves the output descriptor
	/// </summary>
	/// <returns>Output descriptor</returns>
	public OutputDescriptor GetResult()
	{
		OutputDescriptor res;
		// The descriptor is filled by the native call through the out parameter.
		__GetResult(out res);
		return res;
	}
}
