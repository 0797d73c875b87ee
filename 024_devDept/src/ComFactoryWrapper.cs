/*
 * Wraps a SharpDX COM object for the interface with this Guid, either created through
 * ComInterop.TryCreateInstance or built from an existing handle. Create and the cast on a zero
 * handle both return null instead of throwing.
 */
using System;
using System.Runtime.InteropServices;



[Guid("119E7452-DE9E-40fe-8806-88F90C12B441")]
internal class ComFactoryWrapper : SharpDX.ComObject
{

	public ComFactoryWrapper(nint handle) : base(handle)
	{
	}


	public static ComFactoryWrapper Create()
	{
		nint handle;
		if (!ComInterop.TryCreateInstance<ComFactoryWrapper>(out handle))
		{
			return null;
		}
		return new ComFactoryWrapper(handle);
	}


	public static explicit operator ComFactoryWrapper(nint handle)
	{
		if (!(handle == IntPtr.Zero))
		{
			return new ComFactoryWrapper(handle);
		}
		return null;
	}
}
