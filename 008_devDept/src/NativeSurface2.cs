using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

[Guid("0CFBAF3A-9FF6-429a-99B3-A2796AF8B89B")]
internal sealed partial class NativeSurface2 : NativeComBase
{
    #region Constructors and Destructors

    public NativeSurface2(IntPtr handle) : base(handle)
    {
    }

    #endregion

    #region Explicit Operators

    public static explicit operator NativeSurface2(IntPtr handle)
    {
        if (handle != IntPtr.Zero)
        {
            return new NativeSurface2(handle);
        }

        return null;
    }

    #endregion

    #region Property Methods

    public PipelineStageBindings GetHandle()
    {
        PipelineStageBindings bindings;
        aahq(out bindings);
        return bindings;
    }

    #endregion

    public static NativeSurface2 CreateShape(DocumentHandle3 document, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed)
    {
        return document.fnc(width, height, brush, pen, style, (RawBool)closed, IntPtr.Zero);
    }

    /// <summary>
    /// The pinned address of result is passed so the native call can write the created handle back
    /// into it; the pointer is valid only inside the fixed block.
    /// </summary>
    public static unsafe NativeSurface2 CreateShape(DocumentHandle3 document, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return document.fnc(width, height, brush, pen, style, (RawBool)closed, (IntPtr)resultPointer);
        }
    }

    public static NativeSurface2 CreateTextShape(TextFactory factory, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, BufferLayout layout)
    {
        return factory.jsx(width, height, brush, pen, style, (RawBool)closed, IntPtr.Zero, (int)layout);
    }

    public static unsafe NativeSurface2 CreateTextShape(TextFactory factory, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, BufferLayout layout, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return factory.jsx(width, height, brush, pen, style, (RawBool)closed, (IntPtr)resultPointer, (int)layout);
        }
    }

    public static NativeSurface2 CreateMarker(DocumentHandle3 document, int width, int height, Brush2 brush, ExtraData extra)
    {
        return document.fng(width, height, brush, extra, IntPtr.Zero);
    }

    public static unsafe NativeSurface2 CreateMarker(DocumentHandle3 document, int width, int height, Brush2 brush, ExtraData extra, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return document.fng(width, height, brush, extra, (IntPtr)resultPointer);
        }
    }

    public static NativeSurface2 CreateLabel(TextFactory factory, int width, int height, Brush2 brush, ExtraData extra, BufferLayout layout)
    {
        return factory.jsw(width, height, brush, extra, IntPtr.Zero, (int)layout);
    }

    public static unsafe NativeSurface2 CreateLabel(TextFactory factory, int width, int height, Brush2 brush, ExtraData extra, BufferLayout layout, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return factory.jsw(width, height, brush, extra, (IntPtr)resultPointer, (int)layout);
        }
    }

    public static NativeSurface2 CreateEdge(DocumentHandle3 document, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed)
    {
        return document.fnb(width, height, brush, pen, style, (RawBool)closed, IntPtr.Zero);
    }

    public static unsafe NativeSurface2 CreateEdge(DocumentHandle3 document, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return document.fnb(width, height, brush, pen, style, (RawBool)closed, (IntPtr)resultPointer);
        }
    }

    public static NativeSurface2 CreatePoint(TextFactory factory, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, BufferLayout layout)
    {
        return factory.jsv(width, height, brush, pen, style, (RawBool)closed, IntPtr.Zero, (int)layout);
    }

    public static unsafe NativeSurface2 CreatePoint(TextFactory factory, int width, int height, Brush2 brush, Pen2 pen, int style, bool closed, BufferLayout layout, ref IntPtr result)
    {
        fixed (IntPtr* resultPointer = &result)
        {
            return factory.jsv(width, height, brush, pen, style, (RawBool)closed, (IntPtr)resultPointer, (int)layout);
        }
    }

    public static void WriteDocument(NativeSurface2 surface, string path, ImageFormat2 format, int quality)
    {
        NativeBridge.mfx(surface, null, IntPtr.Zero, path, IntPtr.Zero, format, quality, IntPtr.Zero);
    }

    /// <summary>
    /// The rectangles are passed by address from locals on the stack, so they stay valid only for
    /// the duration of the call.
    /// </summary>
    public static unsafe void WriteDocument(NativeSurface2 surface, string path, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect)
    {
        NativeBridge.mfx(surface, null, (IntPtr)(&targetRect), path, (IntPtr)(&sourceRect), format, quality, IntPtr.Zero);
    }

    public static void WriteDocument(NativeSurface2 surface, string path, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect, out OperationResult result)
    {
        WriteDocument(surface, path, format, quality, sourceRect, targetRect, (Color4Bytes[])null, out result);
    }

    public static void WriteBytes(NativeSurface2 surface, byte[] data, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect, out OperationResult result)
    {
        WriteBytes(surface, data, format, quality, sourceRect, targetRect, (Color4Bytes[])null, out result);
    }

    public static void WriteStream(NativeSurface2 surface, Stream stream, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect)
    {
        aaie(surface, stream, format, quality, sourceRect, targetRect, null, IntPtr.Zero);
    }

    public static void WriteStream(NativeSurface2 surface, Stream stream, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect, out OperationResult result)
    {
        WriteStream(surface, stream, format, quality, sourceRect, targetRect, (Color4Bytes[])null, out result);
    }

    public static void WriteBytesStyled(NativeSurface2 surface, byte[] data, ImageFormat2 format, int quality, Brush2 brush, int mode, NativeRect2 sourceRect)
    {
        WriteBytesStyled(surface, data, format, quality, brush, mode, sourceRect, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    public static void WriteBytesStyled(NativeSurface2 surface, byte[] data, ImageFormat2 format, int quality, Brush2 brush, int mode, NativeRect2 sourceRect, NativeRect2 targetRect)
    {
        WriteBytesStyled(surface, data, format, quality, brush, mode, sourceRect, targetRect, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    public static void WriteStreamStyled(NativeSurface2 surface, Stream stream, ImageFormat2 format, int quality, Brush2 brush, int mode, NativeRect2 sourceRect)
    {
        WriteStreamStyled(surface, stream, format, quality, brush, mode, sourceRect, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    public static void WriteStreamStyled(NativeSurface2 surface, Stream stream, ImageFormat2 format, int quality, Brush2 brush, int mode, NativeRect2 sourceRect, NativeRect2 targetRect)
    {
        WriteStreamStyled(surface, stream, format, quality, brush, mode, sourceRect, targetRect, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    public static void MergeDocuments(NativeSurface2 target, NativeSurface2 source, ImageFormat2 format, int quality)
    {
        NativeBridge.mje(target, null, IntPtr.Zero, source, null, IntPtr.Zero, format, quality);
    }

    public static void MergeDocuments(NativeSurface2 target, NativeSurface2 source, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect)
    {
        MergeDocuments(target, source, format, quality, sourceRect, targetRect, (Color4Bytes[])null, (Color4Bytes[])null);
    }

    public static unsafe void MergeDocuments(NativeSurface2 target, NativeSurface2 source, ImageFormat2 format, int quality, NativeRect2 sourceRect, NativeRect2 targetRect, Color4Bytes[] targetColors, Color4Bytes[] sourceColors)
    {
        NativeBridge.mje(target, targetColors, (IntPtr)(&targetRect), source, sourceColors, (IntPtr)(&sourceRect), format, quality);
    }

    public HandleRange Measure(BufferFlags flags)
    {
        NativeSize size;
        Measure(out size, IntPtr.Zero, flags);
        return new HandleRange(size.vps, size.vpr);
    }

    public unsafe HandleRange Measure(NativeRect2 rect, BufferFlags flags)
    {
        NativeSize size;
        Measure(out size, (IntPtr)(&rect), flags);
        return new HandleRange(size.vps, size.vpr);
    }

    /// <summary>
    /// The view length is size.vpr multiplied by LastSlot, computed as an int multiplication before
    /// the cast to long, so it can overflow before widening. Flag bit 16 clears the last view
    /// argument.
    /// </summary>
    public HandleRange Measure(BufferFlags flags, out BufferView view)
    {
        NativeSize size;
        Measure(out size, IntPtr.Zero, flags);
        view = new BufferView(
                    size.vps, 
                    (long)(size.vpr * GetHandle().LastSlot), 
                    true, 
                    (flags & (BufferFlags)16) == 0);

        return new HandleRange(size.vps, size.vpr);
    }

    public unsafe HandleRange Measure(NativeRect2 rect, BufferFlags flags, out BufferView view)
    {
        NativeSize size;
        Measure(out size, (IntPtr)(&rect), flags);
        view = new BufferView(
                    size.vps, 
                    (long)(size.vpr * GetHandle().LastSlot), 
                    true, 
                    (flags & (BufferFlags)16) == 0);

        return new HandleRange(size.vps, size.vpr);
    }

    public static void RenderResource(NativeSurface2 surface, string name, MethodDescriptor method)
    {
        NativeBridge.mhx(
               name, 
               method, 
               surface, 
               null, 
               IntPtr.Zero);
    }

    public static void RenderResource(NativeSurface2 surface, string name, MethodDescriptor method, NativeRect2 rect)
    {
        RenderResource(surface: surface, name: name, method: method, rect: rect, colors: null);
    }

    public static unsafe void RenderResource(NativeSurface2 surface, string name, MethodDescriptor method, NativeRect2 rect, Color4Bytes[] colors)
    {
        NativeBridge.mhx(
               name, 
               method, 
               surface, 
               colors, 
               (IntPtr)(&rect));
    }

    public static BufferView LoadResource(NativeSurface2 surface, MethodDescriptor method)
    {
        SharpDX.Direct3D.Blob buffer;
        NativeBridge.mij(out buffer, method, surface, null, IntPtr.Zero);
        return new BufferView(buffer);
    }

    public static BufferView LoadResource(NativeSurface2 surface, MethodDescriptor method, NativeRect2 rect)
    {
        return LoadResource(surface: surface, method: method, rect: rect, colors: null);
    }

    public static unsafe BufferView LoadResource(NativeSurface2 surface, MethodDescriptor method, NativeRect2 rect, Color4Bytes[] colors)
    {
        SharpDX.Direct3D.Blob buffer;
        NativeBridge.mij(
               out buffer, 
               method, 
               surface, 
               colors, 
               (IntPtr)(&rect));
        return new BufferView(buffer);
    }
}
