/*
 * Byte-packed sequential record of a PageKind header, a seven-byte Padding array and a checksum;
 * the static Alignment is not part of an instance's layout.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal sealed class PackedHeader
{
	public PageKind Header;

	public byte[] Padding = new byte[7];

	public ulong Checksum;

	public static ulong Alignment = 16UL;
}
