/*
 * Places fields at fixed byte offsets by explicit layout: a HeaderRecord at 0, an int Version at
 * 4, Time and Duration doubles at 8 and 16, a ScaleInfo at 24, and four alternative fields sharing
 * offset 28. Only the last-written of the offset-28 fields holds its own value.
 */
using SharpDX.Mathematics.Interop;
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Pack = 8)]
internal struct OverlayUnion
{
	[System.Runtime.InteropServices.FieldOffset(0)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public HeaderRecord Header;

	[System.Runtime.InteropServices.FieldOffset(4)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Version;

	[System.Runtime.InteropServices.FieldOffset(8)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Time;

	[System.Runtime.InteropServices.FieldOffset(16)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Duration;

	[System.Runtime.InteropServices.FieldOffset(24)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public ScaleInfo Extra;

	[System.Runtime.InteropServices.FieldOffset(28)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Scale;

	/// <summary>
	/// Ratio shares bytes 28 to 31 with Scale, so setting Scale = 2.5f makes Ratio read 2.5f too.
	/// </summary>
	[System.Runtime.InteropServices.FieldOffset(28)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public float Ratio;

	/// <summary>
	/// Weight is eight bytes, spanning bytes 28 to 35, so writing it overwrites Scale, Ratio and
	/// Payload.
	/// </summary>
	[System.Runtime.InteropServices.FieldOffset(28)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public double Weight;

	/// <summary>
	/// Payload reads the same four bytes as a RawBool: 0.0f gives false, and any nonzero bit
	/// pattern gives true.
	/// </summary>
	[System.Runtime.InteropServices.FieldOffset(28)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public RawBool Payload;
}
