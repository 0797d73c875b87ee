/*
 * Holds twenty floats in sequence, with element n at byte 4n. For example, Element10 sits at byte
 * 40, and Element19 fills bytes 76 to 79.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Every field is a 4-byte float, so Pack = 4 adds no padding and the struct is exactly 80 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct FloatBlock
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element1;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element2;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element3;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element4;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element5;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element6;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element7;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element8;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element9;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element10;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element11;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element12;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element13;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element14;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element15;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element16;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element17;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element18;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Element19;
}
