using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
/// <summary>
/// This is a COM import bound by IID; method order defines the vtable slots, so methods must not be
/// reordered, inserted or removed.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("4f62c8da-9c53-4b22-93df-927a862bbb03")]
internal interface IAffineTransform : IDisposable
{
  [MethodImpl(MethodImplOptions.InternalCall)]
  void SetOffset([In] float x, [In] float y);

  /// <summary>
  /// Twelve floats in row order, four rows of three, as a 4x3 affine matrix with the translation in
  /// the fourth row.
  /// </summary>
  [MethodImpl(MethodImplOptions.InternalCall)]
  void SetMatrix([In] float m11, [In] float m12, [In] float m13, [In] float m21, [In] float m22, [In] float m23, [In] float m31, [In] float m32, [In] float m33, [In] float m41, [In] float m42, [In] float m43);

  /// <summary>
  /// The rotation quaternion (qx, qy, qz, qw) comes first, then the translation (tx, ty, tz);
  /// swapping the groups silently changes the transform.
  /// </summary>
  [MethodImpl(MethodImplOptions.InternalCall)]
  void SetQuaternion([In] float qx, [In] float qy, [In] float qz, [In] float qw, [In] float tx, [In] float ty, [In] float tz);
}
