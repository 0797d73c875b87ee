/*
 * Groups a checksum, version, length, header, count, payload, tag, weight and trailer in declared
 * order; Header is created with the record.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class ChunkRecord
{
    public uint Checksum;

    public uint Version;

    public uint Length;

    public TextStyle2 Header = new TextStyle2();

    public int Count;

    public Frame2 Payload;

    public char Tag;

    public double Weight;

    public NativeHeader Trailer;

    public ChunkRecord()
    {
    }
}
