[System.Runtime.InteropServices.Guid("24F416E6-1F67-4aa7-B88E-D33F6F3128A1")]
internal sealed partial class NativeTextureResource : SharpDX.ComObject
{
    /// <summary>
    /// Wraps an existing COM interface pointer through SharpDX's ComObject base.
    /// </summary>
    public NativeTextureResource(System.IntPtr pointer)
        : base(pointer)
    {
    }

    /// <summary>
    /// A zero pointer converts to null rather than to a wrapper around nothing, so callers can test
    /// the result for null.
    /// </summary>
    public static explicit operator NativeTextureResource(System.IntPtr pointer)
    {
        if (!(pointer == System.IntPtr.Zero))
        {
            return new NativeTextureResource(pointer);
        }

        return null;
    }

    /// <summary>
    /// Turns the out parameter of ReadInfoCore into a return value; ReadSummary follows the same
    /// pattern.
    /// </summary>
    public DocumentHandle3 ReadInfo()
    {
        DocumentHandle3 info;
        ReadInfoCore(out info);
        return info;
    }

    public ContextState ReadSummary()
    {
        ContextState summary;
        ReadSummaryCore(out summary);
        return summary;
    }

    /// <summary>
    /// bounds is a by-value copy whose stack address is passed, so the native side may use it only
    /// during the call; result is passed as its first four bytes read as an int.
    /// </summary>
    public unsafe void Dispatch(Color4Bytes[] colors, System.Nullable<ViewportRect> viewport, System.IntPtr context, Brush2 brush, int first, int second, Color4Bytes[] extraColors, ViewportRect bounds, ImageFormat2 format, NativeResult result)
    {
        ViewportRect viewportValue;
        // When no viewport is given, the local is left unassigned and a zero pointer is passed
        // instead of its address.
        if (viewport.HasValue)
        {
            viewportValue = viewport.Value;
        }

        NativeBridge.DispatchNative(this, colors, viewport.HasValue ? new System.IntPtr((void*)(&viewportValue)) : System.IntPtr.Zero, context, brush, first, second, extraColors, new System.IntPtr((void*)(&bounds)), format, *(int*)(&result));
    }

    /// <summary>
    /// Passes zero pointers for both rectangles and a null colour array.
    /// </summary>
    public static void Run(NativeTextureResource target, string path, ImageFormat2 format, int options)
    {
        NativeBridge.RunNative(target, null, System.IntPtr.Zero, path, System.IntPtr.Zero, format, options, System.IntPtr.Zero);
    }

    /// <summary>
    /// RunNative takes the destination address before path and the source address after it, the
    /// reverse of this method's parameter order; both addresses point at stack copies that are
    /// valid only for the call.
    /// </summary>
    public static unsafe void RunWithArgs(NativeTextureResource target, string path, ImageFormat2 format, int options, ViewportRect source, ViewportRect destination)
    {
        NativeBridge.RunNative(target, null, new System.IntPtr((void*)(&destination)), path, new System.IntPtr((void*)(&source)), format, options, System.IntPtr.Zero);
    }

    /// <summary>
    /// Forwards to the overload that takes a colour array, passing that array as null; RunBytes and
    /// RunStreamWithArgsOut do the same.
    /// </summary>
    public static void RunWithArgsOut(NativeTextureResource target, string path, ImageFormat2 format, int options, ViewportRect source, ViewportRect destination, out OperationResult result)
    {
        RunWithArgsOut(target, path, format, options, source, destination, (Color4Bytes[])null, out result);
    }

    public static void RunBytes(NativeTextureResource target, byte[] data, ImageFormat2 format, int options, ViewportRect source, ViewportRect destination, out OperationResult result)
    {
        RunBytes(target, data, format, options, source, destination, (Color4Bytes[])null, out result);
    }

    /// <summary>
    /// RunStreamCore takes the source address before the destination, unlike RunNative; here both
    /// are zero.
    /// </summary>
    public static void RunStream(NativeTextureResource target, System.IO.Stream stream, ImageFormat2 format, int options)
    {
        RunStreamCore(target, stream, format, options, System.IntPtr.Zero, System.IntPtr.Zero, null, System.IntPtr.Zero);
    }

    public static unsafe void RunStreamWithArgs(NativeTextureResource target, System.IO.Stream stream, ImageFormat2 format, int options, ViewportRect source, ViewportRect destination)
    {
        RunStreamCore(target, stream, format, options, new System.IntPtr((void*)(&source)), new System.IntPtr((void*)(&destination)), null, System.IntPtr.Zero);
    }

    public static void RunStreamWithArgsOut(NativeTextureResource target, System.IO.Stream stream, ImageFormat2 format, int options, ViewportRect source, ViewportRect destination, out OperationResult result)
    {
        RunStreamWithArgsOut(target, stream, format, options, source, destination, (Color4Bytes[])null, out result);
    }

    /// <summary>
    /// Passes null colour arrays and zero rectangle pointers for both resources.
    /// </summary>
    public static void RunWithHandle(NativeTextureResource target, NativeTextureResource other, ImageFormat2 format, int options)
    {
        NativeBridge.RunWithHandleNative(target, null, System.IntPtr.Zero, other, null, System.IntPtr.Zero, format, options);
    }

    public static void RunWithHandleArgs(NativeTextureResource target, NativeTextureResource other, ImageFormat2 format, int options, ViewportRect source, ViewportRect destination)
    {
        RunWithHandleFull(target, other, format, options, source, destination, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    /// <summary>
    /// targetColors and the destination address go with target, and otherColors and the source
    /// address go with other, in the argument order that RunWithHandleNative expects.
    /// </summary>
    public static unsafe void RunWithHandleFull(NativeTextureResource target, NativeTextureResource other, ImageFormat2 format, int options, ViewportRect source, ViewportRect destination, Color4Bytes[] targetColors, Color4Bytes[] otherColors)
    {
        NativeBridge.RunWithHandleNative(target, targetColors, new System.IntPtr((void*)(&destination)), other, otherColors, new System.IntPtr((void*)(&source)), format, options);
    }

    /// <summary>
    /// QueryCore fills a NativeHandleInfo, of which only the handle, width and height are kept; the
    /// zero pointer means no viewport, while QueryWithArg passes the address of its viewport copy.
    /// </summary>
    public SurfaceInfo Query(BufferFlags flags)
    {
        NativeHandleInfo info;
        QueryCore(out info, System.IntPtr.Zero, flags);
        return new SurfaceInfo(info.Handle, info.Width, info.Height);
    }

    public unsafe SurfaceInfo QueryWithArg(ViewportRect viewport, BufferFlags flags)
    {
        NativeHandleInfo info;
        QueryCore(out info, new System.IntPtr((void*)(&viewport)), flags);
        return new SurfaceInfo(info.Handle, info.Width, info.Height);
    }

    /// <summary>
    /// ExecuteNative takes the name and method ahead of the target; here there are no colours and
    /// the viewport pointer is zero.
    /// </summary>
    public static void Execute(NativeTextureResource target, string name, MethodDescriptor method)
    {
        NativeBridge.ExecuteNative(name, method, target, null, System.IntPtr.Zero);
    }

    public static void ExecuteWithArg(NativeTextureResource target, string name, MethodDescriptor method, ViewportRect viewport)
    {
        ExecuteFull(target, name, method, viewport, (Color4Bytes[])null);
    }

    public static unsafe void ExecuteFull(NativeTextureResource target, string name, MethodDescriptor method, ViewportRect viewport, Color4Bytes[] colors)
    {
        NativeBridge.ExecuteNative(name, method, target, colors, new System.IntPtr((void*)(&viewport)));
    }

    /// <summary>
    /// The Blob produced by EvaluateNative is wrapped in a BufferView for the caller; EvaluateFull
    /// does the same with a viewport address and an optional colour array.
    /// </summary>
    public static BufferView Evaluate(NativeTextureResource target, MethodDescriptor method)
    {
        SharpDX.Direct3D.Blob buffer;
        NativeBridge.EvaluateNative(out buffer, method, target, null, System.IntPtr.Zero);
        return new BufferView(buffer);
    }

    public static BufferView EvaluateWithArg(NativeTextureResource target, MethodDescriptor method, ViewportRect viewport)
    {
        return EvaluateFull(target, method, viewport, (Color4Bytes[])null);
    }

    public static unsafe BufferView EvaluateFull(NativeTextureResource target, MethodDescriptor method, ViewportRect viewport, Color4Bytes[] colors)
    {
        SharpDX.Direct3D.Blob buffer;
        NativeBridge.EvaluateNative(out buffer, method, target, colors, new System.IntPtr((void*)(&viewport)));
        return new BufferView(buffer);
    }
}
