using System.Runtime.InteropServices;

/// <summary>
/// The fixed header at the start of an archive file, in file order: an 8-character identifier,
/// the major and minor version, the file size, the address of the root, and the used and free
/// byte counts.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct VolumeHeader
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public char[] Ident;
    public uint Major;
    public uint Minor;
    public ulong Size;
    public ulong RootAddress;
    public ulong Used;
    public ulong Free;
}
