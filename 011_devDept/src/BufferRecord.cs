/*
 * Record with only fields: a timestamp, size and layout numbers, a character buffer, an owning
 * frame and child blocks.
 */
using System; 




internal sealed class BufferRecord
{
	public long Timestamp;
	public uint Width;
	public uint Height;
	public uint Depth;
	public uint Stride;
	public uint Offset;
	public uint Length;
	public char[] Buffer;
	public Frame2 Owner;
	public TextBlockData[] Children;
	public BufferRecord()
	{
	}
}
