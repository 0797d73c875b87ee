/*
 * Overlays a uint and a float on the same four bytes. The static constructor stores a float
 * constant through one field and compares the uint read back with a fixed bit pattern, publishing
 * the outcome in FloatBitsMatch.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct FloatBitsUnion {
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static bool FloatBitsMatch;
	[FieldOffset(0)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private uint bits;
	[FieldOffset(0)]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private float value;

	static FloatBitsUnion() {
		FloatBitsUnion probe = default(FloatBitsUnion);
		probe.value = 8.167903E+07f;
		FloatBitsMatch = probe.bits == 1285278295u;
	}
}
