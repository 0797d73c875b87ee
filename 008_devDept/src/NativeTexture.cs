/*
 * Wraps a native texture resource and sends construction, loading, data access and callbacks
 * through NativeBridge and document calls. Each constructor starts the wrapper with a zero pointer
 * and passes this instance to document.fmy. The Load overloads fill in defaults and each funnels
 * into one full overload. The defaults are -1 sizes and filters, Brush2.Unknown, zero options, and
 * a stream size of 0. ReadData returns a HandleRange from the native output and can also build a
 * BufferView over it. WriteData passes the resource, and optionally a region, back.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

[Guid("FFF32F81-D953-473a-9223-93D652ABA93F")]
internal sealed partial class NativeTexture : NativeHandleWrapper2
{
	public NativeTexture(DocumentHandle3 document, int width, int height, BufferLayout layout, Brush2 brush, ExtraData extra = ExtraData.Managed)
		: base(IntPtr.Zero)
	{
		// The base starts at IntPtr.Zero, and fmy receives this instance as its output target with
		// no initial data.
		document.fmy(width, height, (int)layout, brush, extra, this, IntPtr.Zero);
	}

	public unsafe NativeTexture(DocumentHandle3 document, int width, int height, BufferLayout layout, Brush2 brush, ExtraData extra, ref IntPtr initialData)
		: base(IntPtr.Zero)
	{
		// initialData is pinned so its address stays fixed while fmy uses it. The pin ends when
		// the fixed block exits.
		fixed (IntPtr* value = &initialData)
		{
			document.fmy(width, height, (int)layout, brush, extra, this, (IntPtr)value);
		}
	}

	public NativeTexture(IntPtr pointer)
		: base(pointer)
	{
	}

	public static ImageRef CreateDescriptor(DocumentHandle3 document, int width, int height, BufferLayout layout, Brush2 brush, ExtraData extra)
	{
		ImageRef result = default(ImageRef);
		// Width goes into Index and height into Flags. These and adty are passed by ref to mft, so
		// the returned descriptor holds whatever mft leaves in them.
		result.Index = width;
		result.adty = brush;
		result.Flags = height;
		NativeBridge.mft(document, ref result.Index, ref result.Flags, (int)layout, ref result.adty, extra);
		return result;
	}

	public void SetCallback(CompareHandler handler)
	{
		// The GCHandle is freed as soon as mfz returns, so the IntPtr passed to it is valid only
		// during that call.
		GCHandle gCHandle = GCHandle.Alloc(handler);
		try
		{
			NativeBridge.mfz(this, (NativePointer)NativeCallbacks2.afis, GCHandle.ToIntPtr(gCHandle));
		}
		finally
		{
			gCHandle.Free();
		}
	}

	public void SetCallback(ShaderBinding binding)
	{
		NativeBridge.mif(this, binding);
	}

	public HandleRange ReadData(bgh resource, int subresource, BufferFlags flags)
	{
		NativeSize outputData;
		// No region is passed here, unlike the NativeRect2 overloads. The vps and vpr of
		// outputData become the returned range.
		zhh(resource, subresource, out outputData, IntPtr.Zero, flags);
		return new HandleRange(outputData.vps, outputData.vpr);
	}

	public HandleRange ReadData(bgh resource, int subresource, BufferFlags flags, out BufferView view)
	{
		NativeSize outputData;
		zhh(resource, subresource, out outputData, IntPtr.Zero, flags);
		// The view length is vpr times zhq(subresource).lhl, so 256 by 64 gives 16384. The view is
		// readable, and writable unless flags contain ReadOnly.
		view = new BufferView(outputData.vps, (long)(outputData.vpr * zhq(subresource).lhl), canRead: true, (flags & BufferFlags.ReadOnly) == 0);
		return new HandleRange(outputData.vps, outputData.vpr);
	}

	public unsafe HandleRange ReadData(bgh resource, int subresource, NativeRect2 region, BufferFlags flags)
	{
		NativeSize outputData;
		// region is a by-value parameter on the stack, so its address is valid only for the
		// duration of the zhh call.
		zhh(resource, subresource, out outputData, new IntPtr((void*)(&region)), flags);
		return new HandleRange(outputData.vps, outputData.vpr);
	}

	public unsafe HandleRange ReadData(bgh resource, int subresource, NativeRect2 region, BufferFlags flags, out BufferView view)
	{
		NativeSize outputData;
		zhh(resource, subresource, out outputData, new IntPtr((void*)(&region)), flags);
		view = new BufferView(outputData.vps, (long)(outputData.vpr * zhq(subresource).lhl), canRead: true, (flags & BufferFlags.ReadOnly) == 0);
		return new HandleRange(outputData.vps, outputData.vpr);
	}

	public void WriteData(bgh resource)
	{
		zhi(resource, IntPtr.Zero);
	}

	public unsafe void WriteData(bgh resource, NativeRect2 region)
	{
		zhi(resource, new IntPtr((void*)(&region)));
	}

	public static NativeTexture Load(DocumentHandle3 document, string path)
	{
		NativeBridge.mgz(document, path, out var resource);
		return resource;
	}

	public static NativeTexture Load(DocumentHandle3 document, string path, BufferLayout layout, ExtraData extra)
	{
		// Supplies -1 width and height, Brush2.Unknown, -1 for both filters and 0 options, then
		// calls the full overload.
		return Load(document, path, -1, -1, layout, Brush2.Unknown, extra, (ImageFormat2)(-1), (ImageFormat2)(-1), 0);
	}

	public static NativeTexture Load(DocumentHandle3 document, string path, int width, int height, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int options)
	{
		return LoadFromFile(document, path, width, height, layout, brush, extra, filter, mipFilter, options, IntPtr.Zero, null);
	}

	public static NativeTexture LoadFromBytes(DocumentHandle3 document, byte[] data, BufferLayout layout, ExtraData extra)
	{
		return LoadFromBytes(document, data, -1, -1, layout, Brush2.Unknown, extra, (ImageFormat2)(-1), (ImageFormat2)(-1), 0);
	}

	public static NativeTexture LoadFromBytes(DocumentHandle3 document, byte[] data, int width, int height, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int options)
	{
		return zhm(document, data, width, height, layout, brush, extra, filter, mipFilter, options, IntPtr.Zero, null);
	}

	public static NativeTexture LoadFromStream(DocumentHandle3 document, Stream stream, BufferLayout layout, ExtraData extra)
	{
		// Passes size 0 to zhn along with the same defaults the file and byte loaders use.
		return LoadFromStream(document, stream, 0, -1, -1, layout, Brush2.Unknown, extra, (ImageFormat2)(-1), (ImageFormat2)(-1), 0);
	}

	public static NativeTexture LoadFromStream(DocumentHandle3 document, Stream stream, int width, int height, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int options)
	{
		return LoadFromStream(document, stream, 0, width, height, layout, brush, extra, filter, mipFilter, options);
	}

	public static NativeTexture LoadFromStream(DocumentHandle3 document, Stream stream, int size, int width, int height, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int options)
	{
		return zhn(document, stream, size, width, height, layout, brush, extra, filter, mipFilter, options, IntPtr.Zero, null);
	}

	private unsafe static NativeTexture LoadFromMemory(DocumentHandle3 document, IntPtr data, int size, int width, int height, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int options, IntPtr info, Color4Bytes[] palette)
	{
		// Takes a raw pointer and a size where the other loaders take a path, an array or a
		// stream.
		NativeBridge.mhb(document, data, size, width, height, (int)layout, brush, extra, (int)filter, (int)mipFilter, *(SharpDX.Mathematics.Interop.RawColorBGRA*)(&options), info, palette, out var outputData);
		return outputData;
	}

	private unsafe static NativeTexture LoadFromFile(DocumentHandle3 document, string path, int width, int height, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int options, IntPtr info, Color4Bytes[] palette)
	{
		// The bits of options are reinterpreted as a RawColorBGRA with no range check; the same
		// happens in LoadFromMemory.
		NativeBridge.mib(document, path, width, height, (int)layout, brush, extra, (int)filter, (int)mipFilter, *(SharpDX.Mathematics.Interop.RawColorBGRA*)(&options), info, palette, out var outputData);
		return outputData;
	}

	public static explicit operator NativeTexture(IntPtr pointer)
	{
		// A zero pointer yields null rather than a wrapper.
		if (!(pointer == IntPtr.Zero))
		{
			return new NativeTexture(pointer);
		}
		return null;
	}
}
