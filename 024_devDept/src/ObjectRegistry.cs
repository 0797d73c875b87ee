/*
 * A wrapper over an existing native pointer with its own GUID attribute; explicitly converting
 * IntPtr.Zero gives null rather than a wrapper.
 */
using System;
using System.Runtime.InteropServices;

[Guid("CAC701EE-80FC-4122-8242-10B39C8CEC34")]
internal sealed class ObjectRegistry : ComObjectBase
{
	public ObjectRegistry(IntPtr nativePointer) : base(nativePointer)
	{
	}

	public static explicit operator ObjectRegistry(IntPtr nativePointer)
	{
		if (nativePointer != IntPtr.Zero)
		{
			return new ObjectRegistry(nativePointer);
		}
		return null;
	}
}
