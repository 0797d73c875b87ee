/*
 * Wraps an existing native handle, with null for a zero handle, and ApplyTo passes its entity on
 * to a single native call.
 */
using System;
using System.Runtime.InteropServices;



[Guid("f2e9edc1-d307-4525-9886-0fafaa44163c")]
internal partial class ComInterfaceWrapper : ComObjectBase
{

	public ComInterfaceWrapper(nint handle) : base(handle)
	{
	}


	public static explicit operator ComInterfaceWrapper(nint handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new ComInterfaceWrapper(handle);
		}
		return null;
	}


	public void ApplyTo(NativeEntityHandle entity)
	{
		this.vqm(entity);
	}
}
