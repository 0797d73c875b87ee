/*
 * At type initialization, stores a fixed double and reads the same eight bytes back as a ulong,
 * then publishes in a static flag whether that bit pattern equals an expected constant.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct DoubleBits
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static bool BitPatternMatches;

	/// <summary>
	/// Both fields sit at offset 0, so writing value and reading bits reinterprets the IEEE 754
	/// representation without any numeric conversion.
	/// </summary>
	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ulong bits;

	[FieldOffset(0)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double value;

	static DoubleBits()
	{
		DoubleBits.BitPatternMatches = new DoubleBits
		{
			value = 2.584282340946878E+43
		}.bits == 5256416082139472972UL;
	}
}
