/*
 * Holds four bytes in a fixed sequential four-byte layout, so its memory matches the order the
 * constructor receives them.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct FourByteValue
{
	/// <summary>
	/// Debuggers hide these fields from their variable views.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public byte FirstByte;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public byte SecondByte;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public byte ThirdByte;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public byte FourthByte;
	/// <summary>
	/// For example, a goes to offset 0 and d to offset 3.
	/// </summary>
	public FourByteValue( byte a, byte b, byte c, byte d)
	{
		FirstByte = a;
		SecondByte = b;
		ThirdByte = c;
		FourthByte = d;
	}
}
