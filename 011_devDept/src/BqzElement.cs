/*
 * Plain data holder with sequential, one-byte-packed layout; it has fields only and no behaviour.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal sealed class BqzElement
{
    public uint Version;
    public uint Flags;
    public ulong[] Data;
    public uint Count;
    public uint Extra;
    public SectionTable[] Items;

    public BqzElement(){}
}
