using System;
using System.Runtime.InteropServices;


/// <summary>
/// Native interface wrapper.
/// </summary>
[Guid("cef08cfc-7b4f-4429-9624-2a690a933201")]
internal sealed partial class NativeInterfaceWrapper : ComInterfaceBase
{
	public NativeInterfaceWrapper(IntPtr IUnknownPtr)
		: base(IUnknownPtr)
	{ }

	/// <summary>
	/// Converts a native pointer into a NativeInterfaceWrapper.
	/// </summary>
	public static explicit operator NativeInterfaceWrapper(IntPtr IUnknownPtr)
	{
		// A zero pointer converts to null, so callers must check the result before use.
		return IUnknownPtr != IntPtr.Zero ? new NativeInterfaceWrapper(IUnknownPtr) : null;
	}

	/// <summary>
	/// Retrieves the primary state handle
	/// </summary>
	/// <returns>State handle</returns>
	public StateHandle GetPrimary()
	{
		StateHandle res;
		// The handle comes back through the out parameter of the native call.
		__GetPrimary(out res);
		return res;
	}

	/// <summary>
	/// Retrieves the secondary buffer handle
	/// </summary>
	/// <returns>Buffer handle</returns>
	public BufferHandle2 GetSecondary()
	{
		BufferHandle2 res;
		__GetSecondary(out res);
		return res;
	}
}
