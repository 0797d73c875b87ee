using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;

internal struct RecordBounds
{
	public int Left;

	public int Top;

	public int Right;

	public int Bottom;

	public BoundsRecord Record;
}
internal struct ResourceRefs
{
	public RawBool Primary;

	public RawBool Secondary;

	public RawBool Tertiary;

	public MapRef Map;

	public ViewInfo Reference;

	public RawBool Source;

	public RawBool Target;

	public RawBool Extra;
}
internal struct GlyphMetrics2
{
	public int Index;

	public int Width;

	public int Height;

	public long Offset;

	public long Length;

	public DataBlob Data;

	public int Flags;
}
/// <summary>
/// Handle, Pointer and Address alias the same pointer-sized slot at offset 4, so they always read
/// the same value.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct NativeUnion
{
	/// <summary>
	/// Value starts at offset 0 while the pointer slot starts at 4, so any Value wider than four
	/// bytes overlaps the pointer.
	/// </summary>
	[System.Runtime.InteropServices.FieldOffset(0)]
	public NativeValue Value;

	[System.Runtime.InteropServices.FieldOffset(4)]
	public IntPtr Handle;

	[System.Runtime.InteropServices.FieldOffset(4)]
	public IntPtr Pointer;

	[System.Runtime.InteropServices.FieldOffset(4)]
	public IntPtr Address;
}
