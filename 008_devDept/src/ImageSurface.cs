[System.Runtime.InteropServices.Guid("85C31227-3DE5-4f00-9B3A-F11AC38C18B5")]
internal sealed partial class ImageSurface : NativeHandleWrapper2 {
	public ImageSurface(System.IntPtr nativePointer) : base(nativePointer) {
	}
	/// <summary>
	/// Starts with a zero pointer; CreateSurface receives this wrapper and sets its native object.
	/// </summary>
	public ImageSurface(DocumentHandle3 document, int width, int height, int levels, BufferLayout layout, Brush2 brush, ExtraData extra) : base(System.IntPtr.Zero) {
		document.CreateSurface(width, height, levels, (int)layout, brush, extra, this, System.IntPtr.Zero);
	}
	public ImageSurface(DocumentHandle3 document, int width, int height, int levels, BufferLayout layout, Brush2 brush, ExtraData extra, ref System.IntPtr sharedHandle) : base(System.IntPtr.Zero) {
		unsafe {
			// sharedHandle is pinned so native code can read and write it in place, and the caller
			// sees the result through ref.
			fixed (System.IntPtr* sharedHandlePointer = &sharedHandle) {
				document.CreateSurface(width, height, levels, (int)layout, brush, extra, this, new System.IntPtr((void*)sharedHandlePointer));
			}
		}
	}
	public static explicit operator ImageSurface(System.IntPtr nativePointer) {
		if (!(nativePointer == System.IntPtr.Zero)) {
			return new ImageSurface(nativePointer);
		}
		return null;
	}
	public static DrawCall CreateDescriptor(DocumentHandle3 document, int width, int height, int levels, BufferLayout layout, Brush2 brush, ExtraData extra) {
		DrawCall drawCall;
		drawCall = default(DrawCall);
		// drawCall starts zeroed, and GetDescriptor fills Index, Count, Flags and Descriptor
		// through the refs.
		NativeBridge.GetDescriptor(document, ref drawCall.Index, ref drawCall.Count, ref drawCall.Flags, (int)layout, ref drawCall.Descriptor, extra);
		return drawCall;
	}
	public static void Blit(ImageSurface target, ImageSurface source, SamplingFilter filter, CopyMode mode, float amount) {
		// This overload passes no palette.
		NativeBridge.CopySurface(target, source, null, (int)filter, (int)mode, amount);
	}
	public static void Blit(ImageSurface target, ImageSurface source, Color4Bytes[] palette, SamplingFilter filter, CopyMode mode, float amount) {
		NativeBridge.CopySurface(target, source, palette, (int)filter, (int)mode, amount);
	}
	public void SetUserData(ValueFunc callback) {
		System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc((object)callback);
		try {
			NativeBridge.SetCallbackData(this, (NativePointer)NativeCallbacks2.ValueCallback, System.Runtime.InteropServices.GCHandle.ToIntPtr(handle));
		} finally {
			handle.Free();
		}
	}
	public void SetCallback(ShaderBinding binding) {
		NativeBridge.SetBinding(this, binding);
	}
	public HandleRange Lock(int level, BufferFlags flags) {
		NativeSize lockedRect;
		Lock(level, out lockedRect, System.IntPtr.Zero, flags);
		return new HandleRange(lockedRect.DataPointer, lockedRect.Pitch);
	}
	public HandleRange Lock(int level, BufferFlags flags, out BufferView view) {
		NativeSize lockedRect;
		Lock(level, out lockedRect, System.IntPtr.Zero, flags);
		// The view covers Pitch times the level height in bytes; for example, pitch 1024 and
		// height 256 give 262144 bytes. It is writable only when flags lacks ReadOnly.
		view = new BufferView(lockedRect.DataPointer, (long)(lockedRect.Pitch * GetLevelDescription(level).Height), true, (flags & BufferFlags.ReadOnly) == (BufferFlags)0);
		return new HandleRange(lockedRect.DataPointer, lockedRect.Pitch);
	}
	public HandleRange Lock(int level, NativeRect2 rectangle, BufferFlags flags) {
		NativeSize lockedRect;
		unsafe {
			// rectangle is a by-value parameter on the stack, so its address needs no fixed block,
			// but it is valid only for the duration of this call.
			Lock(level, out lockedRect, new System.IntPtr((void*)(&rectangle)), flags);
		}
		return new HandleRange(lockedRect.DataPointer, lockedRect.Pitch);
	}
	public HandleRange Lock(int level, NativeRect2 rectangle, BufferFlags flags, out BufferView view) {
		NativeSize lockedRect;
		unsafe {
			Lock(level, out lockedRect, new System.IntPtr((void*)(&rectangle)), flags);
		}
		view = new BufferView(lockedRect.DataPointer, (long)(lockedRect.Pitch * GetLevelDescription(level).Height), true, (flags & BufferFlags.ReadOnly) == (BufferFlags)0);
		return new HandleRange(lockedRect.DataPointer, lockedRect.Pitch);
	}
	public void Unlock() {
		// Passes no rectangle, matching the Lock overloads that pass none.
		Unlock(System.IntPtr.Zero);
	}
	public void Unlock(NativeRect2 rectangle) {
		unsafe {
			Unlock(new System.IntPtr((void*)(&rectangle)));
		}
	}
	public static ImageSurface Open(DocumentHandle3 document, string fileName) {
		ImageSurface surface;
		NativeBridge.OpenFile(document, fileName, out surface);
		return surface;
	}
	public static ImageSurface Open(DocumentHandle3 document, string fileName, BufferLayout layout, ExtraData extra) {
		// Uses -1 for width, height and levels, an Unknown brush, Default filters and color key 0.
		return Open(document, fileName, -1, -1, -1, layout, Brush2.Unknown, extra, ImageFormat2.Default, ImageFormat2.Default, 0);
	}
	public static ImageSurface Open(DocumentHandle3 document, string fileName, int width, int height, int levels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 levelFilter, int colorKey) {
		return CreateFromFile(document, fileName, width, height, levels, layout, brush, extra, filter, levelFilter, colorKey, System.IntPtr.Zero, null);
	}
	public static ImageSurface OpenFromBytes(DocumentHandle3 document, byte[] data, BufferLayout layout, ExtraData extra) {
		return OpenFromBytes(document, data, -1, -1, -1, layout, Brush2.Unknown, extra, ImageFormat2.Default, ImageFormat2.Default, 0);
	}
	public static ImageSurface OpenFromBytes(DocumentHandle3 document, byte[] data, int width, int height, int levels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 levelFilter, int colorKey) {
		return CreateFromBytes(document, data, width, height, levels, layout, brush, extra, filter, levelFilter, colorKey, System.IntPtr.Zero, null);
	}
	public static ImageSurface OpenFromStream(DocumentHandle3 document, System.IO.Stream stream, BufferLayout layout, ExtraData extra) {
		// Passes size 0, with the same defaults as Open.
		return OpenFromStream(document, stream, 0, -1, -1, layout, Brush2.Unknown, extra, ImageFormat2.Default, ImageFormat2.Default, 0);
	}
	public static ImageSurface OpenFromStream(DocumentHandle3 document, System.IO.Stream stream, int width, int height, int levels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 levelFilter, int colorKey) {
		return OpenFromStream(document, stream, 0, width, height, levels, layout, brush, extra, filter, levelFilter, colorKey);
	}
	public static ImageSurface OpenFromStream(DocumentHandle3 document, System.IO.Stream stream, int size, int width, int height, int levels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 levelFilter, int colorKey) {
		return CreateFromStream(document, stream, size, width, height, levels, layout, brush, extra, filter, levelFilter, colorKey, System.IntPtr.Zero, null);
	}
	private static ImageSurface CreateFromPointer(DocumentHandle3 document, System.IntPtr data, int size, int width, int height, int levels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 levelFilter, int colorKey, System.IntPtr imageInfo, Color4Bytes[] palette) {
		ImageSurface surface;
		unsafe {
			// The 32 bits of colorKey are reinterpreted as RawColorBGRA, not converted; for
			// example, -16777216 arrives as 0xFF000000.
			NativeBridge.OpenFromMemory(document, data, size, width, height, levels, (int)layout, brush, extra, (int)filter, (int)levelFilter, *(SharpDX.Mathematics.Interop.RawColorBGRA*)(&colorKey), imageInfo, palette, out surface);
		}
		return surface;
	}
	private static ImageSurface CreateFromFile(DocumentHandle3 document, string fileName, int width, int height, int levels, BufferLayout layout, Brush2 brush, ExtraData extra, ImageFormat2 filter, ImageFormat2 levelFilter, int colorKey, System.IntPtr imageInfo, Color4Bytes[] palette) {
		ImageSurface surface;
		unsafe {
			NativeBridge.OpenFromFile(document, fileName, width, height, levels, (int)layout, brush, extra, (int)filter, (int)levelFilter, *(SharpDX.Mathematics.Interop.RawColorBGRA*)(&colorKey), imageInfo, palette, out surface);
		}
		return surface;
	}
}
