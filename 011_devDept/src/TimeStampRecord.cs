/*
 * Holds a 64-bit tick count, kind, size, offset, reserved and Crc words, and a file header.
 */
#nullable disable
internal sealed class TimeStampRecord
{
  public ulong Ticks;
  public uint Kind;
  public uint Size;
  public uint Offset;
  public uint Reserved;
  public uint Crc;
  public FileHeader2 Header;
}
