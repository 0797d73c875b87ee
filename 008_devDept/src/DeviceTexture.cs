/*
 * Wraps a native texture handle and forwards creation, description queries, mapping and loading to
 * the device or to NativeBridge. The creating constructors start the base wrapper with a zero
 * pointer and pass this instance to CreateTexture. The load overloads funnel into native helpers,
 * with the short forms supplying defaults. Map and MapRegion return the native pointer and pitches
 * as a MappedRegion. Unmap and UnmapRegion take the same zero-or-region argument.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

[Guid("2518526C-E789-4111-A7B9-47EF328D13E6")]
internal sealed partial class DeviceTexture : NativeHandleWrapper2
{
    public DeviceTexture(IntPtr nativePtr) : base(nativePtr)
    {
    }

    public DeviceTexture(DocumentHandle3 device, int width, int height, int depth, int mipLevels, BufferLayout layout, Brush2 brush, ExtraData extra) : base(IntPtr.Zero)
    {
        device.CreateTexture(width, height, depth, mipLevels, (int)layout, brush, extra, this, IntPtr.Zero);
    }

    unsafe public DeviceTexture(DocumentHandle3 device, int width, int height, int depth, int mipLevels, BufferLayout layout, Brush2 brush, ExtraData extra, ref IntPtr driverHandle) : base(IntPtr.Zero)
    {
        // driverHandle is pinned so its address stays fixed while the native call may write
        // through it. The pointer is valid only inside this block.
        fixed (IntPtr* driverHandlePtr = &driverHandle)
        {
            device.CreateTexture(width, height, depth, mipLevels, (int)layout, brush, extra, this, new IntPtr(driverHandlePtr));
        }
    }

    /// <summary>
    /// A zero pointer yields null rather than a wrapper around nothing, so callers can test the
    /// result against null.
    /// </summary>
    public static explicit operator DeviceTexture(IntPtr nativePtr)
    {
        if ((nativePtr == ((IntPtr)0)))
        {
            return null;
        }
        else
        {
            return new DeviceTexture(nativePtr);
        }
    }

    public static ViewState QueryDescription(DocumentHandle3 device, int width, int height, int depth, int mipLevels, BufferLayout layout, Brush2 brush, ExtraData extra)
    {
        // Starts from the requested values, which the native call may adjust.
        ViewState state = default(ViewState);
        state.Left = width;
        state.Top = height;
        state.Depth = depth;
        state.Rotation = mipLevels;
        state.Extent = brush;
        // Each field goes by ref, so the returned state holds whatever the native call left there:
        // Left from width, Top from height, Depth from depth, Rotation from mipLevels and Extent
        // from brush.
        NativeBridge.GetTextureDescription(device, ref state.Left, ref state.Top, ref state.Depth, ref state.Rotation, (int)layout, ref state.Extent, extra);
        return state;
    }

    public void SetPrivateData(CompareHandler handler)
    {
        // The GCHandle lives only for this call and is freed in finally even if the call throws.
        // After the method returns, the pointer handed to native code no longer refers to handler.
        GCHandle handle = GCHandle.Alloc(handler);
        try
        {
            NativeBridge.SetPrivateData(this, (NativePointer)NativeCallbacks2.PrivateDataCallback, GCHandle.ToIntPtr(handle));
        }
        finally
        {
            handle.Free();
        }
    }

    public void SetBinding(ShaderBinding binding)
    {
        NativeBridge.SetShaderBinding(this, binding);
    }

    public MappedRegion Map(int subresource, BufferFlags flags)
    {
        NativeHandleInfo info;
        // A zero pointer goes where MapRegion passes its rectangle. info.Width becomes the row
        // pitch and info.Height the depth pitch of the result.
        MapNative(subresource, out info, IntPtr.Zero, flags);
        return new MappedRegion(info.Handle, info.Width, info.Height);
    }

    unsafe public MappedRegion MapRegion(int subresource, ViewportRect region, BufferFlags flags)
    {
        NativeHandleInfo info;
        // region is a by-value parameter, so its address is valid only for the duration of this
        // call.
        MapNative(subresource, out info, new IntPtr(&region), flags);
        return new MappedRegion(info.Handle, info.Width, info.Height);
    }

    public void Unmap()
    {
        UnmapNative(IntPtr.Zero);
    }

    unsafe public void UnmapRegion(ViewportRect region)
    {
        UnmapNative(new IntPtr(&region));
    }

    public static DeviceTexture LoadFromFile(DocumentHandle3 device, string fileName)
    {
        DeviceTexture texture;
        NativeBridge.CreateTextureFromFile(device, fileName, out texture);
        return texture;
    }

    public static DeviceTexture LoadFromFileWithFormat(DocumentHandle3 device, string fileName, BufferLayout layout, ExtraData extra)
    {
        // Passes -1 for width, height, depth and mip levels, Brush2.Unknown, ImageFormat2.None for
        // both filters, and zero load flags.
        return LoadFromFileAdvanced(device, fileName, -1, -1, -1, -1, layout, Brush2.Unknown, extra, ImageFormat2.None, ImageFormat2.None, 0);
    }

    public static DeviceTexture LoadFromFileAdvanced(DocumentHandle3 device, string fileName, int width, int height, int depth, int mipLevels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int loadFlags)
    {
        // Forwards every argument unchanged, adding a zero info pointer and a null palette.
        return LoadFromFileNative(device, fileName, width, height, depth, mipLevels, layout, brush, extra, filter, mipFilter, loadFlags, IntPtr.Zero, null);
    }

    public static DeviceTexture LoadFromMemory(DocumentHandle3 device, byte[] data, BufferLayout layout, ExtraData extra)
    {
        return LoadFromMemoryAdvanced(device, data, -1, -1, -1, -1, layout, Brush2.Unknown, extra, ImageFormat2.None, ImageFormat2.None, 0);
    }

    public static DeviceTexture LoadFromMemoryAdvanced(DocumentHandle3 device, byte[] data, int width, int height, int depth, int mipLevels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int loadFlags)
    {
        return LoadFromMemoryNative(device, data, width, height, depth, mipLevels, layout, brush, extra, filter, mipFilter, loadFlags, IntPtr.Zero, null);
    }

    public static DeviceTexture LoadFromStream(DocumentHandle3 device, Stream stream, BufferLayout layout, ExtraData extra)
    {
        return LoadFromStreamWithSize(device, stream, 0, -1, -1, -1, layout, Brush2.Unknown, extra, ImageFormat2.None, ImageFormat2.None, 0);
    }

    public static DeviceTexture LoadFromStreamWithSize(DocumentHandle3 device, Stream stream, int width, int height, int depth, int mipLevels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int loadFlags)
    {
        // Always passes 0 as sizeInBytes.
        return LoadFromStreamAdvanced(device, stream, 0, width, height, depth, mipLevels, layout, brush, extra, filter, mipFilter, loadFlags);
    }

    public static DeviceTexture LoadFromStreamAdvanced(DocumentHandle3 device, Stream stream, int sizeInBytes, int width, int height, int depth, int mipLevels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int loadFlags)
    {
        return LoadFromStreamNative(device, stream, sizeInBytes, width, height, depth, mipLevels, layout, brush, extra, filter, mipFilter, loadFlags, IntPtr.Zero, null);
    }

    unsafe private static DeviceTexture LoadFromPointerNative(DocumentHandle3 device, IntPtr data, int sizeInBytes, int width, int height, int depth, int mipLevels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int loadFlags, IntPtr info, Color4Bytes[] palette)
    {
        DeviceTexture texture;
        // Reinterprets the bits of loadFlags as a RawColorBGRA with no value conversion, so the
        // flags reach native code unchanged.
        NativeBridge.CreateTextureFromMemory(device, data, sizeInBytes, width, height, depth, mipLevels, (int)layout, brush, extra, (int)filter, (int)mipFilter, *(SharpDX.Mathematics.Interop.RawColorBGRA*)(&loadFlags), info, palette, out texture);
        return texture;
    }

    unsafe private static DeviceTexture LoadFromFileNative(DocumentHandle3 device, string fileName, int width, int height, int depth, int mipLevels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 mipFilter, int loadFlags, IntPtr info, Color4Bytes[] palette)
    {
        DeviceTexture texture;
        // loadFlags is reinterpreted bit for bit, as in LoadFromPointerNative. texture is whatever
        // the native call writes to the out parameter.
        NativeBridge.CreateTextureFromFileEx(device, fileName, width, height, depth, mipLevels, (int)layout, brush, extra, (int)filter, (int)mipFilter, *(SharpDX.Mathematics.Interop.RawColorBGRA*)(&loadFlags), info, palette, out texture);
        return texture;
    }
}
