/*
 * Wraps a native COM object for drawing. The IntPtr constructor adopts an existing pointer, while
 * the second constructor asks the document's fmp to fill this object in from the settings. Getters
 * turn out-parameter calls into return values, and every draw method ends in lvh with the flags
 * cast to int.
 */
using System;
using System.Runtime.InteropServices;

[Guid("794950F2-ADFC-458a-905E-10A10B0B503B")]
internal partial class NativeDrawHandle : SharpDX.ComObject
{
    // constructor required for marshalling
    public NativeDrawHandle(IntPtr pNativeObject)
        : base(pNativeObject) {}

    public NativeDrawHandle ( DocumentHandle3 document, BackBufferSettings settings )
    {
        // settings is passed by reference, so fmp receives the address of this constructor's own
        // copy rather than the caller's variable.
        document.fmp ( ref settings, this );
    }

    /// <summary>
    /// Explicit cast to aid porting
    /// </summary>
    public static explicit operator NativeDrawHandle ( IntPtr ptr )
    {
        // A zero pointer maps to null rather than to a wrapper around nothing.
        return ptr == IntPtr.Zero 
            ? null
            : new NativeDrawHandle ( ptr );
    }

    public LinkedEntry2 GetInfo ( )
    {
        LinkedEntry2 info;
        lvk ( out info );
        return info;
    }

    public GlyphMetrics GetSettings ( )
    {
        GlyphMetrics settings;
        lvl ( out settings );
        return settings;
    }

    public DocumentHandle3 GetContext ( )
    {
        DocumentHandle3 context;
        lvm ( out context );
        return context;
    }

    public BackBufferSettings GetRect ( )
    {
        BackBufferSettings rect;
        lvn ( out rect );
        return rect;
    }

    public NativeSurface2 Query ( int index )
    {
        return lvj ( index, NativeOption.None );
    }

    public void Draw ( NativeFlags2 flags )
    {
        // Passes zero pointers for both rectangles and both handles. This is the same call
        // DrawRegionWithHandle makes when both rectangles are empty and the handle is zero.
        lvh ( IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, (int)flags );
    }

    public void DrawRegion ( NativeFlags2 flags, NativeRect2 source, NativeRect2 target )
    {
        // The handle argument is a zero pointer.
        DrawRegionWithHandle ( flags, source, target, IntPtr.Zero );
    }

    /// <summary>
    /// A rectangle that IsEmpty is passed as a null pointer. Otherwise the address of
    /// the local copy is passed, which stays valid only during this call.
    /// </summary>
    public unsafe void DrawRegionWithHandle ( NativeFlags2 flags, NativeRect2 source, NativeRect2 target, IntPtr handle )
    {
        IntPtr sourcePtr = IntPtr.Zero;
        if ( !source.IsEmpty )
            sourcePtr = new IntPtr ( &source );

        IntPtr targetPtr = IntPtr.Zero;
        if ( !target.IsEmpty )
            targetPtr = new IntPtr ( &target );

        lvh ( sourcePtr, targetPtr, handle, IntPtr.Zero, (int)flags );
    }

    /// <summary>
    /// Works like DrawRegionWithHandle, with the same empty-rectangle rule. The only difference is
    /// that the second handle goes into the fourth argument instead of a zero pointer.
    /// </summary>
    public unsafe void DrawRegionWithHandles ( NativeFlags2 flags, NativeRect2 source, NativeRect2 target, IntPtr handle, IntPtr secondHandle )
    {
        IntPtr sourcePtr = IntPtr.Zero;
        if ( !source.IsEmpty )
            sourcePtr = new IntPtr ( &source );

        IntPtr targetPtr = IntPtr.Zero;
        if ( !target.IsEmpty )
            targetPtr = new IntPtr ( &target );

        lvh ( sourcePtr, targetPtr, handle, secondHandle, (int)flags );
    }
}
