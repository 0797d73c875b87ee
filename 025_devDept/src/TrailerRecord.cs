/// <summary>
/// Field-only record: unsigned offset, size, flags and checksum, plus a NativeBlock payload.
/// </summary>
internal sealed class TrailerRecord
{
  public uint Offset;
  
  public uint Size;
  
  public uint Flags;
  
  public uint Checksum;
  
  public NativeBlock Payload;
  
  public TrailerRecord()
  {
  }
}
