// The native rectangle (left, top, right, bottom) that the device, surface and font wrappers pass
// to native code is the served SharpDX interop rectangle.
global using NativeRect2 = SharpDX.Mathematics.Interop.RawRectangle;
