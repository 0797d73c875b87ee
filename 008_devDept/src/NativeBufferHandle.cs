/*
 * Wraps a native buffer through a COM pointer. Constructors either adopt an existing pointer or
 * ask a document to create the buffer into this object, optionally with the address of initial
 * data. Mapping methods return either a view or a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

[Guid("7C9DD65E-D3F7-4529-ACEE-785830ACDE35")]
internal sealed partial class NativeBufferHandle : NativeComBase
{
	public NativeBufferHandle(IntPtr pointer)
		: base(pointer)
	{
	}

	public NativeBufferHandle(DocumentHandle3 document, int size, BufferLayout layout, ExtraData data, bool enabled)
		: base(IntPtr.Zero)
	{
		// The enabled flag chooses Brush2.Enabled or Brush2.Disabled.
		document.CreateBuffer(size, (int)layout, enabled ? Brush2.Enabled : Brush2.Disabled, data, this, IntPtr.Zero);
	}

	public unsafe NativeBufferHandle(DocumentHandle3 document, int size, BufferLayout layout, ExtraData data, bool enabled, ref IntPtr initialData)
		: base(IntPtr.Zero)
	{
		// Pins initialData, so its address stays valid during the native call.
		fixed (IntPtr* pointer = &initialData)
		{
			document.CreateBuffer(size, (int)layout, enabled ? Brush2.Enabled : Brush2.Disabled, data, this, new IntPtr(pointer));
		}
	}

	public static explicit operator NativeBufferHandle(IntPtr pointer)
	{
		if (!(pointer == IntPtr.Zero))
		{
			return new NativeBufferHandle(pointer);
		}
		return null;
	}

	public BufferInfoBundle GetInfo()
	{
		QueryInfo(out var info);
		return info;
	}

	public BufferView MapBuffer(int offset, int size, BufferFlags flags)
	{
		// A size of zero maps GetInfo().Version bytes instead.
		if (size == 0)
		{
			size = GetInfo().Version;
		}
		MapBuffer(offset, size, out var pointer, flags);
		// The view is writable unless the ReadOnly flag is set.
		return new BufferView(pointer, (long)size, true, (flags & BufferFlags.ReadOnly) == 0);
	}

	public IntPtr GetBufferPointer(int offset, int size, BufferFlags flags)
	{
		if (size == 0)
		{
			size = GetInfo().Version;
		}
		MapBuffer(offset, size, out var pointer, flags);
		return pointer;
	}
}
