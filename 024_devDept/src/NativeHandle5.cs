/*
 * Wraps a native interface pointer: Open fetches it from a session by this type's Guid, and Find
 * fills a location record through a native call.
 */
using System;
using System.Runtime.InteropServices;

[Guid("cafcb56c-6ac3-4889-bf47-9e23bbd260ec")]
internal partial class NativeHandle5 : NativeText
{
	public NativeHandle5(IntPtr nativeInterface) : base(nativeInterface)
	{
	}
	public Location Find(ResourceKey elementType)
	{
		Find(out LocationInfo2 cenStruct, (int)elementType);
		return new Location(cenStruct.zth, cenStruct.ztg);
	}

	public Location Find(ResourceKey elementType, out MemoryHandle memory)
	{
		var locationStruct = Find(elementType);
		// The memory size is GetInfo().ParamB times jny; for example, 16 and 10 give 160 bytes.
		// GetInfo makes a new native query on each call.
		memory = new MemoryHandle(locationStruct.jnx, (long)(GetInfo().ParamB * locationStruct.jny), true, true);
		return locationStruct;
	}

	public static NativeHandle5 Open(SessionHandle session, int index)
	{
		session.rjg(index, NativeMemory.GetGuid(typeof(NativeHandle5)), out IntPtr pointer);
		return new NativeHandle5(pointer);
	}

	public static explicit operator NativeHandle5(IntPtr pointer)
	{
		// A zero pointer converts to null instead of a wrapper.
		return pointer != IntPtr.Zero ? new NativeHandle5(pointer) : null;
	}

	public SessionHandle2 GetInfo()
	{
		aabo(out SessionHandle2 info);
		return info;
	}
}
