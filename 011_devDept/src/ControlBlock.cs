using System.Runtime.InteropServices;

/// <summary>
/// Header at the start of each chunk PayloadReader reads: format, status, a 16-bit field and the number of
/// entries in the payload (Limit2), little-endian in that order.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct ControlBlock {
    public byte Format;
    public byte Status;
    public ushort dje_zPPZG7EAPRDAFWH8YKT8BX_ejd;
    public ushort Limit2;
}
