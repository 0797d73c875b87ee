/*
 * Declares a COM interface to a native transform object that accepts a translation, a twelve-value
 * matrix, and seven parameters, all as floats.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Method order fixes the vtable slots, so reordering the methods breaks native calls.
/// </summary>
[ComImport]
[Guid("4f62c8da-9c53-4b22-93df-927a862bbb03")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface INativeTransform : IDisposable
{
    void Translate([In] float x, [In] float y);
    void SetMatrix([In] float m11, [In] float m12, [In] float m13, [In] float m14, [In] float m21, [In] float m22, [In] float m23, [In] float m24, [In] float m31, [In] float m32, [In] float m33, [In] float m34);
    void SetParameters([In] float p0, [In] float p1, [In] float p2, [In] float p3, [In] float p4, [In] float p5, [In] float p6);
}
