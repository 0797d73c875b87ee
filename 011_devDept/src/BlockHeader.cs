/*
 * Signature, version, checksum and length record, laid out in declaration order for marshaling.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal sealed class BlockHeader
{
    #region Fields

    public uint Signature;
    public uint Version;
    public ulong Checksum;
    public uint Length;

    #endregion Fields
}
