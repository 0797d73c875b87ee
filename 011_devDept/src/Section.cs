/*
 * Holds three uint fields, Rows, Columns and Capacity, in sequential declared layout.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class GridSection
{
	public uint Rows;

	public uint Columns;

	public uint Capacity;
}
