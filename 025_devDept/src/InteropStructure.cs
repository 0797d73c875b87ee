/*
 * Lays out a header record and four ints sequentially for marshaling; GetSize returns the
 * marshaled size plus 4 bytes when Loader.ProcessMode is 1, otherwise minus 4.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591

[StructLayout(LayoutKind.Sequential)]
internal sealed class InteropStructure
{
	public HeaderRecord Header;
	public int Flags;
	public int Offset;
	public int Length;
	public int Capacity;

	public static int GetSize(InteropStructure t)
	{
		if ( Loader.ProcessMode == 1 ) return Marshal.SizeOf(typeof(InteropStructure)) + 4;
		else return Marshal.SizeOf(typeof(InteropStructure)) - 4;
	}
}
