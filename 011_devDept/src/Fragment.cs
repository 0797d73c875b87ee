/*
 * Sequential-layout record of a version, words, flags and chunk header entries.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class Fragment
{
	public ushort Version;

	public ulong[] Words;

	public ushort Flags;

	public ChunkHeader2[] Entries;
}
