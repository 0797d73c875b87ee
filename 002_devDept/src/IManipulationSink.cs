/*
 * COM callback interface bound by IUnknown vtable order. SetTransform reports a point, the
 * per-call deltas and the cumulative totals. SetTranslation reports a point and the cumulative
 * totals only, without deltas.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("4f62c8da-9c53-4b22-93df-927a862bbb03")]
internal interface IManipulationSink : IDisposable
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetOrigin([In] float x, [In] float y);

    /// <summary>
    /// Twelve floats in a fixed native order: the point, five deltas, then five cumulative values;
    /// swapping any two silently mismatches the values.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetTransform([In] float x, [In] float y, [In] float translationDeltaX, [In] float translationDeltaY, [In] float scaleDelta, [In] float expansionDelta, [In] float rotationDelta, [In] float cumulativeTranslationX, [In] float cumulativeTranslationY, [In] float cumulativeScale, [In] float cumulativeExpansion, [In] float cumulativeRotation);

    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetTranslation([In] float x, [In] float y, [In] float cumulativeTranslationX, [In] float cumulativeTranslationY, [In] float cumulativeScale, [In] float cumulativeExpansion, [In] float cumulativeRotation);
}
