/*
 * Plain data holder for a chunk header: six unsigned values, a kind code and a character payload.
 */
using System;
internal sealed class ChunkHeader2 : System.Object
{
    public uint Signature;
    public uint Version;
    public uint Flags;
    public uint Length;
    public uint Offset;
    public uint Checksum;
    public ushort Kind;
    public char[] Payload;
}
