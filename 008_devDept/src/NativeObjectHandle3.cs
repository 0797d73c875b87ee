/*
 * Wraps a native COM pointer as a SharpDX ComObject. It exposes three integers and three related
 * objects through the z-named members, with the objects returned through out parameters.
 */
using System;
using System.Runtime.InteropServices;

[Guid("7ed943dd-52e8-40b5-a8d8-76685c406330")]
internal partial class NativeObjectHandle3 : SharpDX.ComObject
{
	public NativeObjectHandle3(IntPtr pointer)
		: base(pointer)
	{
	}

	public static explicit operator NativeObjectHandle3(IntPtr pointer)
	{
		// A zero pointer converts to null instead of to a wrapper around nothing.
		if (!(pointer == IntPtr.Zero))
		{
			return new NativeObjectHandle3(pointer);
		}
		return null;
	}

	public int GetWidth()
	{
		return zic();
	}

	public int GetHeight()
	{
		return zie();
	}

	public int GetDepth()
	{
		return zif();
	}

	public DocumentHandle3 GetDevice()
	{
		zig(out var device);
		return device;
	}

	public NativeDescriptor GetContext()
	{
		zij(out var context);
		return context;
	}

	public NativeBufferHandle GetSurface()
	{
		zik(out var surface);
		return surface;
	}
}
