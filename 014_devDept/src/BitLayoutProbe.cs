/*
 * Overlays a float and a uint at offset 0, stores a fixed float, and records once in
 * IsExpectedLayout whether its bits equal a fixed constant.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct BitLayoutProbe
{
	static BitLayoutProbe()
	{
		BitLayoutProbe test = new BitLayoutProbe();
		test.value = 81679030f;
		IsExpectedLayout = test.bits == 1285278295u;
	}
	public static bool IsExpectedLayout;
	[FieldOffset(0)]
	private uint bits;
	[FieldOffset(0)]
	private float value;
}
