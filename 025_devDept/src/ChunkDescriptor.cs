/// <summary>
/// Plain holder pairing a payload with an unsigned offset and length.
/// </summary>
internal sealed class ChunkDescriptor
{
  public Payload2 Payload;
  
  public uint Offset;
  
  public uint Length;
  
  public ChunkDescriptor()
  {
  }
}
